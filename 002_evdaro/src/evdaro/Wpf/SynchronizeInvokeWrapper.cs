using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

namespace evdaro.Wpf
{
    /// <summary>
    /// ISynchronizeInvoke over a WPF Dispatcher, handed to Logging and the communications so that
    /// their events run on the dispatcher's (the user interface's) thread.
    /// </summary>
    public class SynchronizeInvokeWrapper : ISynchronizeInvoke
    {
        private readonly Dispatcher dispatcher;

        public SynchronizeInvokeWrapper(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public bool InvokeRequired
        {
            get { return !dispatcher.CheckAccess(); }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            var result = new DispatcherAsyncResult();
            result.Operation = dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Func<object>(() => method.DynamicInvoke(args)));
            result.Operation.Completed += (s, e) => result.Done.Set();
            result.Operation.Aborted += (s, e) => result.Done.Set();
            if (result.Operation.Status == DispatcherOperationStatus.Completed
                || result.Operation.Status == DispatcherOperationStatus.Aborted)
                result.Done.Set();
            return result;
        }

        public object EndInvoke(IAsyncResult result)
        {
            var dispatcherResult = (DispatcherAsyncResult)result;
            dispatcherResult.Done.WaitOne();
            return dispatcherResult.Operation.Result;
        }

        public object Invoke(Delegate method, object[] args)
        {
            if (dispatcher.CheckAccess())
                return method.DynamicInvoke(args);
            // Queued and awaited here rather than through Dispatcher.Invoke, which on Mono's
            // WindowsBase runs its wait loop on the calling thread and never returns.
            object result = null;
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try { result = method.DynamicInvoke(args); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }));
                done.WaitOne();
            }
            if (error != null)
                throw error;
            return result;
        }

        private class DispatcherAsyncResult : IAsyncResult
        {
            public DispatcherOperation Operation;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public bool IsCompleted
            {
                get { return Done.WaitOne(0); }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return Done; }
            }

            public object AsyncState
            {
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }
        }
    }
}
