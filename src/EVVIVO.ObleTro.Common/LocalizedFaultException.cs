/*
 * Exception that carries a list of vSphere localized method faults. When Faults is set, Message is
 * built from those faults and the constructor message is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace EVVIVO.ObleTro.Common
{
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

        public IList<VimApi.LocalizedMethodFault> Faults { get; set; }

        public override string Message
        {
            get
            {
                // With Faults null the ordinary message is used. An empty list, or one whose
                // entries all lack text, gives an empty string.
                if (Faults == null)
                {
                    return base.Message;
                }

                var sb = new StringBuilder();
                var faults = Faults.Where(fault => fault != null && !string.IsNullOrEmpty(fault.localizedMessage));

                foreach (var fault in faults)
                {
                    // Writes one line per fault with text, each ending in a newline, so two such
                    // faults yield two lines.
                    sb.AppendLine(fault.localizedMessage);
                }

                return sb.ToString();
            }
        }
    }
}
