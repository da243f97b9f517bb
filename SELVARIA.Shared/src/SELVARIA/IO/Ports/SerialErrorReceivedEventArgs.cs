using System;
using System.IO.Ports;

namespace SELVARIA.IO.Ports
{
    /// <summary>
    /// Read-only details of a serial error, made by this assembly like its siblings.
    /// </summary>
    public class SerialErrorReceivedEventArgs : EventArgs
    {
        private SerialError errorType;

        internal SerialErrorReceivedEventArgs(SerialError eventCode)
        {
            errorType = eventCode;
        }

        public SerialError EventType
        {
            get { return errorType; }
        }
    }
}
