/*
 * Builds a fixed-size dialog in code with a numeric box and OK and Cancel buttons; AcceptButton
 * and CancelButton make Enter and Escape close it with those results.
 */
using System.Windows.Forms;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// Asks for a whole number of seconds; Number holds it after OK.
    /// </summary>
    public class SetNumber : Form
    {
        private readonly NumericUpDown _number;

        public SetNumber(int number)
        {
            Text = "Hide result after (seconds, 0 = never)";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 70);
            MinimizeBox = MaximizeBox = false;
            // Minimum and Maximum come before Value in the initializer so Value is checked against
            // 0 to 3600 rather than the default maximum of 100; a starting number such as 300
            // would otherwise throw.
            _number = new NumericUpDown { Minimum = 0, Maximum = 3600, Value = number, Left = 12, Top = 12, Width = 100 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 10 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 10 };
            Controls.AddRange(new Control[] { _number, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int Number
        {
            // With the range capped at 3600, the cast to int always fits.
            get { return (int)_number.Value; }
        }
    }
}
