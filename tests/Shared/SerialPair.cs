using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SELVARIA.Tests.Shared
{
    /// <summary>
    /// The card reader's stand-in: a socat pseudo-terminal pair, one end linked as /dev/ttyUSBn
    /// (a name Mono lists as a serial port), the other end where a test writes a scan.
    /// </summary>
    sealed class SerialPair : IDisposable
    {
        private readonly Process _socat;
        public readonly string PortName;
        public readonly string ReaderEnd;

        public SerialPair(int number)
        {
            PortName = "/dev/ttyUSB" + number;
            ReaderEnd = "/tmp/selvaria-reader-" + number;
            RemoveLinks();
            _socat = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", PortName, ReaderEnd)) { UseShellExecute = false });
            for (int i = 0; i < 50 && !(File.Exists(PortName) && File.Exists(ReaderEnd)); i++)
                Thread.Sleep(100);
        }

        public void Write(string scan)
        {
            using (var device = new FileStream(ReaderEnd, FileMode.Open, FileAccess.Write))
            {
                var bytes = System.Text.Encoding.ASCII.GetBytes(scan);
                device.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
            if (!_socat.HasExited)
                _socat.Kill();
            _socat.WaitForExit();
            RemoveLinks();
        }

        private void RemoveLinks()
        {
            File.Delete(PortName);
            File.Delete(ReaderEnd);
        }
    }
}
