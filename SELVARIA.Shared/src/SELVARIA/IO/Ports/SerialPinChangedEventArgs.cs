/*
 * Wraps the SerialPinChange value of a pin-change event; it is set once by an assembly-internal
 * constructor and then only read.
 */
using System;
using System.IO.Ports;

namespace SELVARIA.IO.Ports
{
    public class SerialPinChangedEventArgs : EventArgs
    {
        private SerialPinChange pinChanged;

        internal SerialPinChangedEventArgs(SerialPinChange eventCode)
        {
            pinChanged = eventCode;
        }

        public SerialPinChange EventType
        {
            get { return pinChanged; }
        }
    }
}
