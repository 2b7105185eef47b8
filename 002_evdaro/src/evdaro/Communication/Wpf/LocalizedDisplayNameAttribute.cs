using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using evdaro.Localization;

namespace evdaro.Communication.Wpf
{
    /// <summary>
    /// A property grid name from evdaro's own texts (Application/Localization/Strings); with no
    /// argument the member name is the key.
    /// </summary>
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute([CallerMemberName] string displayNameKey = "")
        {
            DisplayNameValue = WpfLocalization.GetText(evdaro.Application.Localization.Strings.ResourceManager, displayNameKey);
        }
    }
}
