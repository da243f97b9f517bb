/*
 * Builds the configured serial card reader from application settings. It returns null instead of
 * throwing when no device name is set, when the device reports itself unavailable, or when
 * construction fails, so callers must treat null as no reader.
 */
using System;
using System.Windows.Forms;
using SELVARIA.Shared;
using SELVARIA.Shared.Services;
using SELVARIA.UICommands;
using Microsoft.Practices.CompositeUI;
using Shared;


namespace SELVARIA.MainWorkItemBase
{
    static class CardReaderFactory
    {
        public static CardReaderBase CreateReader()
        {
            CardReaderBase reader = null;
            try
            {
                Settings cfg = Settings.Default;
                string deviceName = cfg.ReadingDevice;
                SerialPortSettings cfgPortSettings = cfg.COMPort;
                if (String.IsNullOrWhiteSpace(deviceName))
                    return null;

                reader = new CommStudioSerialReader(deviceName, cfgPortSettings);
                // A reader that reports itself unavailable is disposed before null is returned, so
                // its resources are released here.
                if (!reader.IsAvailable)
                {
                    reader.Dispose();
                    reader = null;
                }
                return reader;
            }
            catch (Exception ex)
            {
                Log.Instance.Error("Cannot create card reader.", ex);
                // reader is still null if the constructor threw, so only a reader that failed
                // after construction is disposed.
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }
            }

            return null;
        }
    }
}
