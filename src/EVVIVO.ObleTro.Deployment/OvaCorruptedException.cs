/*
 * Exception raised when an archive entry's computed hash differs from its manifest hash. It offers
 * the usual constructors, including the serialization one, and each passes straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace EVVIVO.ObleTro.Deployment
{
    [Serializable]
    public class OvaCorruptedException : Exception
    {
        public OvaCorruptedException()
        {}

        public OvaCorruptedException(string message) : base(message)
        {}

        public OvaCorruptedException(string message, Exception inner) : base(message, inner)
        {}

        protected OvaCorruptedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {}
    }
}
