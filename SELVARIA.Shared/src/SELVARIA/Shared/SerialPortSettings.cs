/*
 * Holds the five line settings of a serial port: baud rate, data bits, parity, stop bits and flow
 * control. The Category, DisplayName, Description and DefaultValue attributes describe these
 * settings to tools that read component attributes. Two nested converters turn BaudRate and
 * DataBits into fixed choice lists. Instances come from the constructor or CreateDefault, are
 * copied with Clone and are written out by ToString as a key:value string.
 */
using System.ComponentModel;
using System.IO.Ports;

namespace SELVARIA.Shared
{
    [System.Serializable]
    public sealed class SerialPortSettings
    {
        #region Nested type: BaudRateConverter

        /// <summary>
        /// Offers a fixed list of baud rates that includes DefaultBaudRate, so the default is
        /// always one of the choices.
        /// </summary>
        private class BaudRateConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Only editors that honour the converter are limited to these nine values; code
                // that sets BaudRate directly is not checked against them.
                return new StandardValuesCollection(new[] {4800, 7200, DefaultBaudRate, 14400, 19200, 38400, 57600, 115200, 128000});
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        #endregion

        #region Nested type: DataBitsConverter

        private class DataBitsConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Five through eight, the range stated in the DataBits description.
                return new StandardValuesCollection(new[] {5, 6, 7, 8});
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        #endregion

        private const string GeneralCategory = "General";

        /// <summary>
        /// CreateDefault and the matching DefaultValue attribute both use each of these constants,
        /// so changing a constant changes both.
        /// </summary>
        private const int DefaultBaudRate = 9600;
        private const int DefaultDataBits = 8;
        private const Parity DefaultParity = Parity.None;
        private const StopBits DefaultStopBits = StopBits.One;
        private const Handshake DefaultHandshake = Handshake.None;

        public static SerialPortSettings CreateDefault()
        {
            return new SerialPortSettings(DefaultBaudRate, DefaultDataBits, DefaultParity, DefaultStopBits, DefaultHandshake);
        }

        [Description("Baud rate, bits per second. Baud rate must be supported by the user's serial driver.")]
        [TypeConverter(typeof (BaudRateConverter))]
        [Category(GeneralCategory)]
        [DisplayName("Baud Rate")]
        [DefaultValue(DefaultBaudRate)]
        public int BaudRate { get; set; }

        [Category(GeneralCategory)]
        [DisplayName("Data Bits")]
        [TypeConverter(typeof (DataBitsConverter))]
        [Description("Standard length of data bits per byte. The range of values for this property is from 5 through 8.")]
        [DefaultValue(DefaultDataBits)]
        public int DataBits { get; set; }

        [DefaultValue(DefaultParity)]
        [Category(GeneralCategory)]
        [Description("The parity-checking protocol.")]
        [DisplayName("Parity")]
        public Parity Parity { get; set; }

        [DisplayName("Stop Bits")]
        [Description("The standard number of stopbits per byte. The StopBits.None option is not supported.")]
        [DefaultValue(DefaultStopBits)]
        [Category(GeneralCategory)]
        public StopBits StopBits { get; set; }

        [Description("The handshaking protocol for serial port transmission of data.")]
        [DefaultValue(DefaultHandshake)]
        [DisplayName("Flow Control")]
        [Category(GeneralCategory)]
        public Handshake Handshake { get; set; }

        /// <summary>
        /// Stores the values exactly as given, with no range checks; StopBits.None or a baud rate
        /// outside the list is accepted here.
        /// </summary>
        public SerialPortSettings(int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake)
        {
            BaudRate = baudRate;
            DataBits = dataBits;
            Parity = parity;
            StopBits = stopBits;
            Handshake = handshake;
        }

        /// <summary>
        /// All five properties are an int or an enum, so the copy shares no state with this
        /// instance.
        /// </summary>
        public SerialPortSettings Clone()
        {
            return new SerialPortSettings(BaudRate, DataBits, Parity, StopBits, Handshake);
        }

        public override string ToString()
        {
            // Example: CreateDefault().ToString() gives
            // BaudRate:9600;DataBits:8;Parity:None;StopBits:One;Handshake:None.
            return string.Format("BaudRate:{0};DataBits:{1};Parity:{2};StopBits:{3};Handshake:{4}", BaudRate, DataBits, Parity, StopBits, Handshake);
        }
    }
}
