/*
 * Lets the user build and edit the obstacle list of a round, with the round bound as the window's
 * data context. Each add handler creates RoundObstacle objects, registers them in the current
 * database context's RoundObstacles, and appends them to round.Settings.Obstacles. It then swaps
 * in a fresh copy of that list and raises a change notification. The joker, accumulator and
 * top-score variants may first clear the list, and they give each obstacle a DefaultValue. They
 * also set DefaultJokerPoints, then refresh the DefaultJokerPointsTextBox binding from its source.
 */
using Localization = ShowJumping.Exchange.Localization.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using evdaro.Application;
using evdaro.Application.Entity;
using ShowJumping.Exchange.Localization;
using ShowJumping.Timing.Competition;
using System.Windows.Controls;
using System.Windows;
using Microsoft.VisualBasic;

namespace ShowJumping.Timing.Windows
{
    public partial class ObstaclesWindow : Window
    {
        /// <summary>
        /// Set only by the Round constructor; every handler dereferences it, so the window must be
        /// built through that constructor.
        /// </summary>
        private Round round;

        public ObstaclesWindow()
        {
            InitializeComponent();
        }

        public ObstaclesWindow(Round round) : this()
        {
            this.round = round;
            // XAML bindings such as the obstacle list and the joker-points text box resolve
            // against the round.
            DataContext = round;
        }

        private void AddObstacle_Click(object sender, RoutedEventArgs e)
        {
            int numberOfNewObstacles = 1;
            // A zero or negative count adds nothing, but the list is still replaced and the change
            // raised.
            if (Int32.TryParse(Interaction.InputBox(Localization.GetText("NumberOfNewObstacles"), "", "1", -1, -1), out numberOfNewObstacles))
            {
                for (int i = 0; i < numberOfNewObstacles; i++)
                {
                    // Numbers continue from the current count, so with 5 obstacles, adding 3 gives
                    // numbers 6, 7 and 8.
                    RoundObstacle newRoundObstacle = new RoundObstacle()
                    {
                        ObstacleNr = round.Settings.Obstacles.Count + 1,
                    };
                    ((evdaro.Application.Entity.DatabaseContext.CurrentDatabaseContext as Competition.DatabaseContext)).RoundObstacles.Add(newRoundObstacle);
                    newRoundObstacle.DefaultValue = newRoundObstacle.ObstacleNr;
                    round.Settings.Obstacles.Add(newRoundObstacle);
                }
                // Replaces the list with a new instance holding the same obstacles, so the
                // property now refers to a different list object.
                round.Settings.Obstacles = new List<RoundObstacle>(round.Settings.Obstacles);
                round.OnPropertyChanged("Obstacles");
            }
        }

        private void RemoveObstacle_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedObstacles();
        }

        private void RemoveSelectedObstacles()
        {
            // Removes every obstacle that is currently selected in the list box, whether one or
            // many.
            round.Settings.Obstacles.RemoveAll(a => ObstaclesListBox.SelectedItems.Cast<RoundObstacle>().Contains(a));
            round.OnPropertyChanged("Obstacles");
            round.Settings.Obstacles = new List<RoundObstacle>(round.Settings.Obstacles);
        }

        private void AddJokerObstacle_Click(object sender, RoutedEventArgs e)
        {
            int numberOfNewObstacles = 1;
            if (Int32.TryParse(Interaction.InputBox(Localization.GetText("NumberOfJokersObstacles"), "", "1", -1, -1), out numberOfNewObstacles) && numberOfNewObstacles > 0)
            {
                // Yes replaces the existing obstacles with the new jokers, No appends them after
                // the existing ones, and Cancel leaves everything unchanged.
                var dialogResult = MessageBox.Show(Localization.GetText("HandCalculatedGrids"), 
                    Localization.GetText("HandCalculatedGrids_Title"), 
                    MessageBoxButton.YesNoCancel, 
                    MessageBoxImage.Information);

                if (dialogResult == MessageBoxResult.Cancel) return;

                if (dialogResult == MessageBoxResult.Yes) round.Settings.Obstacles.Clear();

                for (int i = 0; i < numberOfNewObstacles; i++)
                {
                    RoundObstacle newRoundObstacle = new RoundObstacle()
                    {
                        ObstacleNr = round.Settings.Obstacles.Count + 1,
                    };
                    ((evdaro.Application.Entity.DatabaseContext.CurrentDatabaseContext as Competition.DatabaseContext)).RoundObstacles.Add(newRoundObstacle);
                    // The value comes from the 1-based position among the new jokers. Under
                    // paragraph "261", three jokers get 1, 2 and 3; under other paragraphs, each
                    // gets 0.
                    newRoundObstacle.DefaultValue = CalculateAccumulatedValueStart(i + 1);
                    round.Settings.Obstacles.Add(newRoundObstacle);
                }
                round.Settings.Obstacles = new List<RoundObstacle>(round.Settings.Obstacles);

                int newDefaultJokerPoints = 1;
                if (Int32.TryParse(Interaction.InputBox(Localization.GetText("NewDefaultJokerPoints"), "", "1", -1, -1), out newDefaultJokerPoints) && newDefaultJokerPoints > 0)
                {
                    round.Settings.DefaultJokerPoints = newDefaultJokerPoints;
                }
            }

            // Also reached when the count prompt gives no positive number, so the text box is
            // refreshed in every case except Cancel.
            DefaultJokerPointsTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            round.OnPropertyChanged("DefaultJokerPoints");
        }


        private decimal CalculateAccumulatedValueStart(int v)
        {
            // Returns the position unchanged for the two listed paragraphs and 0 for any other
            // paragraph.
            if (round.Class.Settings.Paragraph == "261" || round.Class.Settings.Paragraph == "273.3.5") return v;
            else return 0;
        }

        private void ListBoxItem_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key removes the selection exactly as the remove button does.
            if (e.Key == Key.Delete)
            {
                RemoveSelectedObstacles();
            }
        }

        private void AccumulatorObstaclesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int numberOfNewObstacles = 3;
            // InputBox returns the typed text, so empty or non-numeric input ends the handler with
            // nothing changed.
            if (!Int32.TryParse(Interaction.InputBox("NumberOfAccumulatorJokersObstacles", "NumberOfAccumulatorJokersObstacles", "3", -1, -1), out numberOfNewObstacles)) return;

            if (numberOfNewObstacles == 0) return;

            // Any existing obstacles are discarded, and numbering restarts at 1.
            round.Settings.Obstacles.Clear();

            for (int i = 0; i < numberOfNewObstacles; i++)
            {
                RoundObstacle newRoundObstacle = new RoundObstacle();
                ((evdaro.Application.Entity.DatabaseContext.CurrentDatabaseContext as Competition.DatabaseContext)).RoundObstacles.Add(newRoundObstacle);
                newRoundObstacle.ObstacleNr = i + 1;
                round.Settings.Obstacles.Add(newRoundObstacle);
                // Each accumulator obstacle is worth its own number, so 3 obstacles give 1, 2 and
                // 3.
                newRoundObstacle.DefaultValue = newRoundObstacle.ObstacleNr;
            }
            round.Settings.Obstacles = new List<RoundObstacle>(round.Settings.Obstacles);

            // Joker points are twice the count, so 3 obstacles give 6.
            round.Settings.DefaultJokerPoints = 2 * numberOfNewObstacles;

            DefaultJokerPointsTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            round.OnPropertyChanged("DefaultJokerPoints");
        }

        private void TopScoreObstaclesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int numberOfNewObstacles = 20;
            if (!Int32.TryParse(Interaction.InputBox("NumberOfTopScoreJokersObstacles", "NumberOfTopScoreJokersObstacles", "3", -1, -1), out numberOfNewObstacles)) return;

            if (numberOfNewObstacles == 0) return;

            round.Settings.Obstacles.Clear();

            for (int i = 0; i < numberOfNewObstacles; i++)
            {
                RoundObstacle newRoundObstacle = new RoundObstacle();
                ((evdaro.Application.Entity.DatabaseContext.CurrentDatabaseContext as Competition.DatabaseContext)).RoundObstacles.Add(newRoundObstacle);
                newRoundObstacle.ObstacleNr = i + 1;
                round.Settings.Obstacles.Add(newRoundObstacle);
                // Top-score obstacles all start at 0, and joker points are fixed at 20, whatever
                // the count.
                newRoundObstacle.DefaultValue = 0;
            }
            round.Settings.Obstacles = new List<RoundObstacle>(round.Settings.Obstacles);

            round.Settings.DefaultJokerPoints = 20;

            DefaultJokerPointsTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            round.OnPropertyChanged("DefaultJokerPoints");
        }
    }
}
