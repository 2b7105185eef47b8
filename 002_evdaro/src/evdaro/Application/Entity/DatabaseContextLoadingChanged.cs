/*
 * Carries the file name, the load state and, once loaded, the context for
 * DatabaseContext.LoadingChanged events; the Loading event leaves Context null.
 */
using System;

namespace evdaro.Application.Entity
{
    public class DatabaseContextLoadingChanged : EventArgs
    {
        public string Filename { get; set; }
        public DatabaseContext Context { get; set; }
        public LoadingStates LoadingState { get; set; }

        public enum LoadingStates
        {
            Loading, Loaded, Failed
        }
    }
}
