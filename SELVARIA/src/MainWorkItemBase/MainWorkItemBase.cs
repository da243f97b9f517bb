using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.Shared;
using SELVARIA.UICommands;
using Shared;

namespace SELVARIA.MainWorkItemBase
{
    /// <summary>
    /// The application's main work item: it creates the main window T, registers it and the saving
    /// service, builds the menu, opens the card reader and hands each reading to the product on the
    /// window's thread.
    /// </summary>
    public abstract class MainWorkItemBase<T> : WorkItem where T : Form
    {
        /// <summary>Fired when the reading device or its settings change; the card reader is reopened.</summary>
        public const string ReaderSettingsChanged = "event://ReaderSettingsChanged";

        protected MainWorkItemBase(string appPath)
        {
            AppPath = appPath;
        }

        /// <summary>The data folder, where the scans are saved.</summary>
        public string AppPath { get; private set; }

        public T MainForm { get; private set; }

        public CardReaderBase Reader { get; private set; }

        public void Run()
        {
            Services.Add<ISavingService>(CreateSavingService());
            MainForm = Items.AddNew<T>();
            Services.Add<Form>(MainForm);
            var menu = UICommand.CreateMenu(CreateMenuCommands());
            MainForm.MainMenuStrip = menu;
            MainForm.Controls.Add(menu);
            OpenReader();
            Terminated += (sender, e) => { if (Reader != null) Reader.Dispose(); };
        }

        protected abstract ISavingService CreateSavingService();

        /// <summary>A card reader's result, on the main window's thread.</summary>
        protected abstract void OnCardRead(ICardReaderResult result);

        protected virtual List<UICommand> CreateMenuCommands()
        {
            var settings = new UICommand(UICommands_Resources.Settings,
                new SerialPortCommand(this),
                new RawLogCommand(this, AppPath),
                new WriteToLogCommand(this),
                new SoundsCommand(this),
                new PrintUponScanCommand(this),
                new ShowSplashScreenCommand(this),
                new AutoSaveCommentsCommand(this),
                new EncryptIDCommand(this),
                new HideResultCommand(this),
                new HideDebugCommand(this));
            var commands = new List<UICommand>
            {
                new UICommand(UICommands_Resources.File, new ExitCommand(this)),
                settings,
                new UICommand(UICommands_Resources.Reports, new DailyReportCommand(this), new UniqueVisitorsReportCommand(this)),
            };
            if (!Settings.Default.HideDebug)
                commands.Add(new UICommand(UICommands_Resources.Debug, new DebugThrowExceptionCommand<T>(this)));
            return commands;
        }

        [EventSubscription(ReaderSettingsChanged, ThreadOption.UserInterface)]
        public void OnReaderSettingsChanged(object sender, EventArgs e)
        {
            OpenReader();
        }

        private void OpenReader()
        {
            if (Reader != null)
                Reader.Dispose();
            Reader = CardReaderFactory.CreateReader();
            if (Reader == null)
            {
                if (!String.IsNullOrEmpty(Settings.Default.ReadingDevice))
                    Log.Instance.Error("The card reader on " + Settings.Default.ReadingDevice + " is not available.");
                return;
            }
            Reader.Loaded += result => MainForm.BeginInvoke((Action)(() => OnCardRead(result)));
            Reader.Enabled = true;
        }
    }
}
