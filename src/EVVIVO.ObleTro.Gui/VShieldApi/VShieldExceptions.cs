using System;

namespace EVVIVO.ObleTro.Gui.VShieldApi
{
	/// <summary>
	/// Exception that is thrown when service is not found on the specific address.
	/// </summary>
	public class ServiceNotFoundException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceNotFoundException"/> class.
		/// </summary>
		/// <param name="inner">The inner exception.</param>
		public ServiceNotFoundException(Exception inner)
			: base("VShieldManager service was not found", inner)
		{
		}
	}
	
	/// <summary>
	/// Exception that is thrown when a network error occurs.
	/// </summary>
	public class NetworkErrorException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkErrorException"/> class.
		/// </summary>
		/// <param name="inner">The inner exception.</param>
		public NetworkErrorException(Exception inner)
			: base("Network error", inner)
		{
		}
	}

	/// <summary>
	/// Exception thrown when invalid credentials was provided during access to VShield.
	/// </summary>
	public class InvalidCredentialsException : Exception
	{
		/// <summary>
		/// Carries no inner exception. ConvertAndThrowException raises it for both 401 and 403, so
		/// catchers cannot tell them apart.
		/// </summary>
		public InvalidCredentialsException()
			: base("Invalid credentials")
		{
		}
	}

	/// <summary>
	/// Exception thrown when API version is not supported.
	/// </summary>
	public class ApiVersionNotSupportedException : Exception
	{
		/// <summary>
		/// The version text reported as unsupported. It is also part of Message.
		/// </summary>
		public readonly string ApiVersion;

		/// <summary>
		/// Initializes a new instance of the <see cref="ApiVersionNotSupportedException"/> class.
		/// </summary>
		/// <param name="version">Not supported version.</param>
		public ApiVersionNotSupportedException(string version)
			: base("API version is not supported: " + version)
		{
			ApiVersion = version;
		}
	}

	/// <summary>
	/// Exception thrown when registration conflict is detected.
	/// </summary>
	public class RegistrationConflictException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RegistrationConflictException"/> class.
		/// </summary>
		/// <param name="msg">The exception message.</param>
		/// <param name="inner">The inner exception.</param>
		public RegistrationConflictException(string msg, Exception inner)
			: base(msg, inner)
		{
		}
	}

	/// <summary>
	/// The exception is thrown when unexpected exception is caught. 
	/// 
	/// It is just a wrapper exception, the original one should be initialized with InnerException property.
	/// </summary>
	public class UnexpectedErrorException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnexpectedErrorException"/> class.
		/// </summary>
		public UnexpectedErrorException()
			: base("Unexpected error")
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UnexpectedErrorException"/> class.
		/// </summary>
		/// <param name="inner">The inner exception.</param>
		public UnexpectedErrorException(Exception inner)
			: base("Unexpected error", inner)
		{
		}
	}
}
