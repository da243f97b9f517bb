using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELVARIA.DalroVo;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;

namespace SELVARIA.Tests.Application
{
    /// <summary>
    /// The product's work item started as Program.Main starts it, on a data folder of its own and
    /// the default settings; Scan hands it a reading as the card reader does.
    /// </summary>
    sealed class Program : DalroVoWorkItem, IDisposable
    {
        public readonly List<string> Sounds = new List<string>();
        public bool IsTerminated;

        private Program(string folder)
            : base(folder)
        {
            Terminated += (sender, e) => IsTerminated = true;
        }

        /// <summary>Starts on a new data folder whose visitor log holds the cards given.</summary>
        public static Program Start(Action<Settings> settings = null, params Card[] logged)
        {
            var folder = Path.Combine(Path.GetTempPath(), "selvaria-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var file = File.Create(Path.Combine(folder, "visitors.xml")))
                new System.Runtime.Serialization.DataContractSerializer(typeof(List<Card>)).WriteObject(file, logged.ToList());
            Settings.Default.Reset();
            if (settings != null)
                settings(Settings.Default);
            Settings.Default.Save();
            var program = new Program(folder);
            program.Run();
            program.MainForm.Show();
            return program;
        }

        protected override void PlaySound()
        {
            Sounds.Add("played");
        }

        public void Scan(string text)
        {
            OnCardRead(new CardReaderResult(text));
        }

        /// <summary>The menu item reached through the texts of the menus above it.</summary>
        public ToolStripMenuItem Menu(params string[] path)
        {
            ToolStripItemCollection items = MainForm.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (var text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)MainForm.Controls.Find(name, true).Single();
        }

        public string[] Files(string folder)
        {
            var path = Path.Combine(AppPath, folder);
            return Directory.Exists(path) ? Directory.GetFiles(path) : new string[0];
        }

        public void Dispose()
        {
            Terminate();
            foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            Directory.Delete(AppPath, true);
        }
    }

    /// <summary>
    /// Answers the dialogs that open while an action runs, in turn: each answer looks at its
    /// dialog and may click in it; a dialog still open after its answer is closed.
    /// </summary>
    static class Dialog
    {
        public static void Answer(Action action, params Action<Form>[] answers)
        {
            var seen = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList();
            int next = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => !seen.Contains(f) && f.Visible);
                if (dialog == null || next >= answers.Length)
                    return;
                seen.Add(dialog);
                answers[next++](dialog);
                if (dialog.Visible)
                    dialog.Close();
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            if (next < answers.Length)
                throw new InvalidOperationException(next + " of " + answers.Length + " dialogs opened.");
        }

        /// <summary>Every text shown in a dialog, its title first (Mono draws a message box's text itself).</summary>
        public static string Texts(Form dialog)
        {
            var message = dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return dialog.Text + " " + (message == null ? "" : message.GetValue(dialog) + " ") + string.Join(" ", All(dialog).Select(c => c.Text));
        }

        public static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public static void Click(Form dialog, string buttonText)
        {
            All(dialog).OfType<Button>().Single(b => b.Text == buttonText).PerformClick();
        }
    }
}
