/*
 * Menu command that edits the DelayReady setting through a number dialog; its check mark shows
 * whether the delay is above zero.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;


namespace SELVARIA.UICommands
{
    public class HideResultCommand : UICommand
    {
        MainWorkItemBase.Settings cfg = MainWorkItemBase.Settings.Default;

        public HideResultCommand(WorkItem wi)
        {
            _text = SELVARIA.UICommands_Resources.HideResult;
            _wi = wi;
        }

        private WorkItem _wi;

        public override bool RefreshRequired
        {
            get
            {
                return true;
            }
        }

        public override void ChangeState(object selection)
        {
            // Any positive delay checks the item, and zero or a negative value clears it; for
            // example, 3 checks it and 0 clears it.
            Checked = cfg.DelayReady > 0;
        }

        public override void Execute(object argument)
        {
            Form mainForm = _wi.Services.Get<Form>();
            SetNumber sn = new SetNumber(cfg.DelayReady);
            sn.Owner = mainForm;
            // The setting is changed and saved only on OK; any other result leaves it as it was.
            if (sn.ShowDialog() == DialogResult.OK)
            {
                cfg.DelayReady = sn.Number;
                cfg.Save();
            }
            // The dialog is disposed whichever button the user chose.
            sn.Dispose();
        }
    }

}
