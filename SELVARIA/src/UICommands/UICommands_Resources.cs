/*
 * Gives the menu and message texts as static properties. Each one looks up the string of the same
 * name in this assembly's SELVARIA.UICommands_Resources resource through one shared resource
 * manager. Every read does a fresh lookup for the current UI culture, so a text follows the
 * culture in force when it is read. A name missing from the resources comes back as null rather
 * than throwing.
 */
namespace SELVARIA
{
    /// <summary>
    /// The menu texts.
    /// </summary>
    internal static class UICommands_Resources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name; a mismatch surfaces as
        /// MissingManifestResourceException on the first lookup, not when the manager is created.
        /// </summary>
        private static readonly System.Resources.ResourceManager resourceManager =
            new System.Resources.ResourceManager("SELVARIA.UICommands_Resources", typeof(UICommands_Resources).Assembly);

        internal static string AutoSaveComments
        {
            get { return resourceManager.GetString("AutoSaveComments"); }
        }

        internal static string ConfigureSerialPort
        {
            get { return resourceManager.GetString("ConfigureSerialPort"); }
        }

        internal static string DailyReport
        {
            get { return resourceManager.GetString("DailyReport"); }
        }

        internal static string Debug
        {
            get { return resourceManager.GetString("Debug"); }
        }

        internal static string Exit
        {
            get { return resourceManager.GetString("Exit"); }
        }

        internal static string File
        {
            get { return resourceManager.GetString("File"); }
        }

        /// <summary>
        /// The key ends in Command, unlike most of the others; the lookup uses the key exactly as
        /// written here.
        /// </summary>
        internal static string HideDebugCommand
        {
            get { return resourceManager.GetString("HideDebugCommand"); }
        }

        internal static string HideResult
        {
            get { return resourceManager.GetString("HideResult"); }
        }

        internal static string OpenDataFolder
        {
            get { return resourceManager.GetString("OpenDataFolder"); }
        }

        internal static string PleaseRestart
        {
            get { return resourceManager.GetString("PleaseRestart"); }
        }

        internal static string PrintUponScan
        {
            get { return resourceManager.GetString("PrintUponScan"); }
        }

        internal static string RawLog
        {
            get { return resourceManager.GetString("RawLog"); }
        }

        internal static string Reports
        {
            get { return resourceManager.GetString("Reports"); }
        }

        internal static string SerialPort
        {
            get { return resourceManager.GetString("SerialPort"); }
        }

        internal static string Settings
        {
            get { return resourceManager.GetString("Settings"); }
        }

        internal static string ShowSplashScreen
        {
            get { return resourceManager.GetString("ShowSplashScreen"); }
        }

        internal static string Sounds
        {
            get { return resourceManager.GetString("Sounds"); }
        }

        internal static string ThrowException
        {
            get { return resourceManager.GetString("ThrowException"); }
        }

        internal static string UniqueVisitorsList
        {
            get { return resourceManager.GetString("UniqueVisitorsList"); }
        }

        internal static string WriteToLog
        {
            get { return resourceManager.GetString("WriteToLog"); }
        }
    }
}
