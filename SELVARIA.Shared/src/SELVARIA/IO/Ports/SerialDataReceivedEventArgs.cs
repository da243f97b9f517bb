/*
 * Carries the SerialData kind of a received-data event to handlers; only code in this assembly can
 * create it or change the kind.
 */
using System;
using System.IO.Ports;

namespace SELVARIA.IO.Ports
{
    public class SerialDataReceivedEventArgs : EventArgs
    {
        internal SerialData receiveType;

        internal SerialDataReceivedEventArgs(SerialData eventCode)
        {
            receiveType = eventCode;
        }

        public SerialData EventType
        {
            get { return receiveType; }
        }
    }
}
