/*
 * Adapts a CommStudio SerialConnection to the abstract Shared.SerialReader. Open builds the
 * connection, translates the System.IO.Ports settings into CommStudio options, subscribes to its
 * events and then opens the port. Whenever the connection reports available data, the whole chunk
 * goes to the base Read method, and device errors go to ProcessErrorReceive. IsOpen stays false
 * until Open has run and again after Dispose, which releases the connection and the base timer.
 */
using System;
using CommStudio.Connections;

namespace SELVARIA.Shared
{
    public sealed class CommStudioSerialReader : global::Shared.SerialReader
    {
        #region Instance Variables

        /// <summary>
        /// Null before Open and after Dispose; IsOpen checks for null before asking the connection.
        /// </summary>
        private SerialConnection _connection;

        #endregion

        #region Public Properties
        
        protected override bool IsOpen
        {
            get { return _connection != null && _connection.IsOpen; }
        }

        #endregion

        #region Constructors

        public CommStudioSerialReader(string portName, SerialPortSettings portSettings)
            : base(portName, portSettings)
        {
        }

        #endregion
               
        protected override void Open(string portName, SerialPortSettings portSettings)
        {
            _connection = new SerialConnection();
            // The handlers are attached before the port opens, so the first data and error events
            // reach them.
            _connection.DataAvailable += _connection_DataAvailable;
            _connection.DeviceError += _connection_DeviceError;

            // RequestToSendXOnXOff turns on both RTS and XON/XOFF flow control, RequestToSend or
            // XOnXOff turns on one of them, and None turns on neither.
            _connection.Options = new SerialOptions(portName, portSettings.BaudRate, 
                TranslateParity(portSettings.Parity), portSettings.DataBits,
                TranslateStopBits(portSettings.StopBits),
                portSettings.Handshake == System.IO.Ports.Handshake.RequestToSend || portSettings.Handshake == System.IO.Ports.Handshake.RequestToSendXOnXOff, 
                portSettings.Handshake == System.IO.Ports.Handshake.XOnXOff || portSettings.Handshake == System.IO.Ports.Handshake.RequestToSendXOnXOff, 
                true, false, true, true);

            _connection.Open();
        }

        #region Helper functions

        private CommStudio.Connections.Parity TranslateParity(System.IO.Ports.Parity parity)
        {
            switch (parity)
            {
                case System.IO.Ports.Parity.Even:
                    return CommStudio.Connections.Parity.Even;

                case System.IO.Ports.Parity.Mark:
                    return CommStudio.Connections.Parity.Mark;

                case System.IO.Ports.Parity.None:
                    return CommStudio.Connections.Parity.None;

                case System.IO.Ports.Parity.Odd:
                    return CommStudio.Connections.Parity.Odd;

                case System.IO.Ports.Parity.Space:
                    return CommStudio.Connections.Parity.Space;

                // Parity values outside the five known cases fall back to no parity.
                default:
                    return CommStudio.Connections.Parity.None;
            }
        }

        private CommStopBits TranslateStopBits(System.IO.Ports.StopBits stopBits)
        {
            switch (stopBits)
            {
                // StopBits.None has no CommStudio counterpart and is sent as one stop bit, as are
                // unknown values.
                case System.IO.Ports.StopBits.None:
                case System.IO.Ports.StopBits.One:
                    return CommStopBits.One;

                case System.IO.Ports.StopBits.OnePointFive:
                    return CommStopBits.OnePointFive;

                case System.IO.Ports.StopBits.Two:
                    return CommStopBits.Two;

                default:
                    return CommStopBits.One;
            }
        }

        #endregion

        #region Event Handlers

        private void _connection_DeviceError(object sender, Connection.CommErrorEventArgs e)
        {
            ProcessErrorReceive(e.Message);
        }

        private void _connection_DataAvailable(object sender, EventArgs e)
        {
            // Reads exactly the byte count the connection reports as available and hands that
            // chunk to the base reader.
            this.Read(_connection.Read(_connection.Available));
        }

        #endregion
        
        #region IDisposable Members

        public override void Dispose()
        {
            // The null check lets Dispose run more than once, and clearing the field makes IsOpen
            // report false afterward.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
            // The timer is disposed even when Open never created a connection.
            DisposeTimer();
        }
        #endregion
    }


   
}
