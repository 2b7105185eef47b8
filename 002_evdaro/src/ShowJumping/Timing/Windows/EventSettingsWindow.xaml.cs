/*
 * Edits one competition class in a window: the class becomes the DataContext, so the window's
 * bindings read and write its properties, and the timing library fills both precision combo boxes.
 * Clicking the settings text opens a further dialog for the same class, and the close button
 * closes the window.
 */
using System.Windows.Controls;
using System.Windows.Input;
using evdaro.UserInterface;
using evdaro.Settings;
using evdaro.Communication.Timing;
using ShowJumping.Timing;
using ShowJumping.Timing.Competition;
using Microsoft.Win32;
using System.Windows;

namespace ShowJumping.Timing.Windows
{
	public partial class EventSettingsWindow
	{
		private Class competitionClass;

		/// <summary>
		/// Used alone, this constructor leaves the class field null and the combo boxes unfilled.
		/// </summary>
		public EventSettingsWindow()
		{
			this.InitializeComponent();
		}

		public EventSettingsWindow(Class ev) : this()
		{
			this.competitionClass = ev;
			base.DataContext = ev;
			evdaro.Communication.Timing.Timing.FillPrecision(this.TimePrecisionComboBox);
			evdaro.Communication.Timing.Timing.FillPrecision(this.PointsPrecisionComboBox);
		}

		private void SettingsTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			EditSettings.ShowDialog(this.competitionClass);
		}

		private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			base.Close();
		}
	}
}
