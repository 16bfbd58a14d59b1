/*
 * Defines the exception for errors from vSphere calls, plus a subtype for property loading that
 * can also carry the server's fault. The subtype records faults in properties set only at
 * construction.
 */
using System;
using System.Runtime.Serialization;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Represents errors that occur during vSphere process.
    /// </summary>
    public class VCenterException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VCenterException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message string</param>
        public VCenterException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message string</param>
        /// <param name="inner">Inner exception</param>
        public VCenterException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Restores an instance from serialized data, as runtime serialization of exceptions
        /// requires.
        /// </summary>
        public VCenterException(SerializationInfo serInfo, StreamingContext context) : base(serInfo, context) { }
    }

    public class PropertyLoaderException : VCenterException
    {
        public LocalizedMethodFault LocalizedFault { get; private set; }
        public MethodFault Fault { get; private set; }

        public PropertyLoaderException(string msg) : base(msg) { }

        /// <summary>
        /// Keeps the localized fault and unwraps its inner fault, so Fault is filled here and by
        /// the MethodFault constructor; the message-only constructor leaves both null.
        /// </summary>
        public PropertyLoaderException(string msg, LocalizedMethodFault fault)
            : base(msg)
        {
            LocalizedFault = fault;
            Fault = fault.fault;
        }

        public PropertyLoaderException(string msg, MethodFault fault)
            : base(msg)
        {
            Fault = fault;
        }
    }
}
