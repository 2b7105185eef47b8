using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using evdaro.Assorted;

namespace evdaro.Communication
{
    /// <summary>
    /// Several ports that act as one: one TComm per settings; Send goes to every port, and the
    /// ports' state changes and received objects come out of this one object (sender: the port).
    /// </summary>
    public class MultipleCommunication<TComm, TSettings>
        where TComm : Communication
        where TSettings : CommunicationSettings
    {
        private readonly ISynchronizeInvoke invoke;

        public List<TComm> Ports { get; private set; }

        public event EventHandler<PortConnectionStateChangedEventArgs> PortConnectionStateChanged;
        public event EventHandler<ObjectReceivedEventArgs> ObjectReceived;

        /// <summary>TComm needs a constructor (ISynchronizeInvoke, TSettings).</summary>
        public MultipleCommunication(ISynchronizeInvoke invoke, TSettings[] settings)
        {
            this.invoke = invoke;
            Ports = settings.Select(s => (TComm)Activator.CreateInstance(typeof(TComm), invoke, s)).ToList();
            foreach (var port in Ports)
            {
                port.PortConnectionStateChanged += OnPortConnectionStateChanged;
                port.ObjectReceived += OnObjectReceived;
            }
        }

        public void Connect()
        {
            Ports.ForEach(port => port.Connect());
        }

        public void Disconnect()
        {
            Ports.ForEach(port => port.Disconnect());
        }

        public virtual void Send(object obj)
        {
            Ports.ForEach(port => port.Send(obj));
        }

        protected virtual void OnPortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            Events.OnEvent(PortConnectionStateChanged, sender, e, invoke);
        }

        protected virtual void OnObjectReceived(object sender, ObjectReceivedEventArgs e)
        {
            Events.OnEvent(ObjectReceived, sender, e, invoke);
        }
    }
}
