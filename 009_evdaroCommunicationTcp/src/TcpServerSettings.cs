using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows;
using evdaro.Communication.Wpf;




namespace evdaro.Communication.Tcp
{
    /// <summary>
    /// Represents the essential settings needed to construct a
    /// TcpServer with functional sockets.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TcpServerSettingsConverter))]
    public class TcpServerSettings : INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        /// The port to listen on for incoming connections.
        /// </summary>
        [LocalizedDisplayName("LocalPort")]
        public int LocalPort
        {
            get { return localPort; }
            set
            {
                // LocalPort is the only property that raises PropertyChanged. The keep-alive
                // properties are plain auto-properties and change without notification.
                localPort = value;
                OnPropertyChanged("LocalPort");
            }
        } int localPort = 4445;

        /// <summary>
        /// Enable keep alive detection of connection closed from zero bytes received
        /// without disconnect notification (known by Microsoft to be not very reliable notification).
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// KeepAliveInterval
        /// </summary>
        [Description("Default 5000")]
        [LocalizedDisplayName("KeepAliveInterval")]
        public ulong KeepAliveInterval { get; set; } = 5000;
        /// <summary>
        /// KeepAliveFailureInterval
        /// </summary>
        [Description("Default 2000")]
        [LocalizedDisplayName("KeepAliveFailureInterval")]
        public ulong KeepAliveFailureInterval { get; set; } = 2000;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the string representation of TcpServerSettings instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This summary, e.g. "Port 4445" for the default, is what the converter shows in the
            // collapsed PropertyGrid row.
            return "Port " + localPort.ToString();
        }

        public virtual string ToShortString()
        {
            // The port number alone, e.g. "4445".
            return localPort.ToString();
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Handlers are read from the event field at call time. When none are attached, nothing
            // is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }


    /// <summary>
    /// A PropertyGrid friendly TypeConverter that allows the
    /// customization of the TcpServerSettings behavior or appearance.
    /// </summary>
    public class TcpServerSettingsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Enables this ObjectConvert to convert to some other type.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Conversion to TcpServerSettings itself is reported as supported. Every other target
            // type is decided by the expandable base converter.
            if (destinationType == typeof(TcpServerSettings))
            {
                return true;
            }
            else
            {
                return base.CanConvertTo(context, destinationType);
            }
        }

        /// <summary>
        /// Hook enabling custom UI to be used for the PropertyGrid to use.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only string output is customised. Other targets fall through to the base conversion.
            if (destinationType == typeof(string))
            {
                if (value is TcpServerSettings)
                {
                    return ((TcpServerSettings)value).ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Conversion from text is left to the base converter, which does not parse the
            // summary, so values are edited through the expanded sub-properties.
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }
    }
}
