/*
 * Accepts text commands from clients and maps them to RenderManager calls. The constructor forces
 * the serialization mode to None. Each received line goes to HandleLine, which splits it into
 * packets at the U+0004 character and each packet into fields at TextPackets.Item; the upper-cased
 * first field chooses the command. Each command method checks the field count and logs a warning
 * naming the command when too few fields arrive. Otherwise it calls the render manager directly,
 * on the thread that raised OnLineReceived.
 */
using ScreensServer.Presentation;
using System.Windows.Threading;
using evdaro.Communication;
using evdaro.Logging;
using Screens.Exchange.Packets;

namespace ScreensServer.Communication
{
    /// <summary>
    /// TextClientsCommunication.
    /// </summary>
    public class TextClientsCommunication : evdaro.Communication.Communication
    {
        /// <summary>
        /// Inner.
        /// </summary>
        private ScreensServer.Presentation.RenderManager innerRenderManager;

        public TextClientsCommunication(
            ScreensServer.Presentation.RenderManager renderManager,
            Dispatcher dispatcher,
            CommunicationSettings settings)
            : base(invoke: null, settings)
        {
            // Forces None whatever the caller chose, the reverse of ClientsCommunication, which
            // replaces None with Binary.
            if(settings.SerializationMode != StreamSerializationModes.None)
            {
                settings.SerializationMode = StreamSerializationModes.None;
            }

            innerRenderManager = renderManager;
        }

        /// <summary>
        /// Called when a client connects or disconnects.
        /// </summary>
        /// <param name="sender">The Communication.</param>
        /// <param name="e">ClientConnectionStateChangedEventArgs.</param>
        protected override void OnClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            base.OnClientConnectionStateChanged(sender, e);

            if (e.ConnectionState == evdaro.Communication.enumConnectionState.Disconnected)
            {
                innerRenderManager.Log.Log(LogTypes.Information, string.Format("Client {0} disconnected.", e.Client.RemoteEndpoint));
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Information, string.Format("Client {0} connected.", e.Client.RemoteEndpoint));
            }
        }

        /// <summary>
        /// OnLineReceived.
        /// </summary>
        protected override void OnLineReceived(object sender, LineReceivedEventArgs e)
        {
            // The line is handled before the base handler runs.
            HandleLine(e.Line);
            base.OnLineReceived(sender, e);
        }

        /// <summary>
        /// Handles the line.
        /// </summary>
        private void HandleLine(string line)
        {
            // StringSplitOptions.None keeps empty pieces, so a line that ends in the separator
            // yields one extra, empty packet, which also goes through the command checks.
            string[] packets = line.Split(new char[] { '\u0004' }, System.StringSplitOptions.None);
            foreach (string packet in packets)
            {
                // Fields are split on the TextPackets.Item string. For a load command the fields
                // are the command, the file name and the layout name, so splitLine[1] is the file
                // and splitLine[2] the layout.
                string[] splitLine = packet.Split(new string[] { TextPackets.Item }, System.StringSplitOptions.None);
                // Only the command field is upper-cased; layout names and values keep their case.
                string commandType = splitLine[0].ToUpper();

                // PlayLayout loads without showing, while PlayLayoutInstantly loads and then shows
                // the layout as the only one.
                if (commandType == TextPackets.PlayLayout)
                {
                    LoadLayout(splitLine, false);
                }

                if (commandType == TextPackets.PlayLayoutInstantly)
                {
                    LoadLayout(splitLine, true);
                }
                else if (commandType == TextPackets.Show)
                {
                    ShowLayout(splitLine);
                }
                else if (commandType == TextPackets.SetProperty)
                {
                    SetProperty(splitLine);
                }
                else if (commandType == TextPackets.CallMethod)
                {
                    CallMethod(splitLine);
                }
                else if (commandType == TextPackets.UnloadLayout)
                {
                    UnloadLayout(splitLine);
                }
                else if (commandType == TextPackets.UnloadAll)
                {
                    UnloadAll(splitLine);
                }
            }
        }

        /// <summary>
        /// Unloads all.
        /// </summary>
        private void UnloadAll(string[] splitLine)
        {
            innerRenderManager.UnloadAllLayouts(null);
        }

        /// <summary>
        /// Unloads the layout.
        /// </summary>
        private void UnloadLayout(string[] splitLine)
        {
            // Needs the command plus a layout name. An empty name in that field unloads all
            // layouts, as an empty name in the binary UnloadLayoutPacket does.
            if (splitLine.Length >= 2)
            {
                string layoutName = splitLine[1];

                if (!string.IsNullOrEmpty(layoutName))
                {
                    // Unload
                    RenderLayout unloadLayout = innerRenderManager.GetLayoutByName(layoutName);

                    if (unloadLayout != null)
                    {
                        unloadLayout.UnloadLayout();
                    }
                    else
                    {
                        innerRenderManager.Log.Log(LogTypes.Warning, "Can't unload layout \"" + layoutName + "\", layout not found.");
                    }
                }
                else
                {
                    // UnloadAll
                    innerRenderManager.UnloadAllLayouts(null);
                }
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Warning, "Can't call, layout name is not specified: " + splitLine[0]);
            }
        }

        /// <summary>
        /// Calls the method.
        /// </summary>
        /// <param name="splitLine">SplitLine.</param>
        private void CallMethod(string[] splitLine)
        {
            // Needs at least five fields: the command, layout, method, parameter type and one or
            // more arguments. Every field from index 4 on becomes an argument; with seven fields,
            // arguments holds fields 4, 5 and 6.
            if (splitLine.Length >= 5)
            {
                string layoutName = splitLine[1];
                string methodName = splitLine[2];
                string parameterType = splitLine[3];

                string[] arguments = new string[splitLine.Length - 4];
                System.Array.Copy(splitLine, 4, arguments, 0, arguments.Length);

                innerRenderManager.CallMethod(layoutName, methodName, parameterType, arguments);
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Warning, "Can't call, invalid number of parameters: " + splitLine[0]);
            }
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="splitLine">SplitLine.</param>
        private void SetProperty(string[] splitLine)
        {
            // After the command, the fields come in the order layout, property, value and value
            // type; any fields past index 4 are ignored.
            if (splitLine.Length >= 5)
            {
                string layoutName = splitLine[1];
                string propertyName = splitLine[2];
                string propertyValue = splitLine[3];
                string valueType = splitLine[4];

                innerRenderManager.SetProperty(layoutName, propertyName, propertyValue, valueType);
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Warning, "Can't call, invalid number of parameters: " + splitLine[0]);
            }
        }

        /// <summary>
        /// Shows the layout
        /// </summary>
        /// <param name="splitLine">SplitLine.</param>
        private void ShowLayout(string[] splitLine)
        {
            // Fields after the layout name are ignored, and the layout is always shown as the only
            // layout.
            if (splitLine.Length >= 2)
            {
                string layoutName = splitLine[1];
                innerRenderManager.ShowLayout(layoutName, true);
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Warning, "Can't call, invalid number of parameters: " + splitLine[0]);
            }
        }

        /// <summary>
        /// Loads the layout.
        /// </summary>
        /// <param name="splitLine">SplitLine.</param>
        private void LoadLayout(string[] splitLine, bool show)
        {
            // The sequence is stopped before loading, as in the binary handler, so the dispatcher
            // does not switch away from this layout. The text form carries no properties or
            // methods.
            if (splitLine.Length >= 3)
            {
                string filename = splitLine[1];
                string layout = splitLine[2];

                innerRenderManager.SequenceDispatcher.StopSequence();
                innerRenderManager.LoadLayout(filename, layout, false);

                if (show)
                {
                    innerRenderManager.ShowLayout(layout, true);
                }
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Warning, "Can't call, invalid number of parameters: " + splitLine[0]);
            }
        }
    }
}
