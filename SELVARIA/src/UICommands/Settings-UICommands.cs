/*
 * Menu commands for settings and application actions, built on UICommand and CheckableCommand.
 * Each constructor sets the label through _text, may set a shortcut through _shortcut, and keeps
 * the WorkItem it is given. The checkable commands copy a boolean from Settings.Default into
 * Checked when built. When run, they flip that setting, keep Checked in step with it, and save it.
 * SerialPortCommand does nothing itself; it only groups child commands into a submenu.
 */
using System.Windows.Forms;

using Microsoft.Practices.CompositeUI;

using SELVARIA.MainWorkItemBase;


namespace SELVARIA.UICommands
{
	public class SerialPortCommand : UICommand
	{
		WorkItem _wi;

		public SerialPortCommand(WorkItem wi)
		{
			_text = UICommands_Resources.SerialPort;
			_wi = wi;

			// Children show in the order added: the port combo box, a separator, then the
			// configure command.
			Items.Add(new SerialPortsComboBoxCommand(wi));
			Items.Add(Separator);
			Items.Add(new ConfigureSerialPortCommand(wi));
		}

	}

	public class UniqueVisitorsReportCommand : UICommand
	{
		WorkItem _wi;

		public UniqueVisitorsReportCommand(WorkItem wi)
		{
			_text = UICommands_Resources.UniqueVisitorsList;
			_wi = wi;
		}

		public override void Execute(object argument)
		{
			// Publishing with Descendants scope reaches subscribers in this WorkItem and in its
			// child WorkItems.
			_wi.EventTopics["event://UniqueVisitorsReport"].Fire(this, System.EventArgs.Empty, _wi, Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Descendants);
		}
	}

	public class PrintUponScanCommand : CheckableCommand
	{
		WorkItem _wi;
		/// <summary>
		/// Holds the shared Settings.Default instance, so a change made here is seen by every other
		/// reader of Settings.Default.
		/// </summary>
		Settings cfg = Settings.Default;

		public PrintUponScanCommand(WorkItem wi)
		{
			Checked = cfg.PrintUponScan;
			_text = UICommands_Resources.PrintUponScan;
			_wi = wi;
		}

		public override void Execute(object argument)
		{
			// Flips the setting first and then copies it into Checked, so the menu tick follows
			// the stored value; Save persists it beyond the current session.
			cfg.PrintUponScan = !cfg.PrintUponScan;
			Checked = cfg.PrintUponScan;
			cfg.Save();
		}
	}

	public class WriteToLogCommand : CheckableCommand
	{
		WorkItem _wi;

		public WriteToLogCommand(WorkItem wi)
		{
			_wi = wi;
			_text = UICommands_Resources.WriteToLog;
			Checked = Settings.Default.WriteToLog;
		}

		public override void Execute(object argument)
		{
			// Here Checked is flipped and then copied into the setting, which keeps the two equal
			// only because the constructor loaded Checked from that same setting.
			Checked = !Checked;
			Settings.Default.WriteToLog = Checked;
			Settings.Default.Save();
		}
	}

	public class SoundsCommand : CheckableCommand
	{
		WorkItem _wi;
		Settings cfg = Settings.Default;

		public SoundsCommand(WorkItem wi)
		{
			_text = UICommands_Resources.Sounds;
			_wi = wi;

			Checked = cfg.Sounds;
		}

		public override void Execute(object argument)
		{
			cfg.Sounds = !cfg.Sounds;
			Checked = cfg.Sounds;
			cfg.Save();
		}
	}

	public class ShowSplashScreenCommand : CheckableCommand
	{
		WorkItem _wi;

		public ShowSplashScreenCommand(WorkItem wi)
		{
			_text = UICommands_Resources.ShowSplashScreen;
			_wi = wi;

			Checked = Settings.Default.ShowSplashScreen;
		}

		public override void Execute(object argument)
		{
			Checked = !Checked;
			Settings.Default.ShowSplashScreen = Checked;
			Settings.Default.Save();
		}
	}

	public class ExitCommand : UICommand
	{
		WorkItem _wi;

		public ExitCommand(WorkItem wi)
		{
			// Alt+F4 triggers this command, and Execute ends the WorkItem through Terminate.
			_shortcut = Keys.F4 | Keys.Alt;
			_text = UICommands_Resources.Exit;
			_wi = wi;
		}

		public override void Execute(object argument)
		{
			_wi.Terminate();
		}
	}

	public class DebugThrowExceptionCommand<T> : UICommand where T : System.Windows.Forms.Form
	{
		MainWorkItemBase<T> _wi;

		public DebugThrowExceptionCommand(WorkItem wi)
		{
			_shortcut = Keys.E | Keys.Control;
			_text = UICommands_Resources.ThrowException;
			_wi = wi as MainWorkItemBase<T>;
		}

		public override void Execute(object argument)
		{
			// Running this command (Ctrl+E) always throws a new ApplicationException.
			throw new System.ApplicationException();
		}
	}

	public class AutoSaveCommentsCommand : CheckableCommand
	{
		WorkItem _wi;
		Settings cfg = Settings.Default;

		public AutoSaveCommentsCommand(WorkItem wi)
		{
			Checked = cfg.AutoSaveComments;
			_text = UICommands_Resources.AutoSaveComments;
			_wi = wi;
		}

		public override void Execute(object argument)
		{
			cfg.AutoSaveComments = !cfg.AutoSaveComments;
			Checked = cfg.AutoSaveComments;
			cfg.Save();
		}
	}

	public class OpenDataFolderCommand : UICommand
	{
		WorkItem _wi;
		Settings cfg = Settings.Default;
		string _path;

		public OpenDataFolderCommand(WorkItem wi, string path)
		{
			_shortcut = Keys.O | Keys.Control;
			_text = UICommands_Resources.OpenDataFolder;
			_wi = wi;
			_path = path;
		}

		public override void Execute(object argument)
		{
			// Process.Start opens _path through the shell, so a folder path opens in the file
			// browser.
			System.Diagnostics.Process.Start(_path);
		}
	}

	public class EncryptIDCommand : CheckableCommand
	{
		WorkItem _wi;
		Settings _cfg = Settings.Default;

		public EncryptIDCommand(WorkItem workItem)
		{
			_wi = workItem;
			// This label is a literal string, while the other commands take theirs from
			// UICommands_Resources.
			_text = "Encrypt ID#";
			Checked = _cfg.EncryptID;
		}

		public override void Execute(object argument)
		{
			_cfg.EncryptID = !_cfg.EncryptID;
			Checked = _cfg.EncryptID;
			_cfg.Save();
		}
	}
}
