/*
 * Checkable command that toggles and saves the RawLog setting. It can carry an Open Folder
 * sub-item that points at the raw data folder and is usable only while logging is on.
 */
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;


namespace SELVARIA.UICommands
{
    /// <summary>
    /// Toggles raw data logging.
    /// </summary>
    public class RawLogCommand : CheckableCommand
    {
        MainWorkItemBase.Settings cfg = MainWorkItemBase.Settings.Default;
        private WorkItem _wi;


        public RawLogCommand(WorkItem wi)
        {
            Checked = cfg.RawLog;
            _text = SELVARIA.UICommands_Resources.RawLog;
            _wi = wi;
        }

        /// <summary>
        /// The folder is built the same way SavingService builds its raw folder, appPath plus the
        /// RawFiles setting, so with the same appPath it opens the folder where raw files are
        /// saved.
        /// </summary>
        public RawLogCommand(WorkItem wi, string appPath)
            : this(wi)
        {
            string folder = Path.Combine(appPath, cfg.RawFiles);
            _openFolderItem = new OpenDataFolderCommand(wi, folder);
            _openFolderItem.Text = "Open Folder";
            _openFolderItem.Shortcut = Keys.None;
            Items.Add(_openFolderItem);
            // Syncs the sub-item with the initial check state, which the chained constructor set
            // before the sub-item existed.
            UpdateOpenFolderItem();
        }

        OpenDataFolderCommand _openFolderItem;

        public override void Execute(object argument)
        {
            // switch flag
            cfg.RawLog = !cfg.RawLog;
            // update flag
            Checked = cfg.RawLog;
            // save configuration
            cfg.Save();
            // update open folder
            UpdateOpenFolderItem();
        }

        /// <summary>
        /// Enables the sub-item only while raw logging is checked; with the one-argument
        /// constructor there is no sub-item, so this does nothing.
        /// </summary>
        private void UpdateOpenFolderItem()
        {
            if (_openFolderItem == null)
                return;

            _openFolderItem.Enabled = Checked;
        }
    }
}
