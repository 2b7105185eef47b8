using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace evdaro.Application
{
    /// <summary>
    /// Base of the classes that bindings watch.
    /// </summary>
    [Serializable]
    public class BindableBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells bindings that the property changed; the empty name means all properties.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
