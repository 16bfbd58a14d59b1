/*
 * Exception that gathers several inner errors under one summary message. Message joins the summary
 * with each error's message, and ToString appends each error's full ToString. Errors added after
 * construction appear in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVVIVO.ObleTro.Common
{
    public class MultipleErrorsException : Exception
    {

        public IEnumerable<Exception> Errors
        {
            get { return m_Errors; }
        }

        /// <summary>
        /// Created empty so that Add, AddRange and Errors work even when the message-only
        /// constructor is used.
        /// </summary>
        List<Exception> m_Errors = new List<Exception>();

        public MultipleErrorsException(string msg)
            : base(msg)
        {
        }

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
            get
            {
                return ConcatMessage();
            }
        }

        public override string ToString()
        {
            var separator = Environment.NewLine + "-----------" + Environment.NewLine;

            return base.ToString() + separator + String.Join(separator, m_Errors.Select(e => e.ToString()).ToArray());
        }

        public string ConcatMessage()
        {
            var separator = Environment.NewLine + Environment.NewLine;

            // For summary "Copy failed" and errors A and B, this gives "Copy failed: ", a newline,
            // then A's message, a blank line, and B's message.
            return base.Message + ": " + Environment.NewLine +
                   String.Join(separator, m_Errors.Select(e => e.Message).ToArray());
        }
    }
}
