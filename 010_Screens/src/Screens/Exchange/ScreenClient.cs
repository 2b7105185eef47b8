/*
 * Drives remote WPF layouts over the ports inherited from MultipleCommunication, and each
 * operation builds a packet naming a layout and hands it to Send. Load calls pick the layout name
 * on the client side, so the returned ScreensClientLayout can address that layout at once and
 * forwards its calls back here with that name. Send is overridden so that between
 * BeginSetProperties and EndSetProperties every outgoing packet is queued instead of sent, then
 * shipped as one BatchPacket. Connecting a port triggers a preview request, and incoming
 * RenderLayoutsOnDiskPacket objects are cached for callers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using evdaro.Assorted;
using evdaro.Communication;
using Screens.Exchange.Packets;

namespace Screens.Exchange
{
    public class ScreenClient : MultipleCommunication<Communication, CommunicationSettings>
    {
        public ScreensClientSettings Settings { get; private set; }

        /// <summary>
        /// Holds every packet passed to Send while deferral is on, in order, and becomes the
        /// BatchPacket contents.
        /// </summary>
        List<object> deferedSetpropertiesPackets = new List<object>();
        /// <summary>
        /// Holds only the SetPropertyPacket entries of that queue, for callers. Lists sent by
        /// SetProperties(layoutName, obj) are queued as a single object, so they never appear here.
        /// </summary>
        List<SetPropertyPacket> deferredSetPropertiesPackets = new List<SetPropertyPacket>();
        private bool setPropertiesAreDeferred;
        /// <summary>
        /// Starts as an empty packet, so AvailableRenderLayous is not null before the first one
        /// arrives.
        /// </summary>
        private RenderLayoutsOnDiskPacket availableRenderLayous = new RenderLayoutsOnDiskPacket();
        public ScreenClient(ISynchronizeInvoke synchronizeInvoke, ScreensClientSettings settings) : base(synchronizeInvoke, settings.Ports)
        {
            // Ports left on Auto serialization are switched to Binary. This runs after the base
            // constructor has already been given settings.Ports.
            settings.Ports.ForEach(item =>
            {
                if (item.SerializationMode == StreamSerializationModes.Auto)
                {
                    item.SerializationMode = StreamSerializationModes.Binary;
                }
            });

            Settings = settings;

            PortConnectionStateChanged += ScreenClient_PortConnectionStateChanged;
        }

        private void ScreenClient_PortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            // Each time a port reaches Connected, reconnects included, a RequestPreviewPacket is
            // sent. Under deferral it is queued like any other packet.
            if (e.ConnectionState == enumConnectionState.Connected)
            {
                RequestSnapshot();
            }
        }

        public void RequestSnapshot()
        {
            var packet = new RequestPreviewPacket();
            Send(packet);
        }

        public ScreensClientLayout LoadLayout(string filename, string uniqueName)
        {
            var packet = new LoadLayoutPacket()
            {
                Filename = filename,
                LayoutName = uniqueName,
            };

            Send(packet);

            // The handle is built from the packet just sent, so it carries the layout name without
            // waiting for any reply.
            return new ScreensClientLayout(this, packet);
        }

        public ScreensClientLayout LoadLayout(string filename)
        {
            var uniqueName = CreateRandomUniqueName();
            var packet = new LoadLayoutPacket()
            {
                Filename = filename,
                LayoutName = uniqueName,
            };

            Send(packet);

            return new ScreensClientLayout(this, packet);
        }

        public ScreensClientLayout LoadAndShowLayout(string filename, string uniqueName)
        {
            var packet = new LoadAndShowLayoutPacket()
            {
                Filename = filename,
                LayoutName = uniqueName,
            };

            Send(packet);

            // A LoadAndShowLayoutPacket is accepted where a LoadLayoutPacket is expected, so both
            // load variants return the same handle type.
            return new ScreensClientLayout(this, packet);
        }

        public ScreensClientLayout LoadAndShowLayout(string filename)
        {
            var uniqueName = CreateRandomUniqueName();
            var packet = new LoadAndShowLayoutPacket()
            {
                Filename = filename,
                LayoutName = uniqueName,
            };

            Send(packet);

            return new ScreensClientLayout(this, packet);
        }

        private static string CreateRandomUniqueName()
        {
            // Gives "Screen" followed by GUID digits without '-', which WPF does not allow in an
            // element name, e.g. "Screen0f8fad5bd9cb469fa16570867728950e".
            return "Screen" + Guid.NewGuid().ToString().Replace("-", "");
        }

        public void ShowLayout(string uniqueName, bool shouldBeOnlyLayout = true)
        {
            var packet = new ShowLayoutPacket
            {
                LayoutName = uniqueName,
                ShouldBeOnlyLayout = shouldBeOnlyLayout
            };

            Send(packet);
        }

        public void UnloadLayout(ScreensClientLayout layout)
        {
            var packet = new UnloadLayoutPacket
            {
                LayoutName = layout.UniqueName
            };

            Send(packet);
        }

        public void UnloadLayout(string uniqueName)
        {
            var packet = new UnloadLayoutPacket
            {
                LayoutName = uniqueName
            };

            Send(packet);
        }

        public void UnloadAllWindows()
        {
            var packet = new UnloadAllLayoutsPacket();

            Send(packet);
        }

        internal void SetDataContext(string uniqueName, object value)
        {
            // Copies every public readable instance property of value into a name-to-value
            // dictionary at call time. A null value throws on GetType, and later changes to value
            // are not sent.
            var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            var dictionary = new Dictionary<string, object>();

            foreach (var property in value.GetType().GetProperties(flags))
            {
                if (property.CanRead)
                {
                    dictionary.Add(property.Name, property.GetValue(value, null));
                }
            }

            var packet = new SetDataContextPropertyPacket()
            {
                LayoutName = uniqueName,
                Dictionary = dictionary,
            };

            Send(packet);
        }

        public void SetProperty(string layoutName, string elementName, string propertyName, object value)
        {
            // ListData is refreshed via Update before it is packaged, so the packet carries its
            // state as of this call.
            if (value is ListData l)
            {
                l.Update();
            }

            var packet = new SetPropertyPacket()
            {
                LayoutName = layoutName,
                ElementName = elementName,
                PropertyName = propertyName,
                Value = value,
            };

            Send(packet);
        }

        public void SetProperties(string layoutName, object obj, int maximumReflectionDepth = 2)
        {
            // All generated packets go to Send as a single List<object>, not as one call each.
            List<object> packets = new List<object>();
            SetProperties(layoutName, obj, "", packets, 1, maximumReflectionDepth);

            Send(packets);
        }

        private void SetProperties(string layoutName, object obj, string prepend, List<object> packets, int level, int maxLevel)
        {
            // Walks public instance properties and emits one SetPropertyPacket per property, with
            // the dotted path as ElementName and the ToString text as Value. Example at the
            // default depth 2: a Position property yields "Position" at level 1. Recursion with
            // prepend "Position" then yields "Position.X" at level 2, where level < maxLevel fails
            // and the walk stops.
            var properties = obj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            // append an dot first
            if (!string.IsNullOrEmpty(prepend))
            {
                prepend += ".";
            }

            foreach (var property in properties)
            {
                // A throwing getter, or recursion into a null value failing on GetType, only skips
                // the rest of that property. A packet already added for it stays in the list.
                try
                {
                    var value = property.GetValue(obj, null);

                    var packet = new SetPropertyPacket()
                    {
                        LayoutName = layoutName,
                        ElementName = prepend + property.Name,
                        PropertyName = "Value",
                        Value = value?.ToString() ?? "",
                    };

                    packets.Add(packet);

                    if (level < maxLevel)
                    {
                        SetProperties(layoutName, value, prepend + property.Name, packets, level + 1, maxLevel);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void CallMethod(string layoutName, string elementName, string methodName, params object[] values)
        {
            var packet = new CallMethodPacket
            {
                LayoutName = layoutName,
                ElementName = elementName,
                MethodName = methodName,
                Values = values
            };

            Send(packet);
        }

        public override void Send(object packet)
        {
            // While deferred, every packet is queued rather than sent, including load, show,
            // unload and method calls.
            if (setPropertiesAreDeferred)
            {
                deferedSetpropertiesPackets.Add(packet);

                if (packet is SetPropertyPacket set)
                {
                    deferredSetPropertiesPackets.Add(set);
                }
            }
            else
            {
                base.Send(packet);
            }
        }

        public void BeginSetProperties(bool clearExistingDeferredPackets = false)
        {
            // Calling Begin again while already deferred keeps the queue unless a clear is forced.
            // Nested Begin calls therefore share one batch, which the first EndSetProperties
            // flushes.
            if (!setPropertiesAreDeferred || clearExistingDeferredPackets)
            {
                deferedSetpropertiesPackets = new List<object>();
                deferredSetPropertiesPackets = new List<SetPropertyPacket>();
            }

            setPropertiesAreDeferred = true;
        }

        public List<SetPropertyPacket> DeferedSetPropertiesPackets
        {
            get => deferredSetPropertiesPackets;
        }

        public void EndSetProperties()
        {
            // The flag is cleared first so the BatchPacket below goes through base.Send instead of
            // being queued into itself. The lists are not reset here; the next BeginSetProperties
            // replaces them, so the list already sent in the batch is left untouched.
            setPropertiesAreDeferred = false;

            var packet = new BatchPacket()
            {
                Packets = deferedSetpropertiesPackets
            };

            Send(packet);
        }

        protected override void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
        {
            // Base handling runs first. A RenderLayoutsOnDiskPacket is then stored, replacing any
            // earlier one.
            base.OnObjectReceived(sender, e);

            if (e.Object is RenderLayoutsOnDiskPacket)
            {
                OnReceived(e.Object as RenderLayoutsOnDiskPacket);
            }
        }

        public RenderLayoutsOnDiskPacket AvailableRenderLayous { get => availableRenderLayous; set => availableRenderLayous = value; }

        private void OnReceived(RenderLayoutsOnDiskPacket packet)
        {
            AvailableRenderLayous = packet;
        }
    }

    /// <summary>
    /// Handle for one remote layout, identified by UniqueName. Every method forwards to the owning
    /// ScreenClient.
    /// </summary>
    public class ScreensClientLayout
    {
        ScreenClient owner;

        public ScreensClientLayout(ScreenClient screensClient, LoadLayoutPacket packet)
        {
            owner = screensClient;

            UniqueName = packet.LayoutName;
            Filename = packet.Filename;
        }

        public string UniqueName { get; set; }
        public string Filename { get; set; }

        public bool IsShown { get; private set; }

        public void Show(bool? shouldBeOnlyVisibleLayout = null)
        {
            // Null falls back to Settings.OnlySingleLayoutVisible, which defaults to true.
            if (!shouldBeOnlyVisibleLayout.HasValue)
            {
                shouldBeOnlyVisibleLayout = owner.Settings.OnlySingleLayoutVisible;
            }
            owner.ShowLayout(UniqueName, shouldBeOnlyVisibleLayout.Value);
            // IsShown records only that Show was called. It is set once the packet has been handed
            // to Send, not on any reply.
            IsShown = true;
        }

        public void Unload()
        {
            owner.UnloadLayout(this);
        }

        public void EndSetProperties()
        {
            owner.EndSetProperties();
        }

        /// <summary>
        /// Deferral is client-wide: it queues packets for every layout and every other client call,
        /// not just for this layout.
        /// </summary>
        public void BeginSetProperties(bool clearExistingDeferredPackets = false)
        {
            owner.BeginSetProperties(clearExistingDeferredPackets);
        }

        public void SetProperty(string elementName, string propertyName, object value)
        {
            owner.SetProperty(UniqueName, elementName, propertyName, value);
        }

        public void SetProperties(object obj, int maximumReflectionDepth = 2)
        {
            owner.SetProperties(UniqueName, obj, maximumReflectionDepth);
        }

        public void CallMethod(string elementName, string methodName, params object[] values)
        {
            owner.CallMethod(UniqueName, elementName, methodName, values);
        }

        public void SetDataContextProperty(object value)
        {
            owner.SetDataContext(UniqueName, value);
        }

        public List<SetPropertyPacket> GetDeferedSetpropertiesPackets()
        {
            // Returns the client's live list, which holds the deferred SetPropertyPackets of all
            // layouts.
            return owner.DeferedSetPropertiesPackets;
        }
    }
}
