/*
 * Receives deserialized packets from TCP clients and turns them into calls on a RenderManager.
 * OnObjectReceived answers preview requests at once and passes everything else to HandleObject.
 * HandleObject holds a client's packets between BeginBatchPacket and EndBatchPacket, unpacks lists
 * and BatchPackets recursively, and runs each remaining packet on the RenderManager through
 * WindowInvoke. The per-client batch buffers are shared between the receive callbacks and the
 * disconnect handler, and one lock guards them. When a client disconnects, any batch it has
 * buffered is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using evdaro.Communication;
using evdaro.Communication.Tcp;
using evdaro.Logging;
using Screens.Exchange.Packets;
using ScreensServer.Presentation;

namespace ScreensServer.Communication
{
    /// <summary>
    /// ClientsCommunication.
    /// </summary>
    public class ClientsCommunication : evdaro.Communication.Communication
    {
        /// <summary>
        /// Inner.
        /// </summary>
        private RenderManager innerRenderManager;

        /// <summary>
        /// Inner.
        /// </summary>
        private bool innerReceivingBatch;

        /// <summary>
        /// Inner.
        /// </summary>
        private List<object> innerBatchPackets = new List<object>();

        /// <summary>
        /// The packets held for each client between its BeginBatch and EndBatch; locked on
        /// innerBatchPackets, as the clients are received on separate threads.
        /// </summary>
        private Dictionary<TcpServerClient, List<object>> innerClientBatches = new Dictionary<TcpServerClient, List<object>>();

        /// <summary>
        /// Passes a null invoke to the base, so received packets arrive on whatever thread the base
        /// raises them on; HandleObject moves layout work onto the window through
        /// RenderManager.WindowInvoke.
        /// </summary>
        public ClientsCommunication(RenderManager renderManager, Dispatcher dispatcher, CommunicationSettings settings)
            : base(invoke: null, settings)
        {
            // Registers a text rewrite on the serializer's static list: a line break and
            // indentation after a "to": or "time": key are collapsed so the value follows on the
            // same line. Because the list is static, it gains one more entry for each instance
            // constructed.
            JsonStreamSerializationProcessor._convertJsonActions.Add((json) => json.Replace("to\":\r\n    \"", "to\": \"").Replace("time\":\r\n  ", "time\": "));
            // A mode of None is replaced by Binary, so this class never works in the None mode
            // that TextClientsCommunication forces. The base constructor has already been given
            // this same settings object before the change.
            if (settings.SerializationMode == StreamSerializationModes.None)
            {
                settings.SerializationMode = StreamSerializationModes.Binary;
            }

            innerRenderManager = renderManager;
        }

        /// <summary>
        /// Called when a deserializetion exception is thrown.
        /// </summary>
        /// <param name="sender">Read worker.</param>
        /// <param name="e">DeserializationExceptionEventArgs.</param>
        protected override void OnDeserializationException(object sender, DeserializationExceptionEventArgs e)
        {
            // Logs through the render manager's log before the base handling runs.
            innerRenderManager.Log.Log("Deserialization: ", exception: e.Exception);
            base.OnDeserializationException(sender, e);
        }

        /// <summary>
        /// Called when a client connects or disconnects.
        /// </summary>
        /// <param name="sender">The Communication.</param>
        /// <param name="e">ClientConnectionStateChangedEventArgs.</param>
        protected override void OnClientConnectionStateChanged(object sender, ClientConnectionStateChangedEventArgs e)
        {
            base.OnClientConnectionStateChanged(sender, e);

            // On disconnect, the client's open batch, if any, is removed under the batch lock, and
            // its buffered packets are never handled. innerReceivingBatch is then recomputed, so
            // it stays true only while some other client still has a batch open.
            if (e.ConnectionState == evdaro.Communication.enumConnectionState.Disconnected)
            {
                lock (innerBatchPackets)
                {
                    innerClientBatches.Remove(e.Client);
                    innerReceivingBatch = innerClientBatches.Count > 0;
                }

                innerRenderManager.Log.Log(LogTypes.Information, string.Format("Client {0} disconnected.", e.Client.RemoteEndpoint));
            }
            else
            {
                innerRenderManager.Log.Log(LogTypes.Information, string.Format("Client {0} connected.", e.Client.RemoteEndpoint));
            }
        }

        /// <summary>
        /// Called when a package is received.
        /// </summary>
        protected override void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
        {
            // The base handler runs first. A RequestPreviewPacket bypasses HandleObject, so it is
            // answered with a screenshot at once, even while the client has a batch open, and on
            // the receiving thread rather than through WindowInvoke.
            base.OnObjectReceived(sender, e);

            if (e.Object is RequestPreviewPacket)
            {
                PreviewPacket previewPacket = innerRenderManager.GetScreenshotPacket();
                e.TcpServerClient.Send(previewPacket);
            }
            else
            {
                HandleObject(e.TcpServerClient, e.Object);
            }
        }

        /// <summary>
        /// Handles the object.
        /// </summary>
        /// <param name="tcpServerClient">TcpServerClient.</param>
        /// <param name="o">Object.</param>
        private void HandleObject(TcpServerClient tcpServerClient, object o)
        {
            // Exceptions raised while sorting, buffering or unpacking a packet are logged as
            // errors here instead of reaching the base receive code.
            try
            {
                if (o is BeginBatchPacket)
                {
                    // Opening a batch: a second BeginBatchPacket before the EndBatchPacket keeps
                    // the existing list. Packets already buffered are therefore kept, and batches
                    // do not nest, since one EndBatchPacket closes the whole batch.
                    lock (innerBatchPackets)
                    {
                        innerReceivingBatch = true;
                        if (!innerClientBatches.ContainsKey(tcpServerClient))
                        {
                            innerClientBatches[tcpServerClient] = new List<object>();
                        }
                    }

                    return;
                }
                else if (o is EndBatchPacket)
                {
                    List<object> clientBatch;
                    // The list is removed under the lock but replayed outside it, so the lock is
                    // not held while packets run. Because the entry is gone, the replayed packets
                    // are not buffered again. An EndBatchPacket with no open batch finds no list
                    // and does nothing.
                    lock (innerBatchPackets)
                    {
                        innerClientBatches.TryGetValue(tcpServerClient, out clientBatch);
                        innerClientBatches.Remove(tcpServerClient);
                        innerReceivingBatch = innerClientBatches.Count > 0;
                    }

                    if (clientBatch != null)
                    {
                        // Replays the packets in arrival order, each one going through
                        // HandleObject again.
                        foreach (object batchPacket in clientBatch)
                        {
                            HandleObject(tcpServerClient, batchPacket);
                        }
                    }

                    return;
                }

                // Any other packet from a client with an open batch is stored and not run until
                // that client's EndBatchPacket arrives. Example: for Begin, SetProperty,
                // CallMethod, End, the SetProperty and then the CallMethod run only when End
                // arrives.
                lock (innerBatchPackets)
                {
                    List<object> pendingBatch;
                    if (innerClientBatches.TryGetValue(tcpServerClient, out pendingBatch))
                    {
                        pendingBatch.Add(o);
                        return;
                    }
                }

                // Lists and BatchPackets are unpacked, and each element is handled recursively, so
                // an element may itself be a batch marker, a nested list or a packet to run.
                if (o is List<object>)
                {
                    foreach (object d in o as List<object>)
                    {
                        HandleObject(tcpServerClient, d);
                    }
                }
                else if (o is BatchPacket)
                {
                    foreach (object d in (o as BatchPacket).Packets)
                    {
                        HandleObject(tcpServerClient, d);
                    }
                }
                else
                {
                    // The remaining packets run inside RenderManager.WindowInvoke. The type tests
                    // go in order and the first match wins, so a packet that matches an earlier
                    // test never reaches a later one. A type that matches none of the tests does
                    // nothing.
                    innerRenderManager.WindowInvoke(() =>
                    {
                        if (o is LoadAndShowLayoutPacket)
                        {
                            // Passed on as a LoadLayoutPacket with show set, so the layout is
                            // loaded and then shown as the only layout.
                            LoadLayout(o as LoadLayoutPacket, true);
                        }
                        else if (o is LoadLayoutPacket)
                        {
                            LoadLayout(o as LoadLayoutPacket, false);
                        }
                        else if (o is ShowLayoutPacket)
                        {
                            ShowLayout((o as ShowLayoutPacket).LayoutName, (o as ShowLayoutPacket).ShouldBeOnlyLayout);
                        }
                        else if (o is SetPropertyPacket)
                        {
                            SetProperty(o as SetPropertyPacket);
                        }
                        else if (o is SetDataContextPropertyPacket)
                        {
                            SetDataContextProperty(o as SetDataContextPropertyPacket);
                        }
                        else if (o is CallMethodPacket)
                        {
                            CallMethod(o as CallMethodPacket);
                        }
                        else if (o is ChangeBrightnessPacket)
                        {
                            ChangeBrightness(o as ChangeBrightnessPacket);
                        }
                        else if (o is UnloadAllLayoutsPacket)
                        {
                            UnloadAllLayouts();
                        }
                        else if (o is UnloadLayoutPacket)
                        {
                            UnloadLayout(o as UnloadLayoutPacket);
                        }
                        else if (o is SequencePacket)
                        {
                            Sequence(o as SequencePacket);
                        }
                        else if (o is RequestRenderLayoutsOnDiskPacket)
                        {
                            // The reply goes only to the client that asked.
                            RequestRenderLayoutsOnDisk(tcpServerClient, o as RequestRenderLayoutsOnDiskPacket);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                OnLog(LogTypes.Error, "Can't handle request", ex);
            }
        }

        /// <summary>
        /// Sets the data layout.
        /// </summary>
        /// <param name="dataLayoutPacket">SetDataLayoutPacket.</param>
        private void SetDataContextProperty(SetDataContextPropertyPacket dataLayoutPacket)
        {
            innerRenderManager.SetDataContextProperty(dataLayoutPacket);
        }

        /// <summary>
        /// Requests the render layouts on disk.
        /// </summary>
        private void RequestRenderLayoutsOnDisk(TcpServerClient tcpServerClient, RequestRenderLayoutsOnDiskPacket packet)
        {
            // Sent from inside the WindowInvoke callback, after the list has been read from the
            // render manager.
            RenderLayoutsOnDiskPacket RenderLayoutsOnDiskPacket = innerRenderManager.GetAvailableRenderLayoutsOnDisk();
            tcpServerClient.Send(RenderLayoutsOnDiskPacket);
        }

        /// <summary>
        /// Sequences the specified sequence packet.
        /// </summary>
        /// <param name="sequencePacket">Sequence packet.</param>
        private void Sequence(SequencePacket sequencePacket)
        {
            // ToList gives the dispatcher its own list, so StopSequence clearing that list leaves
            // the packet's Layouts untouched.
            innerRenderManager.SequenceDispatcher.RunSequence(sequencePacket.SequenceName, sequencePacket.Layouts.ToList());
        }

        /// <summary>
        /// Unloads the layout.
        /// </summary>
        private void UnloadLayout(UnloadLayoutPacket unloadLayoutPacket)
        {
            // An empty or null name unloads every layout instead of one; a name that matches no
            // layout only logs a warning.
            if (!string.IsNullOrEmpty(unloadLayoutPacket.LayoutName))
            {
                // Unload
                RenderLayout unloadLayout = innerRenderManager.GetLayoutByName(unloadLayoutPacket.LayoutName);

                if (unloadLayout != null)
                {
                    unloadLayout.UnloadLayout();
                }
                else
                {
                    innerRenderManager.Log.Log(LogTypes.Warning, "Can't unload layout \"" + unloadLayoutPacket.LayoutName + "\", layout not found.");
                }
            }
            else
            {
                // UnloadAll
                UnloadAllLayouts();
            }
        }

        /// <summary>
        /// Unloads all layouts.
        /// </summary>
        private void UnloadAllLayouts()
        {
            innerRenderManager.UnloadAllLayouts(null);
        }

        /// <summary>
        /// Changes the brightness.
        /// </summary>
        /// <param name="changeBrightnessPacket">ChangeBrightnessPacket.</param>
        private void ChangeBrightness(ChangeBrightnessPacket changeBrightnessPacket)
        {
            innerRenderManager.ChangeBrightness(changeBrightnessPacket.Brightness);
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="setPropertyPacket">SetPropertyPacket.</param>
        private void SetProperty(SetPropertyPacket setPropertyPacket)
        {
            innerRenderManager.SetProperty(setPropertyPacket);
        }

        /// <summary>
        /// Calls the method.
        /// </summary>
        /// <param name="callMethodPacket">CallMethodPacket.</param>
        private void CallMethod(CallMethodPacket callMethodPacket)
        {
            innerRenderManager.CallMethod(callMethodPacket);
        }

        /// <summary>
        /// Makes a layout visible.
        /// </summary>
        /// <param name="layoutName">Name of Layout.</param>
        /// <param name="shouldBeOnlyLayout">The other layouts are unloaded.</param>
        private void ShowLayout(string layoutName, bool shouldBeOnlyLayout)
        {
            innerRenderManager.ShowLayout(layoutName, shouldBeOnlyLayout);
        }

        /// <summary>
        /// Loads the layout.
        /// </summary>
        /// <param name="loadLayoutPacket">LoadLayoutPacket.</param>
        private void LoadLayout(LoadLayoutPacket loadLayoutPacket, bool show)
        {
            // Any running sequence is stopped first, so the dispatcher thread does not replace the
            // layout loaded here on its next check.
            innerRenderManager.SequenceDispatcher.StopSequence();

            // Loaded with false as the third argument; showing, when wanted, happens only after
            // the properties and methods below have been applied.
            innerRenderManager.LoadLayout(loadLayoutPacket.Filename, loadLayoutPacket.LayoutName, false);

            // Properties are set before any method is called, each in packet order.
            foreach (var setPropertyPacket in loadLayoutPacket.Properties)
            {
                innerRenderManager.SetProperty(setPropertyPacket);
            }

            foreach (var callMethodPacket in loadLayoutPacket.Methods)
            {
                innerRenderManager.CallMethod(callMethodPacket);
            }

            if (show)
            {
                // Shown with true, the same only-layout flag that ShowLayout takes.
                innerRenderManager.ShowLayout(loadLayoutPacket.LayoutName, true);
            }
        }
    }
}
