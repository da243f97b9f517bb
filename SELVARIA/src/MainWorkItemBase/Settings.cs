using System;
using System.Configuration;
using SELVARIA.Shared;

namespace SELVARIA.MainWorkItemBase
{
    /// <summary>
    /// The user's settings, kept between runs in the user's configuration file.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Mono writes the values that were not changed as empty ones, which come back empty: every
        /// value is saved.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            base.Save();
        }

        /// <summary>The serial port the card reader is on; empty for none.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ReadingDevice
        {
            get { return (string)this["ReadingDevice"]; }
            set { this["ReadingDevice"] = value; }
        }

        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public SerialPortSettings COMPort
        {
            get { return (SerialPortSettings)this["COMPort"] ?? SerialPortSettings.CreateDefault(); }
            set { this["COMPort"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RawLog
        {
            get { return (bool)this["RawLog"]; }
            set { this["RawLog"] = value; }
        }

        /// <summary>The folder, under the data folder, of the raw scans.</summary>
        [UserScopedSetting, DefaultSettingValue("Raw")]
        public string RawFiles
        {
            get { return (string)this["RawFiles"]; }
            set { this["RawFiles"] = value; }
        }

        /// <summary>The folder, under the data folder, of the scans that nothing recognised.</summary>
        [UserScopedSetting, DefaultSettingValue("Unrecognized")]
        public string UnrecognizedFiles
        {
            get { return (string)this["UnrecognizedFiles"]; }
            set { this["UnrecognizedFiles"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool WriteToLog
        {
            get { return (bool)this["WriteToLog"]; }
            set { this["WriteToLog"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Sounds
        {
            get { return (bool)this["Sounds"]; }
            set { this["Sounds"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PrintUponScan
        {
            get { return (bool)this["PrintUponScan"]; }
            set { this["PrintUponScan"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowSplashScreen
        {
            get { return (bool)this["ShowSplashScreen"]; }
            set { this["ShowSplashScreen"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoSaveComments
        {
            get { return (bool)this["AutoSaveComments"]; }
            set { this["AutoSaveComments"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool EncryptID
        {
            get { return (bool)this["EncryptID"]; }
            set { this["EncryptID"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool HideDebug
        {
            get { return (bool)this["HideDebug"]; }
            set { this["HideDebug"] = value; }
        }

        /// <summary>Seconds after a scan before the window shows Ready again; 0 keeps the result.</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int DelayReady
        {
            get { return (int)this["DelayReady"]; }
            set { this["DelayReady"] = value; }
        }

        /// <summary>Below 0 until a report range has been saved.</summary>
        [UserScopedSetting, DefaultSettingValue("-1")]
        public int FilterState
        {
            get { return (int)this["FilterState"]; }
            set { this["FilterState"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("2000-01-01")]
        public DateTime FilterDateFrom
        {
            get { return (DateTime)this["FilterDateFrom"]; }
            set { this["FilterDateFrom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("2000-01-02")]
        public DateTime FilterDateTo
        {
            get { return (DateTime)this["FilterDateTo"]; }
            set { this["FilterDateTo"] = value; }
        }
    }
}
