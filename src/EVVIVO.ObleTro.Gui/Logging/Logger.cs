/*
 * Writes the installer's diagnostic log to a new file named ksvinst_ plus the local start time in
 * yyyy-MM-dd_HH-mm-ss form and .log, in a DeploymentTrace folder beside this assembly. The
 * constructor builds the path, creates the folder, then sets up a TraceSource whose only listener
 * writes to that file. Every write method funnels into WriteMessage, which maps the caller's level
 * onto a TraceEventType and lets the source's switch filter it. AttachToGlobalDiagnostics also
 * routes Debug output into the same log through the nested Listener.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.Logging
{
    public sealed class Logger
    {
        private const string LogsSubfolder = "DeploymentTrace";
        private const string LogFilePrefix = "ksvinst_";
        private const string LogFileExtension = ".log";
        private const string LogFileDateTimeFormat = "yyyy-MM-dd_HH-mm-ss";

        /// <summary>
        /// Collects Debug output fragments until a line is complete, then logs the whole line as
        /// one message at the fixed level given at construction.
        /// </summary>
        private class Listener : TraceListener
        {
            private TraceLevel _level;
            private Logger _logger;
            private StringBuilder _builder;

            public Listener(TraceLevel level, Logger logger)
            {
                _level = level;
                _logger = logger;
                _builder = new StringBuilder();
            }

            public override void Write(string message)
            {
                _builder.Append(message);
            }

            public override void WriteLine(string message)
            {
                try
                {
                    _builder.Append(message);
                    // An empty line has nothing to log, and the logger refuses empty messages.
                    if (_builder.Length > 0)
                    {
                        _logger.WriteMessage(_builder.ToString(), _level);
                    }
                }
                finally
                {
                    // Clearing in finally stops a failed write from leaving text that would be
                    // prefixed to the next line.
                    _builder.Length = 0;
                }
            }
        }

        private readonly TraceSource _traceSource;
        private readonly string _logFilePath;

        public Logger()
        {
            string logFilePath = BuildLogFilePath();
            EnsureLogsDirCreated(logFilePath);
            _logFilePath = logFilePath;
            _traceSource = ConfigureTraceSource(_logFilePath);
        }

        public void WriteMessage(string message, TraceLevel traceLevel = TraceLevel.Information)
        {
            Invariant.IsValidString(message, "message");
            TraceEventType eventType = MapTraceLevelToEventType(traceLevel);
            // Every entry uses event id 0. The switch drops levels below its threshold, so with
            // the default Information setting, Debug messages (mapped to Verbose) are discarded.
            _traceSource.TraceEvent(eventType, 0, message);
        }

        public void WriteMessageIf(bool condition, string message, TraceLevel traceLevel)
        {
            if (condition)
            {
                WriteMessage(message, traceLevel);
            }
        }

        public void WriteException(Exception exception, string prefix = null)
        {
            Invariant.IsNotNull(exception, "exception");
            string message = exception.ToString();
            if (!string.IsNullOrEmpty(prefix))
            {
                // With prefix "Load failed", the message becomes "Load failed: " followed by the
                // exception's full text, including its stack trace.
                message = string.Format("{0}: {1}", prefix, message);
            }
            WriteMessage(message, TraceLevel.Error);
        }

        public void OpenWithDefaultTextEditor()
        {
            // Disposing the Process object only releases its handle; the started program keeps
            // running.
            var startInfo = new ProcessStartInfo(_logFilePath);
            using (var process = new Process {StartInfo = startInfo})
            {
                process.Start();
            }
        }

        public void AttachToGlobalDiagnostics()
        {
            // Removing the existing listeners, including the default one, sends Debug output only
            // to this log, at Debug level.
            Debug.Listeners.Clear();
            Debug.Listeners.Add(new Listener(TraceLevel.Debug, this));
            Debug.AutoFlush = true;
        }

        public bool IsTraceLevelEnabled(TraceLevel level)
        {
        	TraceEventType eventType = MapTraceLevelToEventType(level);
			// Lets callers skip building costly messages that the switch would drop anyway.
			return _traceSource.Switch.ShouldTrace(eventType);
        }

    	private static TraceEventType MapTraceLevelToEventType(TraceLevel traceLevel)
        {
            switch (traceLevel)
            {
                case TraceLevel.Error:
                    return TraceEventType.Error;
				case TraceLevel.Warning:
                    return TraceEventType.Warning;
				case TraceLevel.Information:
                    return TraceEventType.Information;
				case TraceLevel.Debug:
                    return TraceEventType.Verbose;
                default:
                    // Any level outside these four throws instead of being logged at a guessed
                    // severity.
                    throw new ArgumentOutOfRangeException("traceLevel");
            }
        }

        private static TraceSource ConfigureTraceSource(string logFilePath)
        {
            var source = new TraceSource("ObleTro");
            // Information is only the default. A switch named NorvevelInstTraceSwitch in the
            // application config overrides it.
            source.Switch = new SourceSwitch("NorvevelInstTraceSwitch", "Information");

            var listerener = new TextLogTraceListerener(logFilePath);
            listerener.TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId;
			// Clearing first drops the default listener, so entries go only to the log file.
			source.Listeners.Clear();
            source.Listeners.Add(listerener);

            // Trace.AutoFlush is process-wide and makes listeners flush after every write, so the
            // file stays current if the process ends abruptly.
            Trace.AutoFlush = true;

            return source;
        }

        private static string BuildLogFilePath()
        {
            var builder = new StringBuilder(LogFilePrefix);
            builder.Append(DateTime.Now.ToString(LogFileDateTimeFormat));
            builder.Append(LogFileExtension);

            string logFileName = builder.ToString();
            string executableDir = GetExecutableDirectory();
            string logsDir = Path.Combine(executableDir, LogsSubfolder);
            return Path.Combine(logsDir, logFileName);
        }

        private static string GetExecutableDirectory()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            return Path.GetDirectoryName(location);
        }

        private static void EnsureLogsDirCreated(string logsFilePath)
        {
            string logsDir = Path.GetDirectoryName(logsFilePath);
            Invariant.IsValidString(logsDir, "logsDir");
            // CreateDirectory also creates any missing parent folders.
            if (logsDir != null && !Directory.Exists(logsDir))
            {
                Directory.CreateDirectory(logsDir);
            }
        }
    }
}
