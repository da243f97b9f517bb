/*
 * Two menu commands that change how the card reader connects: one picks the serial port from a
 * combo box, the other edits the port's settings in a dialog. Both save the settings at once and
 * fire the ReaderSettingsChanged topic in their work item's scope, which MainWorkItemBase
 * subscribes to in order to reopen the reader.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.MainWorkItemBase;
using Shared;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// The machine's serial ports in a combo box; choosing one saves it as the reading device and
    /// reopens the card reader.
    /// </summary>
    public class SerialPortsComboBoxCommand : UICommand
    {
        WorkItem _wi;

        public SerialPortsComboBoxCommand(WorkItem wi)
        {
            _wi = wi;
        }

        public override ToolStripItem CreateItem()
        {
            var comboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // The list is refilled each time it drops down, so ports plugged in after the menu was
            // built appear.
            comboBox.DropDown += (sender, e) => Fill(comboBox);
            comboBox.SelectedIndexChanged += (sender, e) =>
            {
                var port = comboBox.SelectedItem as string;
                // Setting SelectedItem inside Fill raises this event as well; comparing with the
                // saved device keeps that from saving again and reopening the reader.
                if (port != null && port != Settings.Default.ReadingDevice)
                    Execute(port);
            };
            Fill(comboBox);
            return comboBox;
        }

        private static void Fill(ToolStripComboBox comboBox)
        {
            var current = Settings.Default.ReadingDevice;
            var ports = SerialReader.GetAvailablePorts().Select(p => p.Name).ToList();
            // A saved port that is no longer present is kept at the top so it can still be shown
            // as selected; for example, a saved COM5 with only COM1 and COM3 found gives COM5
            // followed by the found ports.
            if (!string.IsNullOrEmpty(current) && !ports.Contains(current))
                ports.Insert(0, current);
            comboBox.Items.Clear();
            comboBox.Items.AddRange(ports.ToArray());
            comboBox.SelectedItem = current;
        }

        /// <summary>The argument is the port name to read from.</summary>
        public override void Execute(object argument)
        {
            Settings.Default.ReadingDevice = (string)argument;
            Settings.Default.Save();
            // MainWorkItemBase<Form> is named only to reach the topic constant, whose value does
            // not depend on the type argument.
            _wi.EventTopics[MainWorkItemBase<Form>.ReaderSettingsChanged].Fire(this, System.EventArgs.Empty, _wi, PublicationScope.WorkItem);
        }
    }

    /// <summary>
    /// Edits a copy of the serial port settings in a property grid; OK saves them and reopens the
    /// card reader.
    /// </summary>
    public class ConfigureSerialPortCommand : UICommand
    {
        WorkItem _wi;

        public ConfigureSerialPortCommand(WorkItem wi)
        {
            _text = UICommands_Resources.ConfigureSerialPort;
            _wi = wi;
        }

        private static Form CreateDialog(Shared.SerialPortSettings settings)
        {
            var form = new Form { Text = UICommands_Resources.ConfigureSerialPort, Width = 360, Height = 320, StartPosition = FormStartPosition.CenterParent };
            var grid = new PropertyGrid { SelectedObject = settings, Dock = DockStyle.Fill, ToolbarVisible = false };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            form.Controls.Add(grid);
            form.Controls.Add(ok);
            form.AcceptButton = ok;
            return form;
        }

        public override void Execute(object argument)
        {
            // The dialog edits the object Clone returns, and only OK stores it back; any other way
            // of closing returns before anything is saved.
            var settings = Settings.Default.COMPort.Clone();
            using (var dialog = CreateDialog(settings))
            {
                // The main window, registered as the Form service, owns the dialog, so
                // CenterParent centres the dialog over it.
                if (dialog.ShowDialog(_wi.Services.Get<Form>()) != DialogResult.OK)
                    return;
            }
            Settings.Default.COMPort = settings;
            Settings.Default.Save();
            _wi.EventTopics[MainWorkItemBase<Form>.ReaderSettingsChanged].Fire(this, System.EventArgs.Empty, _wi, PublicationScope.WorkItem);
        }
    }
}
