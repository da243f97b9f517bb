/*
 * Event handler signatures for serial data arrival, errors and pin changes, each with typed
 * arguments.
 */
namespace SELVARIA.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public delegate void SerialErrorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e);

    public delegate void SerialPinChangedEventHandler(object sender, SerialPinChangedEventArgs e);
}
