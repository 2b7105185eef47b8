using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

namespace evdaro.Tests.UserInterface
{
    /// <summary>Runs Windows Forms test code on its own STA thread (a display comes from xvfb-run).</summary>
    internal static class WindowsFormsThread
    {
        public static void Run(Action action)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the Windows Forms code did not finish");
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>Lets the form handle its pending messages for a while.</summary>
        public static void Pump(int milliseconds)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
