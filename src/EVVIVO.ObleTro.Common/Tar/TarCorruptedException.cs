/*
 * Raised by TarReader for a checksum mismatch, an empty or unterminated header field, a bad octal
 * number, an archive with no entries, or a premature end of file.
 */
using System;
using System.Runtime.Serialization;

namespace EVVIVO.ObleTro.Common.Tar
{
    [Serializable]
    public class TarCorruptedException : System.Exception
    {
        public TarCorruptedException()
        {
        }

        public TarCorruptedException(string message) : base(message)
        {
        }

        public TarCorruptedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected TarCorruptedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
