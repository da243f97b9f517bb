/*
 * Starts the application: it sets up error handling and the optional splash screen, creates the
 * data folder and the main work item, then runs the message loop on the work item's window.
 * Closing the window and terminating the work item are tied together in both directions, and a
 * shared flag makes the pair run only once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SELVARIA.MainWorkItemBase;

namespace SELVARIA.DalroVo
{
    public static class Program
    {
        /// <summary>The product's data folder, in the user's local application data.</summary>
        public static string DataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalroVo"); }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // CatchException sends UI-thread exceptions to ThreadException instead of ending the
            // process. It has to be set before any window is created, otherwise it throws.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            if (Settings.Default.ShowSplashScreen)
                ShowSplashScreen();

            // CreateDirectory does nothing when the folder already exists. It runs before the work
            // item is built, so the files the work item writes there have a folder to go into.
            Directory.CreateDirectory(DataFolder);
            var workItem = new DalroVoWorkItem(DataFolder);
            workItem.Run();
            // Exit terminates the work item, which closes the window; closing the window terminates it.
            bool ending = false;
            // The flag breaks the cycle: Close raises FormClosed and Terminate raises Terminated,
            // and each would otherwise trigger the other again.
            workItem.Terminated += (sender, e) => { if (!ending) { ending = true; workItem.MainForm.Close(); } };
            workItem.MainForm.FormClosed += (sender, e) => { if (!ending) { ending = true; workItem.Terminate(); } };
            Application.Run(workItem.MainForm);
        }

        /// <summary>An exception the window did not handle is logged and shown, and the program goes on.</summary>
        public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            global::SELVARIA.Shared.Log.Instance.Error("Unhandled exception.", e.Exception);
            MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void ShowSplashScreen()
        {
            using (var splash = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(360, 120), BackColor = Color.SteelBlue })
            {
                splash.Controls.Add(new Label { Text = "DalroVo", Dock = DockStyle.Fill, ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, 24f), TextAlign = ContentAlignment.MiddleCenter });
                splash.Show();
                Application.DoEvents();
                // The splash blocks startup for a fixed 1.5 seconds. DoEvents lets it paint first,
                // and disposing it closes it.
                Thread.Sleep(1500);
            }
        }
    }
}
