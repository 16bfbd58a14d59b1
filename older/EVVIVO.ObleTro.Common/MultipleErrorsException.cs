/*
 * Gathers several exceptions under one headline message. Errors can be supplied at construction or
 * appended later. Message is rebuilt on every read from the headline plus each child's message.
 * ToString adds each child's full text, separated by dashed lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVVIVO.ObleTro.Common
{
    public class MultipleErrorsException : Exception
    {
        public IEnumerable<Exception> Errors { get { return m_Errors; } }
        private List<Exception> m_Errors = new List<Exception>();

        public MultipleErrorsException(string msg)
            : base(msg)
        { }

        /// <summary>
        /// A null sequence makes List.AddRange throw ArgumentNullException, as it does in AddRange
        /// below.
        /// </summary>
        public MultipleErrorsException(string msg, IEnumerable<Exception> errors)
            : base(msg)
        {
            m_Errors.AddRange(errors);
        }

        public void Add(Exception error)
        {
            m_Errors.Add(error);
        }

        public void AddRange(IEnumerable<Exception> errors)
        {
            m_Errors.AddRange(errors);
        }

        public override string Message
        {
            get { return ConcatMessage(); }
        }

        public override string ToString()
        {
            string delim = Environment.NewLine + "-----------" + Environment.NewLine;
            // Exception.ToString reads the overridden Message, so the child messages show in the
            // header before each child's full ToString.
            return base.ToString() + delim + String.Join(delim, m_Errors.Select(e => e.ToString()).ToArray());
        }

        public string ConcatMessage()
        {
            string delim = Environment.NewLine + Environment.NewLine;
            // Example: headline "Copy failed" with errors "A" and "B" gives "Copy failed: ", a
            // line break, "A", a blank line, then "B". With no errors the text ends right after
            // the colon and line break.
            return base.Message + ": " + Environment.NewLine + String.Join(delim, m_Errors.Select(e => e.Message).ToArray());
        }
    }
}
