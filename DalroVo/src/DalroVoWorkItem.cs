/*
 * Builds the main work item around a visitor log file and a groups file in the given folder, and
 * turns each card read into saving, display, logging and optional printing. The constructor
 * registers one VisitorLog under both logging interfaces, so both resolve to the same in-memory
 * card list and file. OnCardRead runs its steps in a fixed order, each step switched by a setting.
 * Each of the two report events creates a ReportingController in Items and removes it when that
 * report's window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Media;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.DalroVo.Data;
using SELVARIA.DalroVo.Groups;
using SELVARIA.DalroVo.Reporting.UniqueVisitors;
using SELVARIA.DalroVo.UICommands;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;
using SELVARIA.Shared.Services;
using SELVARIA.Shared.Utils;
using SELVARIA.UICommands;

namespace SELVARIA.DalroVo
{
    /// <summary>
    /// The product's main work item: its services, the groups, the reports, and what a scan does.
    /// </summary>
    public class DalroVoWorkItem : MainWorkItemBase<MainForm>
    {
        private readonly Settings cfg = Settings.Default;

        public DalroVoWorkItem(string appPath)
            : base(appPath)
        {
            var log = new VisitorLog(Path.Combine(appPath, "visitors.xml"));
            Services.Add<ILoggingService>(log);
            Services.Add<SELVARIA.Shared.DataService.ILoggingService>(log);
            Services.Add<IGroupRepository>(new GroupRepository(Path.Combine(appPath, "groups.xml")));
            WorkItems.AddNew<GroupWorkItem>("GroupWorkItem");
        }

        /// <summary>Prints through this controller when set, otherwise on the default printer.</summary>
        public PrintController PrintController { get; set; }

        protected override ISavingService CreateSavingService()
        {
            return new SecureSavingService(AppPath);
        }

        protected override List<UICommand> CreateMenuCommands()
        {
            var commands = base.CreateMenuCommands();
            // Index 3 requires the base list to hold at least three commands; with fewer,
            // List.Insert throws ArgumentOutOfRangeException.
            commands.Insert(3, new GroupsCommand(this));
            return commands;
        }

        protected override void OnCardRead(ICardReaderResult result)
        {
            var saving = Services.Get<ISavingService>();
            // The raw text is saved before parsing, so it is kept even when parsing fails.
            if (cfg.RawLog)
                saving.SaveRaw(result.RawResult);
            var card = result.Parse();
            // A null parse ends the scan here: nothing is encrypted, played, logged or printed,
            // and the window shows the raw text.
            if (card == null)
            {
                saving.SaveUnrecognized(result.RawResult);
                MainForm.ShowUnrecognized(result.RawResult);
                return;
            }
            // Encryption comes before logging, so the log stores and looks up the encrypted
            // number, and the window shows that number too.
            if (cfg.EncryptID)
                card.Number = CardHelper.EncryptNumber(card.Number);
            if (cfg.Sounds)
                PlaySound();
            if (cfg.WriteToLog)
            {
                var log = Services.Get<ILoggingService>();
                log.Add(card);
                // Add keeps the logged comments when the scanned card has none, so reading the
                // entry back after Add gives a returning visitor's earlier comments.
                card.Comments = log.Find(card.Number, card.JurisdictionCode).Comments;
            }
            MainForm.ShowCard(card, result.RawResult);
            // Printing comes last, after the window already shows the card.
            if (cfg.PrintUponScan)
                Print(card);
        }

        protected virtual void PlaySound()
        {
            SystemSounds.Asterisk.Play();
        }

        private void Print(Card card)
        {
            try
            {
                using (var document = new PrintDocument { DocumentName = card.FullName })
                {
                    if (PrintController != null)
                        document.PrintController = PrintController;
                    // HasMorePages is never set, so exactly one page is printed, with the same
                    // text the window shows, drawn inside the margins.
                    document.PrintPage += (sender, e) =>
                    {
                        using (var font = new Font(FontFamily.GenericSansSerif, 12f))
                            e.Graphics.DrawString(MainForm.Describe(card), font, Brushes.Black, e.MarginBounds);
                    };
                    document.Print();
                }
            }
            catch (Exception ex)
            {
                // Any printing failure is logged and swallowed, so a printer problem never breaks
                // the scan that triggered it.
                global::SELVARIA.Shared.Log.Instance.Error("Cannot print the card.", ex);
            }
        }

        [EventSubscription("event://DailyReport", ThreadOption.UserInterface)]
        public void OnDailyReport(object sender, EventArgs e)
        {
            // The daily report opens without range pickers, and the controller's state is not
            // loaded.
            ShowReport(Items.AddNew<ReportingController>(), false);
        }

        [EventSubscription("event://UniqueVisitorsReport", ThreadOption.UserInterface)]
        public void OnUniqueVisitorsReport(object sender, EventArgs e)
        {
            var controller = Items.AddNew<ReportingController>();
            // The saved range must be loaded before the form is built, because ReportForm copies
            // DateFrom and DateTo into its pickers in its constructor.
            controller.LoadState();
            ShowReport(controller, true);
        }

        private void ShowReport(ReportingController controller, bool chooseRange)
        {
            var form = new ReportForm(controller, chooseRange);
            // Removing the controller on close keeps Items from growing with every report opened.
            form.FormClosed += (sender, e) => Items.Remove(controller);
            form.Show(MainForm);
        }
    }
}
