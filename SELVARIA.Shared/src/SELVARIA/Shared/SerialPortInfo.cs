using System.Linq;

namespace SELVARIA.Shared
{
    /// <summary>
    /// A serial port of this machine; Name is what the port list shows.
    /// </summary>
    public sealed class SerialPortInfo
    {
        public SerialPortInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static string[] GetPortNames()
        {
            return System.IO.Ports.SerialPort.GetPortNames().Distinct().OrderBy(n => n).ToArray();
        }

        public static SerialPortInfo[] GetSerialPortsInfo()
        {
            return GetPortNames().Select(n => new SerialPortInfo(n)).ToArray();
        }
    }
}
