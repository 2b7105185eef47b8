/*
 * A window that shows the rendered layouts and keeps its position in the render manager's
 * settings. It counts Finished events on the current layout, and SequenceDispatcher compares that
 * count with CountFinished to advance a sequence. Closing is refused unless CloseFromApplication
 * has set innerCanClose first. Dragging with the mouse moves the window, and the mouse-up stores
 * the new Left and Top in the settings; SetPositionAndSize later reads them back together with the
 * size.
 */
using evdaro.Assorted;
using evdaro.Communication;
using ScreensInternals;
using System;
using System.Windows.Input;

namespace ScreensServer.Presentation
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RenderWindow.xaml
    /// </summary>
    public partial class RenderWindow : Screens.Exchange.UserControls.BaseWindow
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="renderManager">RenderManager.</param>
        public RenderWindow(RenderManager renderManager)
        {
            // Stored before InitializeComponent, so any handler that runs during initialisation
            // can read the settings.
            innerRenderManager = renderManager;
            InitializeComponent();
            Finished += new Screens.Exchange.UserControls.FinishedRoutedEventHandler(RenderWindow_Finished);

            if (renderManager.Settings.HideMouseCursor)
            {
                Cursor = System.Windows.Input.Cursors.None;
            }
        }

        /// <summary>
        /// Inner.
        /// </summary>
        private RenderManager innerRenderManager;

        /// <summary>
        /// Handles the Finished event of the RenderWindow control.
        /// </summary>
        private void RenderWindow_Finished(object sender, Screens.Exchange.UserControls.FinishedRoutedEventArgs e)
        {
            var currentLayout = innerRenderManager.CurrentLayout;
            if (currentLayout != null)
            {
                // Each Finished event raises the current layout's count by one; SequenceDispatcher
                // moves on once the count reaches CountFinished.
                currentLayout.sequence++;
            }
        }

        /// <summary>
        /// Sets the demo mode.
        /// </summary>
        /// <param name="isCorrectDongleAttached">Whether a correct dongle is attached.</param>
        public void SetDemoMode(bool isCorrectDongleAttached)
        {
            // Dispatcher.Invoke lets other threads call this method, and the caller waits until
            // the visibility has been set.
            Dispatcher.Invoke(() =>
            {
                DemoElement.Visibility = isCorrectDongleAttached
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            });
        }

        private bool innerCanClose;

        /// <summary>
        /// Closes the from application.
        /// </summary>
        public void CloseFromApplication()
        {
            // The flag must be set before Close, because RenderWindow_Closing cancels every close
            // while it is false.
            innerCanClose = true;
            Close();
        }

        /// <summary>
        /// Handles the Closing event of the RenderWindow control.
        /// </summary>
        /// <param name="e">CancelEventArgs.</param>
        private void RenderWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close attempted before CloseFromApplication is cancelled.
            if (!innerCanClose)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles the Initialized event of the Window control.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            // A description of "Studio" turns a title "Render" into "Studio: Render".
            if (!innerRenderManager.Settings.Description.IsNullOrEmpty())
            {
                Title = innerRenderManager.Settings.Description + ": " + Title;
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the RenderWindow control.
        /// </summary>
        private void RenderWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The hand cursor marks the drag. DragMove throws when the left button is not pressed,
            // and the catch then restores the hidden or arrow cursor.
            Cursor = Cursors.Hand;

            try
            {
                DragMove();
            }
            catch (Exception)
            {
                if (innerRenderManager.Settings.HideMouseCursor)
                {
                    Cursor = Cursors.None;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the Grid control.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (innerRenderManager.Settings.HideMouseCursor)
            {
                Cursor = Cursors.None;
            }

            // Left and Top are truncated to whole pixels, for example 100.7 becomes 100, and each
            // change is announced by name so that listeners on the settings see the new position.
            innerRenderManager.Settings.RenderScreensLeft = (int)Left;
            innerRenderManager.Settings.OnPropertyChanged("RenderScreensLeft");

            innerRenderManager.Settings.RenderScreensTop = (int)Top;
            innerRenderManager.Settings.OnPropertyChanged("RenderScreensTop");
        }

        public void SetPositionAndSize()
        {
            Left = innerRenderManager.Settings.RenderScreensLeft;
            Top = innerRenderManager.Settings.RenderScreensTop;
            // A width or height of zero or less falls back to 1280 by 720.
            Width = innerRenderManager.Settings.RenderScreenWidth > 0 ? innerRenderManager.Settings.RenderScreenWidth : 1280;
            Height = innerRenderManager.Settings.RenderScreenHeight > 0 ? innerRenderManager.Settings.RenderScreenHeight : 720;
            RenderGrid.Width = Width;
            RenderGrid.Height = Height;

            // A known output frame size overrides only the grid. With a width of 0 in the settings
            // and a 1920 by 1080 frame, the window is 1280 by 720 and the grid 1920 by 1080.
            if (innerRenderManager.outputScreen != null && innerRenderManager.outputScreen.FrameWidth > 0 && innerRenderManager.outputScreen.FrameHeight > 0)
            {
                RenderGrid.Width = innerRenderManager.outputScreen.FrameWidth;
                RenderGrid.Height = innerRenderManager.outputScreen.FrameHeight;
            }
        }
    }
}
