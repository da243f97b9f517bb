/*
 * Checkable menu command that flips the stored HideDebug setting, mirrors it in its check mark and
 * saves it at once.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;


namespace SELVARIA.UICommands
{
    public class HideDebugCommand : CheckableCommand
    {
        MainWorkItemBase.Settings cfg = MainWorkItemBase.Settings.Default;
        private WorkItem _wi;


        public HideDebugCommand(WorkItem wi)
        {
            // The check mark starts from the saved setting.
            Checked = cfg.HideDebug;
            _text = SELVARIA.UICommands_Resources.HideDebugCommand;
            _wi = wi;
        }

        public override void Execute(object argument)
        {
            // switch flag
            cfg.HideDebug = !cfg.HideDebug;
            // update flag
            Checked = cfg.HideDebug;
            // save configuration
            cfg.Save();

            // Nothing else in this command reacts to the change, so the user is asked to restart.
            MessageBox.Show(SELVARIA.UICommands_Resources.PleaseRestart, SELVARIA.UICommands_Resources.Debug, MessageBoxButtons.OK);
        }
    }
}
