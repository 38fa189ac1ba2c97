using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ErrorReporter
{
    /// <summary>
    /// Appends messages to the add-in's log file in the user's data folder, and shows them when asked.
    /// </summary>
    internal static class Logger
    {
        internal static void Error(object text)
        {
            Write("Error: " + text, false, true, true);
        }

        internal static void Warning(object text)
        {
            Write("Warning: " + text, false, true, true);
        }

        internal static void Info(object text)
        {
            Write(text, false, true, true);
        }

        internal static bool Write(object text, bool showMessage, bool writeLog, bool addTime)
        {
            // With addTime the line starts with the local time as yyyy-MM-dd HH:mm:ss and a space.
            string line = addTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text : Convert.ToString(text);
            if (writeLog)
            {
                File.AppendAllText(ConfigStore.AppSettings.GetDataDirectory() + "\\ZalneVel.log", line + Environment.NewLine, Encoding.UTF8);
            }
            if (showMessage)
            {
                MessageBox.Show(Convert.ToString(text));
            }
            // Always true, whether or not anything was shown or written.
            return true;
        }
    }
}
