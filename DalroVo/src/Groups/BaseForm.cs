using System.Windows.Forms;

namespace SELVARIA.DalroVo.Groups
{
    /// <summary>
    /// The common base of the product's dialogs: centred on their owner, not in the task bar.
    /// </summary>
    public class BaseForm : Form
    {
        public BaseForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
        }
    }
}
