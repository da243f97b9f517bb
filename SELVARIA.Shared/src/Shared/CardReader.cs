/*
 * Defines the card reader hierarchy. CardReaderBase exposes the Loaded event; CardReader buffers
 * incoming text and raises Loaded once input has been quiet for 500 ms; SerialReader binds a
 * reader to a serial port that it opens during construction. Read appends under a lock and
 * restarts a one-shot timer, so each new chunk pushes the flush back. When the timer fires on a
 * thread pool thread, TimerExpired takes and clears the buffer under the same lock. Subclasses
 * supply the port, feed text to Read and call DisposeTimer when disposed.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using SELVARIA.Shared;

namespace Shared
{
    public abstract class CardReaderBase : IDisposable
    {
        public delegate void LoadedEventHandler(ICardReaderResult data);

        public abstract string ID { get; }
        public abstract bool IsAvailable { get; }

        public abstract void Dispose();

        public virtual event LoadedEventHandler Loaded;

        public virtual bool Enabled { get; set; }

        protected Log Log
        {
            get { return Log.Instance; }
        }

        protected void FireLoaded(ICardReaderResult data)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the check and the call cannot cause a null invocation.
            var loaded = Loaded;
            if (loaded != null)
                loaded(data);
        }
    }

    public abstract class CardReader : CardReaderBase
    {
        private const int TIMEOUT = 500;

        private readonly Timer _timer;

        private static void TimerExpired(object instance)
        {
            var reader = (CardReader)instance;
            string data = null;

            // The lock makes take-and-clear a single step relative to Read's appends. Loaded is
            // raised only after the lock is released, so handlers never run while holding it.
            lock (reader._data)
            {
                if (reader._data.Length > 0)
                {
                    data = reader._data.ToString();
                    reader._data.Remove(0, reader._data.Length);
                }
            }

            if (data != null)
                reader.FireLoaded(new CardReaderResult(data));
        }

        private readonly StringBuilder _data = new StringBuilder();

        public CardReader()
        {
            _timer = new Timer(TimerExpired, this, Timeout.Infinite, Timeout.Infinite);
        }

        private void Restart()
        {
            // The due time is 500 ms with no period, so the timer fires once and each call
            // restarts the countdown. For example, chunks at 0 ms and 300 ms produce a single
            // flush at about 800 ms.
            _timer.Change(TIMEOUT, Timeout.Infinite);
        }

        /// <summary>Stops the timer for good; a reader's Dispose calls it.</summary>
        protected void DisposeTimer()
        {
            _timer.Dispose();
        }

        protected void Read(string text)
        {
            // Text that arrives while Enabled is false is dropped rather than buffered.
            if (Enabled)
            {
                lock (_data)
                    _data.Append(text);
                Restart();
            }
        }
    }

    public abstract class SerialReader : CardReader
    {
        public readonly string PortName;
        public readonly SerialPortSettings PortSettings;

        protected abstract bool IsOpen { get; }

        protected abstract void Open(string portName, SerialPortSettings portSettings);

        public static SerialPortInfo[] GetAvailablePorts()
        {
            return SerialPortInfo.GetSerialPortsInfo();
        }

        protected static bool IsOpened(SerialReader reader)
        {
            return reader != null && reader.IsOpen;
        }

        private static string[] GetAvailablePortNames()
        {
            return SerialPortInfo.GetPortNames();
        }

        private static bool IsPortExists(string portName)
        {
            if (portName == null)
            {
                return false;
            }

            return GetAvailablePortNames().Contains(portName);
        }

        #region CardReaderBase

        public override string ID
        {
            get { return PortName; }
        }

        public override bool IsAvailable
        {
            get { return IsOpen; }
        }

        #endregion

        public SerialReader(string portName, SerialPortSettings portSettings)
        {
            PortName = portName;
            // Stores a clone rather than the caller's object; null settings stay null.
            PortSettings = portSettings != null ? portSettings.Clone() : null;

            // If the name is not in the system's port list, Open is never called, so IsOpen and
            // IsAvailable report false.
            if (IsPortExists(PortName))
            {
                Open(PortName, PortSettings);
            }
        }

        protected void ProcessErrorReceive(params object[] info)
        {
            var sb = new StringBuilder();

            sb.Append("Serial port error received.");
            if (info != null && info.Length > 0)
            {
                var data = info.Select(i => i.ToString()).ToArray();
                sb.AppendFormat(" Info:{0}", String.Join(";", data));
            }

            Log.Error(sb.ToString());
        }
    }
}
