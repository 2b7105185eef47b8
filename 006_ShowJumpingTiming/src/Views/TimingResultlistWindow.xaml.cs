/*
 * Shows the selected tournament's result list and pushes results to two outside channels. On load
 * it takes the tournament from the running App, binds it as the DataContext and subscribes to its
 * round updates, and closing the window unsubscribes. Each round update or refresh click sends the
 * selected class to the info system exchange. A context-menu item turns the selected round into an
 * exchange round result and sends it to the ride exchange. Double-clicking a row selects that
 * competitor on the round, and an edit item opens a modal editor for it.
 */
using System.ComponentModel;
using System.Windows;
using evdaro.Wpf;

namespace ShowJumping.Timing.Views;

public partial class TimingResultlistWindow : WindowBase
{
    private App? app;
    private global::ShowJumping.Timing.Competition.Tournament? tournament;

    public TimingResultlistWindow()
    {
        InitializeComponent();
    }

    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
        // If the current application is not an App, the window keeps no tournament and subscribes
        // to nothing.
        app = Application.Current as App;
        if (app == null)
        {
            return;
        }
        tournament = app.Database.SelectedTournament;

        DataContext = tournament;
        // This subscription is removed again in WindowClosing, so a closed window stops reacting
        // to the tournament's round updates.
        tournament.RoundUpdated += OnRoundUpdated;
    }

    private void WindowClosing(object sender, CancelEventArgs e)
    {
        tournament.RoundUpdated -= OnRoundUpdated;
    }

    private void OnRoundUpdated(object a, global::ShowJumping.Timing.Competition.RoundUpdatedEventArgs b)
    {
        SendToInfosystem();
    }

    private void RefreshButtonClick(object sender, RoutedEventArgs e)
    {
        RefreshResultlist();
    }

    private void RefreshResultlist()
    {
        SendToInfosystem();
    }

    private void SendToInfosystem()
    {
        // With no class selected, nothing is sent.
        if (tournament.SelectedClass != null)
        {
            app.InfosystemExchange.ClassChanged(tournament.SelectedClass);
        }
    }

    private void SendButtonClick(object sender, RoutedEventArgs e)
    {
        (sender as global::System.Windows.Controls.Button).ContextMenu.IsOpen = true;
    }

    private void SendToRideExchangeClick(object sender, RoutedEventArgs e)
    {
        global::ShowJumping.Timing.Competition.Class? _class = tournament.SelectedClass;
        if (_class == null)
        {
            return;
        }

        global::ShowJumping.Timing.Competition.Round? round = _class.SelectedRound;
        if (round == null)
        {
            return;
        }

        SendRoundToRideExchange(round);
    }

    /// <summary>
    /// Needs no window instance: it builds one RoundResult carrying the round's ride id and
    /// settings, adds one EntryResult per result-list entry in list order, and sends it through the
    /// App's ride exchange.
    /// </summary>
    internal static void SendRoundToRideExchange(global::ShowJumping.Timing.Competition.Round round)
    {
        global::ShowJumping.Timing.Exchange.EntryResult eresult;
        global::ShowJumping.Timing.Exchange.RoundResult rresult = new();
        
        rresult.RideId = round.RideId;
        rresult.Settings = round.Settings;

        foreach (var rcp in round.Resultlist)
        {
            eresult = new();
            eresult.Rank = rcp.Rank;
            eresult.Faults = rcp.TotalPointsOrFaults;
            eresult.Status = rcp.Status;
            eresult.Team = rcp.Team;

            eresult.ObstacleFaults = rcp.PointsOrFaults;
            eresult.RideId = rcp.RideId;
            rresult.Resultlist.Add(eresult);
            eresult.TimeFaults = rcp.TimeExceedingFaults;
            eresult.JumpOff = rcp.JumpOffNr;
            eresult.Time = rcp.RuntimeForExchange;
        }
        (Application.Current as App).RideExchange.Send(rresult);
    }

    private void ListBoxDoubleClick(object a, global::System.Windows.Input.MouseButtonEventArgs b)
    {
        var rcp = (a as global::System.Windows.Controls.ListBox).SelectedItem as global::ShowJumping.Timing.Competition.RoundCompetitor;
        if (rcp == null)
        {
            return;
        }

        // The only effect of a double click is marking this competitor as selected on the selected
        // round.
        tournament.SelectedClass.SelectedRound.SelectedCompetitor = rcp;
    }

    private void EditCompetitorClick(object sender, RoutedEventArgs e)
    {
        var rcp = ListBox.SelectedItem as global::ShowJumping.Timing.Competition.RoundCompetitor;
        if (rcp == null)
        {
            return;
        }

        var wnd = new global::ShowJumping.Timing.Windows.EditRoundCompetitorWindow(rcp);
        // ShowDialog blocks until the editor window is closed.
        wnd.ShowDialog();
    }
}
