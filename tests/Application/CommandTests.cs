/*
 * Drives the running application through its menus and dialogs and checks the saved settings, the
 * serial reader, the saving services and report events. Each program is started in a using block,
 * so it is disposed even when an assertion fails. Settings.Default.Reload rereads the stored
 * settings, so a value that matches after it proves the change was saved and not only held in
 * memory. Modal dialogs are handled with Dialog.Answer, which runs the click and passes the opened
 * dialog to a check.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.DalroVo.Reporting.UniqueVisitors;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;
using SELVARIA.Shared.Services;
using SELVARIA.Tests.Shared;
using Xunit;

namespace SELVARIA.Tests.Application
{
    public class CommandTests
    {
        [Fact]
        public void Toggles_FlipCheckAndSave()
        {
            using (var program = Program.Start())
            {
                // Each tuple pairs a menu text with the setting it controls. Before the click, the
                // item's check mark must equal the stored value; after it, both must have flipped.
                var toggles = new (string Text, Func<Settings, bool> Value)[]
                {
                    ("Write to log", s => s.WriteToLog), ("Sounds", s => s.Sounds), ("Print upon scan", s => s.PrintUponScan),
                    ("Show splash screen", s => s.ShowSplashScreen), ("Auto-save comments", s => s.AutoSaveComments),
                    ("Encrypt ID#", s => s.EncryptID),
                };
                foreach (var toggle in toggles)
                {
                    var item = program.Menu("Settings", toggle.Text);
                    var before = toggle.Value(Settings.Default);
                    Assert.Equal(before, item.Checked);
                    item.PerformClick();
                    Assert.Equal(!before, item.Checked);
                    Settings.Default.Reload();
                    Assert.Equal(!before, toggle.Value(Settings.Default));
                }

                // The test expects Raw log to start off, with Open Folder enabled only once it is
                // on.
                var rawLog = program.Menu("Settings", "Raw log");
                var openFolder = program.Menu("Settings", "Raw log", "Open Folder");
                Assert.False(rawLog.Checked);
                Assert.False(openFolder.Enabled);
                rawLog.PerformClick();
                Assert.True(rawLog.Checked);
                Assert.True(openFolder.Enabled);
                Settings.Default.Reload();
                Assert.True(Settings.Default.RawLog);

                var hideDebug = program.Menu("Settings", "Hide debug");
                // Turning on Hide debug brings up a dialog titled Debug, which has to be answered
                // before the click returns.
                Dialog.Answer(hideDebug.PerformClick, dialog => Assert.Equal("Debug", dialog.Text));
                Assert.True(hideDebug.Checked);
                Settings.Default.Reload();
                Assert.True(Settings.Default.HideDebug);
            }
        }

        [Fact]
        public void HideResult_AsksTheDelayAndShowsWhetherItIsOn()
        {
            using (var program = Program.Start())
            {
                var settings = program.Menu("Settings");
                var hideResult = program.Menu("Settings", "Hide result...");
                // The drop-down is opened before Checked is read, so the check mark is expected to
                // be refreshed when the menu opens.
                settings.ShowDropDown();
                Assert.False(hideResult.Checked);
                settings.HideDropDown();

                // The dialog shows the saved delay, 0 at first. Setting 5 and pressing OK stores
                // DelayReady = 5, and a delay other than 0 shows as checked.
                Dialog.Answer(hideResult.PerformClick, dialog =>
                {
                    var number = Dialog.All(dialog).OfType<NumericUpDown>().Single();
                    Assert.Equal(0, number.Value);
                    number.Value = 5;
                    Dialog.Click(dialog, "OK");
                });
                Settings.Default.Reload();
                Assert.Equal(5, Settings.Default.DelayReady);
                settings.ShowDropDown();
                Assert.True(hideResult.Checked);
                settings.HideDropDown();

                // Cancel keeps the stored delay at 5 even though the dialog was opened again.
                Dialog.Answer(hideResult.PerformClick, dialog =>
                {
                    Assert.Equal(5, Dialog.All(dialog).OfType<NumericUpDown>().Single().Value);
                    Dialog.Click(dialog, "Cancel");
                });
                Assert.Equal(5, Settings.Default.DelayReady);
            }
        }

        [Fact]
        public void SerialPort_ChoosingOneOpensTheReader_ConfigureSavesTheSettings()
        {
            using (var pair = new SerialPair(42))
            using (var program = Program.Start())
            {
                Assert.Null(program.Reader);
                var ports = (ToolStripComboBox)program.Menu("Settings", "Serial port").DropDownItems[0];
                Assert.Contains(pair.PortName, ports.Items.Cast<string>());
                // Selecting the port alone saves it as ReadingDevice and opens a reader on it; no
                // further click is needed.
                ports.SelectedItem = pair.PortName;
                Assert.Equal(pair.PortName, Settings.Default.ReadingDevice);
                Assert.True(program.Reader.IsAvailable);
                Assert.Equal(pair.PortName, program.Reader.ID);

                var reader = program.Reader;
                // Changing the baud rate in the property grid and pressing OK saves COMPort and
                // replaces the reader with a new one that uses 19200.
                Dialog.Answer(program.Menu("Settings", "Serial port", "Configure...").PerformClick, dialog =>
                {
                    ((SerialPortSettings)Dialog.All(dialog).OfType<PropertyGrid>().Single().SelectedObject).BaudRate = 19200;
                    Dialog.Click(dialog, "OK");
                });
                Settings.Default.Reload();
                Assert.Equal(19200, Settings.Default.COMPort.BaudRate);
                Assert.NotSame(reader, program.Reader);
                Assert.Equal(19200, ((global::Shared.SerialReader)program.Reader).PortSettings.BaudRate);
            }
        }

        /// <summary>
        /// Collects the message of every log record so the test can look for the failing port's
        /// name.
        /// </summary>
        class Records : ILogListener
        {
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
            public void Write(LogRecord logRecord) { Messages.Add(logRecord.Message); }
        }

        [Fact]
        public void AtStart_TheReaderComesFromTheSavedDevice_AGonePortIsLogged()
        {
            // A device saved before start is opened at start.
            using (var pair = new SerialPair(43))
            using (var program = Program.Start(s => s.ReadingDevice = pair.PortName))
                Assert.True(program.Reader.IsAvailable);

            var records = new Records();
            Log.Instance.AddListener(records);
            try
            {
                // A saved port that does not exist leaves no reader and logs a message that names
                // the port.
                using (var program = Program.Start(s => s.ReadingDevice = "/dev/ttyUSB98"))
                    Assert.Null(program.Reader);
                Assert.Contains(records.Messages, m => m.Contains("/dev/ttyUSB98"));
            }
            finally
            {
                // The listener is removed in finally so it stops collecting records once this test
                // is done.
                Log.Instance.RemoveListener(records);
            }
        }

        [Fact]
        public void SavingServices_WriteNewFilesAndDecode()
        {
            var folder = Path.Combine(Path.GetTempPath(), "selvaria-saving-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Reset clears settings left by other tests before the saving services are built.
                Settings.Default.Reset();
                var plain = new SavingService(folder);
                // Saving the same text twice gives two files, so each save writes a new file. The
                // plain service's DecodeRaw returns the saved text unchanged.
                plain.SaveRaw("RAW TEXT");
                plain.SaveRaw("RAW TEXT");
                var raw = Directory.GetFiles(Path.Combine(folder, "Raw"));
                Assert.Equal(2, raw.Length);
                Assert.Equal("RAW TEXT", plain.DecodeRaw(File.ReadAllText(raw[0])));

                var secure = new SecureSavingService(folder);
                secure.SaveUnrecognized("HELLO WORLD");
                var encoded = File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "Unrecognized")).Single());
                // The 11 characters of "HELLO WORLD" become 22 uppercase hex digits, two per
                // character, and DecodeUnrecognized restores them.
                Assert.Matches("^[0-9A-F]{22}$", encoded);
                Assert.Equal("HELLO WORLD", secure.DecodeUnrecognized(encoded));
                // An odd number of digits ("ABC") and non-hex digits ("ZZ") are both rejected with
                // ArgumentException.
                Assert.Throws<ArgumentException>(() => secure.DecodeRaw("ABC"));
                Assert.Throws<ArgumentException>(() => secure.DecodeRaw("ZZ"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Subscribes to both report topics on the publisher's thread, so Reports is already
        /// incremented when PerformClick returns.
        /// </summary>
        class ReportListener : WorkItem
        {
            public int Reports;

            [EventSubscription("event://DailyReport", ThreadOption.Publisher)]
            [EventSubscription("event://UniqueVisitorsReport", ThreadOption.Publisher)]
            public void OnReport(object sender, EventArgs e) { Reports++; }
        }

        [Fact]
        public void Reports_ReachTheMainWorkItemAndItsDescendants_ExitTerminates()
        {
            using (var program = Program.Start())
            {
                // The listener is added as a child work item of the program, so reports reach it
                // as a descendant of the main work item.
                var listener = program.WorkItems.AddNew<ReportListener>("listener");
                program.Menu("Reports", "Daily report").PerformClick();
                program.Menu("Reports", "Unique visitors list").PerformClick();
                // One event per menu command, and each command also opens its own ReportForm.
                Assert.Equal(2, listener.Reports);
                Assert.Equal(2, System.Windows.Forms.Application.OpenForms.OfType<ReportForm>().Count());

                // Exit terminates the program's work item.
                program.Menu("File", "Exit").PerformClick();
                Assert.True(program.IsTerminated);
            }
        }
    }
}
