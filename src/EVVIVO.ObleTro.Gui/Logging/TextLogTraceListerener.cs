/*
 * Writes each trace event to a text file as a block: local timestamp, trace level, thread ID, a
 * blank line, the message, then a dashed delimiter. Both TraceEvent overloads build the message
 * text first, then write the block and the delimiter as two separate Write calls.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace EVVIVO.ObleTro.Gui.Logging
{
    internal sealed class TextLogTraceListerener : TextWriterTraceListener
    {
        public TextLogTraceListerener(string fileName) : base(fileName) { }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            Write(FormatEvent(eventCache, eventType, message));
            WriteDelimiter();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // The args are merged into the message before formatting, so both overloads produce
            // the same block layout.
            string message = String.Format(format, args);
            Write(FormatEvent(eventCache, eventType, message));
            WriteDelimiter();
        }

        private static string FormatEvent(TraceEventCache eventCache, TraceEventType eventType, string message)
        {
            var builder = new StringBuilder();

            // TraceEventCache.DateTime is in UTC; ToLocalTime converts it so the header shows
            // local time.
            builder.AppendLine(string.Format("{0}", eventCache.DateTime.ToLocalTime()));
            builder.AppendLine(string.Format("Trace level: {0}", eventType));
            builder.AppendLine(string.Format("Thread ID: {0}", eventCache.ThreadId));
            builder.AppendLine();
            builder.AppendLine(message);

            return builder.ToString();
        }

        private void WriteDelimiter()
        {
            var builder = new StringBuilder();

            builder.AppendLine();
            builder.AppendLine("------------------------------");
            builder.AppendLine();

            Write(builder.ToString());
        }
    }
}
