using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace General
{
    public static class Helpers
    {
        /// <summary>
        /// Appends a time-stamped line to the log file in the application settings folder. Never
        /// throws.
        /// </summary>
        public static void Log(string message)
        {
            try
            {
                Directory.CreateDirectory(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__);
                File.AppendAllText(Path.Combine(Constants.__FOLDER_PATH_TO_APPLICATION_SETTINGS__, Constants.__FN_LOG__),
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " [" + Process.GetCurrentProcess().ProcessName + "] " + message + Environment.NewLine);
            }
            catch { }
        }

        /// <summary>
        /// Does nothing unless the program was started with the debug argument. Then the message
        /// goes to the debug output, and also into a message box unless debugOutputOnly is set.
        /// </summary>
        public static void ShowDebug(string message, bool debugOutputOnly = false)
        {
            if (!Environment.GetCommandLineArgs().Any(x => x.Equals(Constants.__ARGUMENT_DEBUG__, StringComparison.OrdinalIgnoreCase))) return;

            Debug.WriteLine(message);
            if (!debugOutputOnly)
            {
                ShowMessageBox(message);
            }
        }

        private static void ShowMessageBox(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, "Debug");
        }

        /// <summary>
        /// True when another process of the same name as this one is running.
        /// </summary>
        public static bool IsAlreadyRunning
        {
            get
            {
                Process current = Process.GetCurrentProcess();
                return Process.GetProcessesByName(current.ProcessName).Any(p => p.Id != current.Id);
            }
        }
    }
}
