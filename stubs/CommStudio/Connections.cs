// Stand-in for the CommStudio serial library, which no package registry serves: only the members
// that SELVARIA.Shared.CommStudioSerialReader calls, written from that caller and working on
// System.IO.Ports.SerialPort (a device that SerialPort cannot open, such as the pseudo-terminal that
// stands in for the card reader, is read through libc). Mono never raises SerialPort.DataReceived,
// so a background thread reads and raises DataAvailable when bytes arrive, DeviceError on a failure.
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CommStudio.Connections
{
    public enum Parity { None, Odd, Even, Mark, Space }

    public enum CommStopBits { One, OnePointFive, Two }

    /// <summary>The settings of a serial connection, in the order the reader passes them.</summary>
    public class SerialOptions
    {
        public SerialOptions(string portName, int baudRate, Parity parity, int dataBits, CommStopBits stopBits,
            bool rtsCtsFlowControl, bool xOnXOffFlowControl, bool dtrEnable, bool discardNull, bool rtsEnable, bool raiseEvents)
        // discardNull and raiseEvents are taken as given: nulls are kept (Mono cannot drop them)
        // and DataAvailable is always raised.
        {
            PortName = portName;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
            RtsCtsFlowControl = rtsCtsFlowControl;
            XOnXOffFlowControl = xOnXOffFlowControl;
            DtrEnable = dtrEnable;
            RtsEnable = rtsEnable;
        }

        public string PortName { get; private set; }
        public int BaudRate { get; private set; }
        public Parity Parity { get; private set; }
        public int DataBits { get; private set; }
        public CommStopBits StopBits { get; private set; }
        public bool RtsCtsFlowControl { get; private set; }
        public bool XOnXOffFlowControl { get; private set; }
        public bool DtrEnable { get; private set; }
        public bool RtsEnable { get; private set; }
    }

    public abstract class Connection : IDisposable
    {
        public delegate void DataAvailableEventHandler(object sender, EventArgs e);

        public delegate void DeviceErrorEventHandler(object sender, CommErrorEventArgs e);

        public class CommErrorEventArgs : EventArgs
        {
            public CommErrorEventArgs(string message)
            {
                Message = message;
            }

            public string Message { get; private set; }
        }

        public event DataAvailableEventHandler DataAvailable;

        public event DeviceErrorEventHandler DeviceError;

        protected void OnDataAvailable()
        {
            var handler = DataAvailable;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void OnDeviceError(string message)
        {
            var handler = DeviceError;
            if (handler != null)
                handler(this, new CommErrorEventArgs(message));
        }

        public abstract void Dispose();
    }

    public class SerialConnection : Connection
    {
        // Bytes map one to one onto characters.
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private readonly StringBuilder _received = new StringBuilder();
        private System.IO.Ports.SerialPort _port;
        private Thread _reader;
        private int _device = -1;
        private volatile bool _closing;

        public SerialOptions Options { get; set; }

        public bool IsOpen
        {
            get { return _port != null && _port.IsOpen || _device >= 0; }
        }

        /// <summary>The number of characters received and not yet read.</summary>
        public int Available
        {
            get { lock (_received) return _received.Length; }
        }

        public void Open()
        {
            _port = new System.IO.Ports.SerialPort(Options.PortName, Options.BaudRate,
                (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), Options.Parity.ToString()),
                Options.DataBits,
                Options.StopBits == CommStopBits.Two ? StopBits.Two : Options.StopBits == CommStopBits.OnePointFive ? StopBits.OnePointFive : StopBits.One);
            _port.Handshake = Options.RtsCtsFlowControl
                ? (Options.XOnXOffFlowControl ? Handshake.RequestToSendXOnXOff : Handshake.RequestToSend)
                : (Options.XOnXOffFlowControl ? Handshake.XOnXOff : Handshake.None);
            _port.DtrEnable = Options.DtrEnable;
            _port.RtsEnable = Options.RtsEnable && !Options.RtsCtsFlowControl;
            _port.ReadTimeout = 200;
            try
            {
                _port.Open();
            }
            catch (System.IO.IOException)
            {
                // Mono always sets the DTR line, which a device without modem lines, such as a
                // pseudo-terminal, refuses: such a device is read directly.
                _port = null;
                _device = open(Options.PortName, O_RDONLY | O_NOCTTY | O_NONBLOCK);
                if (_device < 0)
                    throw;
            }
            _closing = false;
            _reader = new Thread(ReadLoop) { IsBackground = true, Name = "CommStudio " + Options.PortName };
            _reader.Start();
        }

        /// <summary>Takes up to count received characters.</summary>
        public string Read(int count)
        {
            lock (_received)
            {
                count = Math.Min(count, _received.Length);
                var text = _received.ToString(0, count);
                _received.Remove(0, count);
                return text;
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[4096];
            while (!_closing)
            {
                try
                {
                    int count = _device >= 0 ? ReadDevice(buffer) : _port.Read(buffer, 0, buffer.Length);
                    if (count > 0)
                    {
                        lock (_received)
                            _received.Append(Latin1.GetString(buffer, 0, count));
                        OnDataAvailable();
                    }
                }
                catch (TimeoutException)
                {
                }
                catch (Exception e)
                {
                    if (!_closing)
                        OnDeviceError(e.Message);
                    return;
                }
            }
        }

        public override void Dispose()
        {
            _closing = true;
            if (_port != null)
            {
                _port.Close();
                _port = null;
            }
            if (_reader != null && _reader != Thread.CurrentThread)
                _reader.Join(1000);
            if (_device >= 0)
            {
                close(_device);
                _device = -1;
            }
        }

        private const int O_RDONLY = 0, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);

        [DllImport("libc")]
        private static extern int close(int fd);

        /// <summary>Waits up to 200 ms for bytes on the device; 0 when none came.</summary>
        private int ReadDevice(byte[] buffer)
        {
            var fds = new[] { new PollFd { fd = _device, events = POLLIN } };
            if (poll(fds, 1, 200) <= 0)
                return 0;
            long count = (long)read(_device, buffer, (UIntPtr)buffer.Length);
            if (count <= 0)
                throw new System.IO.IOException("The device was closed.");
            return (int)count;
        }
    }
}
