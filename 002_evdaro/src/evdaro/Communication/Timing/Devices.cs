namespace evdaro.Communication.Timing
{
    /// <summary>
    /// The timing devices the port can talk to. All of them send the line forms that
    /// TimingEvents.Process reads; the Daldemex Timy devices also take the D-Line forwarding and
    /// print commands.
    /// </summary>
    public enum Devices
    {
        None,
        NotDefinedForSerialPortCommunicationDevice,
        DaldemexTimy,
        DaldemexTimy2,
        DaldemexTimy2SerialPort,
        DaldemexRtm17,
        DaldemexTiming3LightBarrier,
        Duatron,
        SportTiming,
        Manual
    }
}
