/*
 * Exception that carries a list of localized method faults. When that list is set, its message is
 * built from the faults' localized texts instead of the text given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    [Serializable()]
    public class LocalizedFaultException : VCenterException
    {
        public LocalizedFaultException()
        {
        }

        public LocalizedFaultException(string message)
            : base(message)
        {
        }

        public LocalizedFaultException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public LocalizedFaultException(SerializationInfo serInfo, StreamingContext context)
            : base(serInfo, context)
        {
        }

        /// <summary>
        /// Settable after construction. While it stays null, Message falls back to the constructor
        /// message.
        /// </summary>
        public IList<LocalizedMethodFault> Faults { get; set; }

        public override string Message
        {
            get
            {
                if (Faults == null)
                {
                    return base.Message;
                }
                var msg = new StringBuilder();

                // Null entries and faults with null or empty text are skipped, and each remaining
                // text becomes one line. A non-null list with no usable texts therefore yields an
                // empty message rather than the base message.
                IEnumerable<LocalizedMethodFault> faultsWithMsg = Faults
                    .Where(fault => fault != null && !String.IsNullOrEmpty(fault.localizedMessage));
                foreach (LocalizedMethodFault fault in faultsWithMsg)
                {
                    msg.AppendLine(fault.localizedMessage);
                }
                return msg.ToString();
            }
        }
    }
}
