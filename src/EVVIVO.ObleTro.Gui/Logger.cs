/*
 * Writes trace entries to a timestamped .log file, which the constructor enables by default in a
 * subfolder of the current directory. Configure then replaces those defaults from registry values:
 * the on/off switch, the level and the base folder. It also deletes logs older than StoreDays and
 * creates a fresh file, and leaves logging off if any step fails. WriteMessage filters entries by
 * numeric level and appends one block per call. WriteException formats an exception and sends it
 * through WriteMessage at Error level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EVVIVO.ObleTro.Common;
using Microsoft.Win32;

namespace EVVIVO.ObleTro.Gui
{
    public class Logger
    {
        public bool Enabled { get; private set; }

        public string LogFolder { get; private set; }

        public int LogLevel { get; private set; }

        public string LogFile { get; private set; }

        private const string RegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\DaldarioLab\Components\34\Products\NORVEVEL\settings\Trace";
        private const string TraceEnabledRecord = "TraceDeploymentFileEnable";
        private const string LevelRecord = "TraceDeploymentFileLevel";
        private const string LogsFolderRecord = "TraceFileFolder";

        private const string DeploymentSubfolder = "DeploymentTrace";
        private const string Extention = "log";

        private const int StoreDays = 30;

        public const string DefaultLogFolder = @"";
        public const int DefaultLogLevel = 700;

        /// <summary>
        /// Eighty dashes plus a newline; because AppendLine adds another newline, each entry ends
        /// with the dashes followed by a blank line.
        /// </summary>
        private readonly string _entrySeparator = new string('-', 80) + Environment.NewLine;

        /// <summary>
        /// Defaults that apply until Configure runs: enabled, a file in a subfolder of the current
        /// directory, level 800.
        /// </summary>
        public Logger()
        {
            Enabled = true;
            LogFolder = Path.Combine(Directory.GetCurrentDirectory(), DeploymentSubfolder);
            LogLevel = 800;
            Directory.CreateDirectory(LogFolder);
            LogFile = FormFileName();
        }

        public void Configure()
        {
            // Logging starts switched off so that an early return or any exception below leaves it
            // disabled; only a successfully created file turns it back on.
            Enabled = false;
            try
            {
                object enabled = Registry.GetValue(RegistryKey, TraceEnabledRecord, null);
                // Only an explicit 0 disables logging. A missing value casts to null and falls
                // through, and a value that is not an int throws and ends in the outer catch.
                if ((int?)enabled == 0)
                {
                    return;
                }

                object logLevel = Registry.GetValue(RegistryKey, LevelRecord, null);
                LogLevel = (int?)logLevel ?? DefaultLogLevel;

                string baseLogdir = (string)Registry.GetValue(RegistryKey, LogsFolderRecord, string.Empty);
                if (string.IsNullOrEmpty(baseLogdir))
                {
                    baseLogdir = DefaultLogFolder;
                }

                LogFolder = Path.Combine(baseLogdir, DeploymentSubfolder);
                if (!Directory.Exists(LogFolder))
                {
                    Directory.CreateDirectory(LogFolder);
                }

                // Age is judged by creation time against now minus 30 days, so a file created 31
                // days ago is deleted and one created 29 days ago is kept.
                IEnumerable<string> oldLogs =
                    Directory.GetFiles(LogFolder, "*.log")
                             .Where(f => File.GetCreationTime(f) < DateTime.Now.AddDays(-StoreDays));
                foreach (string f in oldLogs)
                {
                    try
                    {
                        File.Delete(f);
                    }
                        // попробуем удалить и забить, если не выйдет
                    catch (SystemException)
                    {
                    }
                }

                // Must follow the LogFolder assignment, because FormFileName combines the current
                // LogFolder with the time-based name.
                LogFile = FormFileName();

                // Enabled becomes true only after the new file has been created without an
                // exception.
                using (FileStream fs = (File.Create(LogFile)))
                {
                    fs.Close();
                    Enabled = true;
                }
            }
            catch
            {
                Enabled = false;
            }
        }

        private string FormFileName()
        {
            string date = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            date += "." + Extention;

            return Path.Combine(LogFolder, date);
        }

        public void WriteMessage(string message, TraceLevel level)
        {
            // An entry is written only when the level's numeric value does not exceed LogLevel:
            // with the default 700, a level worth 800 is dropped, while the constructor's 800
            // would keep it.
            if (!Enabled || (int)level > LogLevel)
            {
                return;
            }

            StringBuilder str = new StringBuilder();
            str.AppendLine(DateTime.Now.ToString(CultureInfo.CurrentCulture));
            str.AppendLine(string.Format("TraceLevel: {0}", level.ToString().ToUpper()));
            str.AppendLine(string.Format("ThreadID:{0}", Thread.CurrentThread.ManagedThreadId));
            str.AppendLine();
            str.AppendLine(message);
            str.AppendLine(_entrySeparator);

            // The file is opened, appended to and closed on every call, so no handle stays open
            // between entries.
            File.AppendAllText(LogFile, str.ToString());
        }

        public void WriteException(string prefix, Exception exception)
        {
            // A null or empty prefix leaves the text of exception.ToString() unchanged; otherwise
            // the text becomes "prefix: text".
            string msg = exception.ToString();
            if (!string.IsNullOrEmpty(prefix))
            {
                msg = string.Format("{0}: {1}", prefix, msg);
            }

            WriteMessage(msg, TraceLevel.Error);
        }

        public void WriteException(Exception exception)
        {
            WriteException(null, exception);
        }
    }
}
