/*
 * Reads card data from a named serial port. The base SerialReader constructor calls Open only if
 * the port name is currently listed; Open creates the port, hooks its events, applies the settings
 * and opens it. Each DataReceived event passes the text waiting in the port to Read, which buffers
 * it until the base timer delivers it as one Loaded result. Error events are logged through
 * ProcessErrorReceive, and Dispose releases the port before the timer.
 */
using System;
using System.IO.Ports;
using Shared;

namespace SELVARIA.Shared
{
    public sealed class CustomSerialReader : SerialReader
    {
        private System.IO.Ports.SerialPort _serialPort;
        protected override bool IsOpen
        {
            get{ return _serialPort != null && _serialPort.IsOpen; }
        }

        public CustomSerialReader(String portName, SerialPortSettings portSettings) : base(portName, portSettings)
        {
        }

        /// <summary>
        /// This runs inside the base constructor, before this class's constructor body. The
        /// handlers are attached before the port opens, so they are in place as soon as data can
        /// arrive.
        /// </summary>
        protected override void Open(String portName, SerialPortSettings portSettings)
        {
            _serialPort = new System.IO.Ports.SerialPort(portName);
            _serialPort.DataReceived += _serialPort_DataReceived;
            _serialPort.ErrorReceived += _serialPort_ErrorReceived;
            _serialPort.BaudRate = portSettings.BaudRate;
            _serialPort.DataBits = portSettings.DataBits;
            _serialPort.Parity = portSettings.Parity;
            _serialPort.StopBits = portSettings.StopBits;
            _serialPort.Handshake = portSettings.Handshake;

            _serialPort.Open();
        }

        private void _serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            ProcessErrorReceive(e.EventType);
        }

        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            Read(_serialPort.ReadExisting());
        }

        public override void Dispose()
        {
            if (_serialPort != null)
            {
                _serialPort.Dispose(); _serialPort = null; 
            }
            DisposeTimer();
        }
    }
}
