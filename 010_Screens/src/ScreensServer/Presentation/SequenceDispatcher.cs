/*
 * Runs layout sequences on a background thread that polls every 100 milliseconds. RunSequence
 * installs a list of SequenceLayouts; the thread loads the first entry and moves on when the
 * current entry's seconds limit or finished-count limit is reached. Each chosen layout is loaded
 * through the render manager's WindowInvoke. The layout list and the current entry are shared with
 * RunSequence and StopSequence under layoutsLock. The next layout is chosen inside the lock and
 * loaded outside it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using evdaro.Assorted;
using Screens.Exchange.Packets;
using ScreensInternals;
using ScreensInternals.Localization;

namespace ScreensServer.Presentation
{
    /// <summary>
    /// SequenceDispatcher.
    /// </summary>
    public class SequenceDispatcher
    {
        /// <summary>
        /// Inner.
        /// </summary>
        private readonly RenderManager innerRenderManager;

        /// <summary>
        /// Inner.
        /// </summary>
        private List<SequenceLayout> innerCurrentLayouts = new List<SequenceLayout>();

        /// <summary>
        /// Guards the layout list between the dispatcher thread and StopSequence.
        /// </summary>
        private readonly object layoutsLock = new object();

        /// <summary>
        /// Gets or sets the currentLayouts.
        /// </summary>
        public List<SequenceLayout> CurrentLayouts
        {
            get { return innerCurrentLayouts; }
            set { innerCurrentLayouts = value; }
        }

        /// <summary>
        /// Inner.
        /// </summary>
        private SequenceLayout innerCurrentSequenceLayout = null;

        /// <summary>
        /// Gets or sets the currentSequenceLayout.
        /// </summary>
        /// <value>The currentSequenceLayout.</value>
        public SequenceLayout CurrentSequenceLayout
        {
            get { return innerCurrentSequenceLayout; }
            set { innerCurrentSequenceLayout = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SequenceDispatcher(RenderManager renderManager)
        {
            innerRenderManager = renderManager;
            // The polling thread starts here and runs for the life of the process; as a background
            // thread it does not keep the process alive.
            Thread thread = new Thread(new ThreadStart(CheckLayouts));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs the sequence.
        /// </summary>
        public void RunSequence(string sequenceName, List<SequenceLayout> layouts)
        {
            // Replacing the list and clearing the current entry together makes the next poll load
            // layouts[0]. The name is kept for the stop log message.
            innerSequenceName = sequenceName;
            lock (layoutsLock)
            {
                CurrentLayouts = layouts;
                CurrentSequenceLayout = null;
            }
            innerRenderManager.Log.Log(evdaro.Logging.LogTypes.Information, Strings.SequenceStarted.Format(sequenceName));
        }

        /// <summary>
        /// Inner.
        /// </summary>
        private string innerSequenceName;

        /// <summary>
        /// Checks if layout has expired.
        /// </summary>
        private void CheckLayouts()
        {
            while (true)
            {
                // The next layout is chosen under the lock and loaded only after the lock is
                // released.
                SequenceLayout nextLayout = null;
                lock (layoutsLock)
                {
                    if (CurrentLayouts.Count > 0)
                    {
                        if (CurrentSequenceLayout == null)
                        {
                            // With no current entry, the first layout in the list is loaded.
                            nextLayout = CurrentLayouts[0];
                        }
                        else
                        {
                            // Advances when either limit set on the current entry is met, measured
                            // against the render manager's current layout. Example: SecondsElapsed
                            // 10 advances once more than 10 seconds have passed since shownAt, up
                            // to one poll later; CountFinished 3 advances once the Finished count
                            // reaches 3. An entry with neither limit set stays until the sequence
                            // is replaced or stopped.
                            if ((CurrentSequenceLayout.SecondsElapsed != null
                                && System.DateTime.Now.Subtract(innerRenderManager.CurrentLayout.shownAt).TotalSeconds > CurrentSequenceLayout.SecondsElapsed.GetValueOrDefault()) ||
                                (CurrentSequenceLayout.CountFinished != null && innerRenderManager.CurrentLayout.sequence >= CurrentSequenceLayout.CountFinished.GetValueOrDefault()))
                            {
                                nextLayout = CurrentLayouts.Next(CurrentSequenceLayout, true, true);
                            }
                        }
                    }
                }

                if (nextLayout != null)
                {
                    LoadSequenceLayout(nextLayout);
                }

                // The polling interval, which sets how late a switch can come.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Loads the sequence layout.
        /// </summary>
        /// <param name="sequenceLayout">SequenceLayout.</param>
        private void LoadSequenceLayout(SequenceLayout sequenceLayout)
        {
            // Set at once, before the window has loaded the layout, so later polls check the
            // limits of this entry.
            CurrentSequenceLayout = sequenceLayout;
            innerRenderManager.WindowInvoke(() =>
            {
                // Loading, property setting and showing happen together inside WindowInvoke;
                // UnloadAllLayouts is then called with the new layout.
                RenderLayout renderLayout = innerRenderManager.LoadLayout(sequenceLayout.Filename, sequenceLayout.LayoutName, false);

                foreach (SetPropertyPacket childLayoutProperty in sequenceLayout.Properties)
                {
                    renderLayout.SetProperty(childLayoutProperty);
                }

                renderLayout.ShowLayout();

                innerRenderManager.UnloadAllLayouts(renderLayout);
            });
        }

        /// <summary>
        /// Stops the sequence.
        /// </summary>
        internal void StopSequence()
        {
            // Does nothing until a sequence layout has been loaded, so a sequence that has started
            // but not yet been picked up by a poll keeps running.
            if (CurrentSequenceLayout != null)
            {
                lock (layoutsLock)
                {
                    // Clearing the list leaves the polling loop with no layouts, so it loads
                    // nothing more.
                    CurrentLayouts.Clear();
                    CurrentSequenceLayout = null;
                }
                innerRenderManager.Log.Log(evdaro.Logging.LogTypes.Information, Strings.SequenceStoped.Format(innerSequenceName));
            }
        }
    }
}
