using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// A menu entry: its text, shortcut and state, the entries under it, and what it does.
    /// </summary>
    public class UICommand
    {
        /// <summary>Stands for a separator line among a command's items.</summary>
        public static readonly UICommand Separator = new UICommand();

        protected string _text;
        protected Keys _shortcut;
        private bool _enabled = true;
        private bool _checked;
        private readonly List<UICommand> _items = new List<UICommand>();

        public UICommand()
        {
        }

        public UICommand(string text, params UICommand[] items)
        {
            _text = text;
            _items.AddRange(items);
        }

        /// <summary>Raised when Text, Shortcut, Enabled or Checked changes.</summary>
        public event EventHandler Changed;

        public string Text
        {
            get { return _text; }
            set { _text = value; OnChanged(); }
        }

        public Keys Shortcut
        {
            get { return _shortcut; }
            set { _shortcut = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; OnChanged(); }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnChanged(); }
        }

        public IList<UICommand> Items
        {
            get { return _items; }
        }

        /// <summary>True when ChangeState must run each time the menu holding the command opens.</summary>
        public virtual bool RefreshRequired
        {
            get { return false; }
        }

        public virtual void ChangeState(object selection)
        {
        }

        public virtual void Execute(object argument)
        {
        }

        protected void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>The menu item that shows this command and runs it when clicked.</summary>
        public virtual ToolStripItem CreateItem()
        {
            if (this == Separator)
                return new ToolStripSeparator();

            var item = new ToolStripMenuItem();
            EventHandler update = (sender, e) =>
            {
                item.Text = Text;
                item.ShortcutKeys = Shortcut;
                item.Enabled = Enabled;
                item.Checked = Checked;
            };
            update(this, EventArgs.Empty);
            Changed += update;
            item.DropDownItems.AddRange(Items.Select(c => c.CreateItem()).ToArray());
            item.DropDownOpening += (sender, e) =>
            {
                foreach (var command in Items.Where(c => c.RefreshRequired))
                    command.ChangeState(null);
            };
            item.Click += (sender, e) => Execute(null);
            return item;
        }

        /// <summary>A menu bar of the commands.</summary>
        public static MenuStrip CreateMenu(IEnumerable<UICommand> commands)
        {
            var menu = new MenuStrip();
            menu.Items.AddRange(commands.Select(c => c.CreateItem()).ToArray());
            return menu;
        }
    }

    /// <summary>
    /// A command whose menu item shows a check mark.
    /// </summary>
    public class CheckableCommand : UICommand
    {
    }
}
