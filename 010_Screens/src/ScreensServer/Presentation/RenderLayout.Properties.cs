/*
 * Applies a client's property change to one element of a layout. It finds a public property of
 * that name on the element's runtime type and assigns the converted value. An empty name, a
 * missing or read-only property, and a failing conversion or setter are each logged instead of
 * thrown.
 */
using System;
using System.Globalization;
using System.Windows;
using evdaro.Assorted;
using evdaro.Logging;
using Screens.Exchange.Packets;
using ScreensInternals.Localization;

namespace ScreensServer.Presentation
{
    public partial class RenderLayout
    {
        /// <summary>
        /// Sets the packet's property of the element by reflection, the value converted to the
        /// property's type; failures are logged.
        /// </summary>
        private void InternalSetProperty(SetPropertyPacket packet, FrameworkElement element)
        {
            if (string.IsNullOrEmpty(packet.PropertyName))
            {
                _renderManager.Log.Log(LogTypes.Warning, Strings.UnableToSetPropertyPropertyNameNull.Format(packet.PropertyName, packet.LayoutName, packet.ElementName));
                return;
            }

            // The lookup is case-sensitive and finds only public properties, so a dependency
            // property without a CLR wrapper cannot be set this way.
            var property = element.GetType().GetProperty(packet.PropertyName);
            if (property == null || !property.CanWrite)
            {
                _renderManager.Log.Log(LogTypes.Warning, Strings.UnableToSetPropertyPropertyDoesNotExist.Format(packet.PropertyName, packet.LayoutName, packet.PropertyName));
                return;
            }

            try
            {
                var value = _valueConverter.Convert(packet.Value, property.PropertyType, null, CultureInfo.InvariantCulture);
                property.SetValue(element, value, null);
            }
            catch (Exception ex)
            {
                _renderManager.Log.Log(Strings.UnableToSetPropertyTypesIncompatible.Format(packet.PropertyName, packet.LayoutName), ex);
            }
        }
    }
}
