/*
 * Runs the whole program through the test Program harness and checks what a scan does end to end.
 * It covers the holder label, saved unrecognised and raw scans, the visitor log with optional
 * encryption, comments, the ready delay, the debug and log panels, printing, sounds and unhandled
 * errors. Scans arrive either through a pseudo-terminal serial pair or directly through
 * program.Scan. The tests change the shared Settings.Default between scans, and each change
 * applies to the scans that follow it.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SELVARIA.DalroVo.Data;
using SELVARIA.Shared;
using SELVARIA.Shared.Utils;
using SELVARIA.Tests.Application;
using SELVARIA.Tests.Parser;
using SELVARIA.Tests.Shared;
using Xunit;
using Program = SELVARIA.Tests.Application.Program;

namespace SELVARIA.Tests.Product
{
    public class ScanTests
    {
        static string Holder(Program program)
        {
            // The holder label is where the program shows Ready, the scanned card's summary or the
            // not-recognised message.
            return program.Find<Label>("labelHolder").Text;
        }

        /// <summary>
        /// Runs the Windows Forms message loop until the condition holds, checking at most 100
        /// times with 50 ms sleeps, so about five seconds in all. It does not fail on timeout; the
        /// assertion that follows reports the failure instead.
        /// </summary>
        static void Pump(Func<bool> until)
        {
            for (int i = 0; i < 100 && !until(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void ACardWrittenToTheReader_IsShown_AnUnrecognisedScanIsSaved()
        {
            // Creates a serial pair on port 44, which is written to like a real reader, and starts
            // the program with that port as its reading device.
            using (var pair = new SerialPair(44))
            using (var program = Program.Start(s => s.ReadingDevice = pair.PortName))
            {
                Assert.Equal("Ready", Holder(program));
                pair.Write(CardText.Stripe);
                // A scan from the serial port arrives asynchronously, so the loop is pumped until
                // the main form holds a card.
                Pump(() => program.MainForm.Card != null);
                Assert.StartsWith("SAMPLE JANE Q\nNumber: AB123456\n", Holder(program));
                Assert.Contains("COLUMBUS, OH 43215", Holder(program));
                Assert.True(program.Find<Button>("buttonTag").Enabled);

                // The label is checked right after program.Scan with no pumping, so Scan has
                // handled the text by the time it returns.
                program.Scan("HELLO WORLD");
                Assert.Equal("The card was not recognised.", Holder(program));
                // Exactly one file is saved for the unrecognised scan. Its contents are encoded,
                // and ISavingService decodes them back to the scanned text.
                var saved = Assert.Single(program.Files("Unrecognized"));
                Assert.Equal("HELLO WORLD", program.Services.Get<ISavingService>().DecodeUnrecognized(System.IO.File.ReadAllText(saved)));
                // The tag button follows whether a card is shown: it is enabled after a recognised
                // card and disabled after a failed scan.
                Assert.False(program.Find<Button>("buttonTag").Enabled);
            }
        }

        [Fact]
        public void RawLog_SavesTheRawTextOnlyWhenOn()
        {
            using (var program = Program.Start())
            {
                program.Scan(CardText.Stripe);
                // With RawLog off nothing is saved. The flag is then turned on, and the next scan
                // writes one file whose decoded text is the whole raw scan.
                Assert.Empty(program.Files("Raw"));
                Settings().RawLog = true;
                program.Scan(CardText.Stripe);
                var saved = Assert.Single(program.Files("Raw"));
                Assert.Equal(CardText.Stripe, program.Services.Get<ISavingService>().DecodeRaw(System.IO.File.ReadAllText(saved)));
            }
        }

        static SELVARIA.MainWorkItemBase.Settings Settings()
        {
            return SELVARIA.MainWorkItemBase.Settings.Default;
        }

        [Fact]
        public void WriteToLog_AddsThenUpdatesTheVisitor_EncryptedWhenAsked()
        {
            using (var program = Program.Start())
            {
                var log = program.Services.Get<ILoggingService>();
                program.Scan(CardText.Stripe);
                var first = log.All().Single();
                Assert.Equal("AB123456", first.Number);
                // Age counts full years from the 4 July 1985 birthdate. In year Y it is Y − 1986
                // before this year's 4 July and Y − 1985 from that day on.
                Assert.Equal(DateTime.Today.Year - 1985 - (DateTime.Today < new DateTime(DateTime.Today.Year, 7, 4) ? 1 : 0), first.Age);
                // The short sleep makes the second scan's time strictly later. Since the log still
                // holds a single record, the same card updates its record rather than adding
                // another.
                Thread.Sleep(20);
                program.Scan(CardText.Stripe);
                Assert.True(log.All().Single().Time > first.Time);

                Settings().EncryptID = true;
                // With EncryptID on, the number is stored encrypted, which is a different key from
                // the plain one. The log then holds two records: the earlier plain one and the
                // encrypted one.
                program.Scan(CardText.Stripe);
                var encrypted = CardHelper.EncryptNumber("AB123456");
                Assert.Equal(new[] { "AB123456", encrypted }.OrderBy(n => n), log.All().Select(r => r.Number).OrderBy(n => n));
                // The holder masks an encrypted number with ten asterisks.
                Assert.Contains("Number: **********", Holder(program));

                Settings().WriteToLog = false;
                // A new number, which would add a third record, is scanned with WriteToLog off, so
                // the count stays at 2.
                program.Scan(CardText.Stripe.Replace("0102123456", "0102999999"));
                Assert.Equal(2, log.All().Count());
            }
        }

        [Fact]
        public void Comments_SavedByButtonOrByLeavingTheBox_AreFoundAgain()
        {
            using (var program = Program.Start())
            {
                var log = program.Services.Get<ILoggingService>();
                var comments = program.Find<TextBox>("textBoxComments");
                program.Scan(CardText.Stripe);
                comments.Text = "Regular visitor";
                // The button saves the box text to the log record found by number and
                // jurisdiction.
                program.Find<Button>("buttonSaveComments").PerformClick();
                Assert.Equal("Regular visitor", log.Find("AB123456", "OH").Comments);

                program.Scan(CardText.Stripe);
                // Rescanning the same card fills the box back in from the log.
                Assert.Equal("Regular visitor", comments.Text);
                Assert.Equal("Regular visitor", log.Find("AB123456", "OH").Comments);

                Settings().AutoSaveComments = true;
                comments.Focus();
                comments.Text = "Left the box";
                // With AutoSaveComments on, moving focus out of the box saves its text. The save
                // comes through focus events, so the loop is pumped until the log shows the new
                // text.
                program.Find<Button>("buttonSaveComments").Focus();
                Pump(() => log.Find("AB123456", "OH").Comments == "Left the box");
                Assert.Equal("Left the box", log.Find("AB123456", "OH").Comments);
            }
        }

        [Fact]
        public void DelayReady_HideDebugAndTheLogPanel()
        {
            // DelayReady = 1 keeps the card on screen before the label returns to Ready, and the
            // raw text box shows the scan meanwhile.
            using (var program = Program.Start(s => s.DelayReady = 1))
            {
                Assert.True(program.Find<Panel>("panelDebug").Visible);
                program.Scan(CardText.Stripe);
                Assert.NotEqual("Ready", Holder(program));
                Assert.Equal(CardText.Stripe, program.Find<TextBox>("textBoxRaw").Text);
                Pump(() => Holder(program) == "Ready");
                Assert.Equal("Ready", Holder(program));

                // Errors logged through the shared Log singleton appear in the log list box, each
                // entry ending with the message.
                Log.Instance.Error("Printer jammed");
                Assert.Contains(program.Find<ListBox>("listBoxLog").Items.Cast<string>(), r => r.EndsWith("Printer jammed"));
            }
            using (var program = Program.Start(s => s.HideDebug = true))
            {
                Assert.False(program.Find<Panel>("panelDebug").Visible);
                // HideDebug hides both the debug panel and the Debug menu.
                Assert.DoesNotContain(program.MainForm.MainMenuStrip.Items.Cast<ToolStripItem>(), i => i.Text == "Debug");
            }
        }

        /// <summary>
        /// Counts pages instead of printing. Each page is drawn onto a fresh in-memory bitmap, so
        /// no printer is needed.
        /// </summary>
        class CountingPrintController : PrintController
        {
            public int Pages;

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                Pages++;
                return Graphics.FromImage(new Bitmap(850, 1100));
            }
        }

        [Fact]
        public void PrintUponScan_PrintsAPage_SoundsPlay()
        {
            using (var program = Program.Start(s => { s.PrintUponScan = true; s.Sounds = true; }))
            {
                var printer = new CountingPrintController();
                // The harness's print controller is swapped before scanning, so the print done on
                // each scan goes to the counter.
                program.PrintController = printer;
                program.Scan(CardText.Stripe);
                program.Scan(CardText.Stripe);
                Assert.Equal(2, printer.Pages);
                Assert.Equal(2, program.Sounds.Count);

                // Turning both settings off stops printing and sound on the next scan, so both
                // counts stay at 2.
                Settings().PrintUponScan = Settings().Sounds = false;
                program.Scan(CardText.Stripe);
                Assert.Equal(2, printer.Pages);
                Assert.Equal(2, program.Sounds.Count);
            }
        }

        [Fact]
        public void ThrowException_IsLoggedAndShown()
        {
            using (var program = Program.Start())
            {
                var item = program.Menu("Debug", "Throw exception");
                // The Debug menu item throws straight out of PerformClick. The test then hands the
                // exception to the program's thread-exception handler, as Windows Forms would, and
                // answers its Error dialog.
                var error = Assert.Throws<ApplicationException>(() => item.PerformClick());
                Dialog.Answer(() => SELVARIA.DalroVo.Program.OnThreadException(item, new ThreadExceptionEventArgs(error)),
                    dialog => Assert.Equal("Error", dialog.Text));
                Assert.Contains(program.Find<ListBox>("listBoxLog").Items.Cast<string>(), r => r.Contains("Unhandled exception."));
                // The program still reads a card after the handled exception.
                program.Scan(CardText.Stripe);
                Assert.NotNull(program.MainForm.Card);
            }
        }
    }
}
