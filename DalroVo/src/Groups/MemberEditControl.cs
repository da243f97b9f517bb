/*
 * Holds the text of one member and checks it on demand. The number and name are trimmed when read,
 * while comments come back exactly as typed. Validate asks the Validator with the current values
 * and Editing, shows any refusal reason in a message box captioned with the control's Text, and
 * returns true only when there is no reason.
 */
using System.Windows.Forms;

namespace SELVARIA.DalroVo.Groups
{
    /// <summary>
    /// Edits a member's number, name and comments; Validate shows why the Validator refuses them.
    /// </summary>
    public class MemberEditControl : UserControl
    {
        private readonly TextBox _dlid = new TextBox { Name = "textBoxDLID", Left = 90, Top = 8, Width = 150 };
        private readonly TextBox _fullName = new TextBox { Name = "textBoxFullName", Left = 90, Top = 36, Width = 150 };
        private readonly TextBox _comments = new TextBox { Name = "textBoxComments", Left = 90, Top = 64, Width = 150, Height = 120, Multiline = true };

        public MemberEditControl()
        {
            Controls.Add(new Label { Text = "Number", Left = 4, Top = 11, Width = 80 });
            Controls.Add(new Label { Text = "Full name", Left = 4, Top = 39, Width = 80 });
            Controls.Add(new Label { Text = "Comments", Left = 4, Top = 67, Width = 80 });
            Controls.AddRange(new Control[] { _dlid, _fullName, _comments });
        }

        public string DLID
        {
            // Trimming on read means leading or trailing spaces typed around the number never
            // reach validation or the saved member.
            get { return _dlid.Text.Trim(); }
            set { _dlid.Text = value; }
        }

        public string FullName
        {
            get { return _fullName.Text.Trim(); }
            set { _fullName.Text = value; }
        }

        public string Comments
        {
            get { return _comments.Text; }
            set { _comments.Text = value; }
        }

        public MemberValidator Validator { get; set; }

        /// <summary>The member being edited, which may keep its own number.</summary>
        public IMember Editing { get; set; }

        /// <summary>
        /// Declared with new, this hides ContainerControl.Validate, so it runs only when called
        /// through a MemberEditControl reference.
        /// </summary>
        public new bool Validate()
        {
            // With no Validator set, the input is always accepted.
            var reason = Validator == null ? null : Validator.Validate(DLID, FullName, Editing);
            if (reason != null)
                MessageBox.Show(reason, Text);
            return reason == null;
        }
    }
}
