using System;
using System.ComponentModel;

namespace evdaro.Assorted
{
    /// <summary>
    /// Raises events, on the thread of a synchronizing object when one is given.
    /// </summary>
    public static class Events
    {
        /// <summary>
        /// Calls the handler with sender and args. With a synchronizing object that needs it, the
        /// call is marshalled to its thread and waited for, so the args (e.g. Cancel) can be read
        /// afterwards.
        /// </summary>
        public static void OnEvent<T>(EventHandler<T> handler, object sender, T args, ISynchronizeInvoke synchronizeInvoke = null)
        {
            if (handler == null)
                return;

            if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
                synchronizeInvoke.Invoke(handler, new object[] { sender, args });
            else
                handler(sender, args);
        }
    }
}
