using System;
using System.Runtime.Serialization;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Base type for service-related failures thrown by these helpers.
    /// </summary>
    [Serializable()]
    public class VCenterException : Exception
    {
        public VCenterException()
        {
        }

        public VCenterException(string message)
            : base(message)
        {
        }

        public VCenterException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public VCenterException(SerializationInfo serInfo, StreamingContext context)
            : base(serInfo, context)
        {
        }
    }
}
