using System;
using System.Runtime.Serialization;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.MachineConfiguration
{
	/// <summary>
	/// SSH VmConfigurator exception.
	/// </summary>
	[Serializable]
	public class SshConfigureException : VCenterException
	{
		/// <summary>
		/// Initializes a new instance of SshConfigureException.
		/// </summary>
		public SshConfigureException()
		{
		}

		/// <summary>
		/// Initializes a new instance of SshConfigureException with message.
		/// </summary> 
		public SshConfigureException(string message) : base(message)
		{
		}

        /// <summary>
        /// Initializes a new instance of SshConfigureException with message and inner exception.
        /// </summary>
        public SshConfigureException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of SshConfigureException with serialization info and context.
        /// </summary>
        public SshConfigureException(SerializationInfo serInfo, StreamingContext context) : base(serInfo, context)
        {
        }
    }
}
