/*
 * Raised by TarReader when an entry's type flag is neither NUL nor the digit 0, meaning an entry
 * kind the reader does not handle.
 */
using System;
using System.Runtime.Serialization;

namespace EVVIVO.ObleTro.Common.Tar
{
    [Serializable]
    public class TarFormatException : Exception
    {
        public TarFormatException()
        {
        }

        public TarFormatException(string message) : base(message)
        {
        }

        public TarFormatException(string message, Exception inner) : base(message, inner)
        {
        }

        protected TarFormatException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
