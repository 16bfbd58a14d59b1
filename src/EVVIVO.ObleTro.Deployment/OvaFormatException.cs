/*
 * FormatException subtype raised for archives or manifests with the wrong layout, such as a bad
 * entry count, a missing entry or a malformed or mismatched manifest line. Its constructors pass
 * straight to the base.
 */
using System;
using System.Runtime.Serialization;

namespace EVVIVO.ObleTro.Deployment
{
    [Serializable]
    public class OvaFormatException : FormatException
    {
        public OvaFormatException()
        {}

        public OvaFormatException(string message) : base(message)
        {}

        public OvaFormatException(string message, Exception inner) : base(message, inner)
        {}

        protected OvaFormatException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {}
    }
}
