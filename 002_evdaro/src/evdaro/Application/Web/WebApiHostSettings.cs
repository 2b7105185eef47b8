using evdaro.Settings;
using System;
using System.ComponentModel;

namespace evdaro.Application.Web
{
    [TypeConverter(typeof(ExpandableConverter<WebApiHostSettings>))]
    public class WebApiHostSettings
    {
        public bool Enabled { get; set; } = true;
        public bool StartupEnabled { get; set; } = true;
        public string Url { get; set; } = "";

        public override string ToString()
        {
            return (Enabled ? "" : "DISABLED ") + Url;
        }

        public string UrlWithProtocol { get
            {
                if (!Url.StartsWith("http://") && !Url.StartsWith("https://"))
                    return "http://" + Url;
                else
                    return Url;
            } }
    }
}
