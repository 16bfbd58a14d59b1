/*
 * Maps exceptions to user-facing strings from the Messages resources. GetLocalizedMessage tests
 * the exception's type in a fixed order. It hands web, SOAP and vShield API exceptions to helpers
 * that pick a message from the HTTP status, the SOAP fault type or the REST result code, and it
 * returns null when nothing matches. Localize wraps it and falls back to the exception's own
 * Message, so a non-null exception always yields some text.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.VCenterCommunication;
using Exception = System.Exception;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
	public static class ExceptionLocalizer
	{
		/// <summary>
		/// For a non-null argument this never returns null: an unmapped exception such as an
		/// IOException comes back as its raw Message. A null argument throws from
		/// GetLocalizedMessage.
		/// </summary>
		public static string Localize(Exception e)
		{
			string message = GetLocalizedMessage(e);
			
			if (message == null)
			{
				message = e.Message;
			}
			
			return message;
		}

		/// <summary>
		/// The tests run top to bottom with `is`, so an exception gets the message of the first
		/// listed type it derives from. The order matters: WebException and
		/// ProtocolViolationException both derive from InvalidOperationException. Moving the
		/// InvalidOperationException test above them would turn network failures into the
		/// internal-error message.
		/// </summary>
		public static string GetLocalizedMessage(Exception e)
		{
			if (e == null)
			{
				throw new ArgumentNullException();
			}

			if (e is ArgumentNullException)
			{
				return Messages.InstallerInternalError;
			}

			if (e is UriFormatException)
			{
				return Messages.InvalidUriFormat;
			}

			if (e is WebException)
			{
				return WebExceptionLocalizedMessage(e as WebException);
			}

			if (e is SoapException)
			{
				return SoapExceptionLocalizedMessage(e as SoapException);
			}

			if (e is LocalizedFaultException)
			{
				return LocalizedFaultExceptionMessage(e as LocalizedFaultException);
			}

			if (e is ProtocolViolationException)
			{
				return Messages.NetworkError;
			}

			// Null here means the exception is not one of the vShield API types, so the remaining
			// type checks still run.
			string message = VShieldApiLocalizedMessage(e);
			if (message != null)
			{
				return message;
			}

			if (e is VCenterNotDetectedException)
			{
				return Messages.VCenterExpectedError;
			}
			
			if (e is InvalidCastException)
			{
				return Messages.InstallerInternalError;
			}

			if (e is InvalidOperationException)
			{
				return Messages.InstallerInternalError;
			}

			return null;
		}

		private static string LocalizedFaultExceptionMessage(LocalizedFaultException e)
		{
			// Nothing to do, message must be localized by the source.
			return e.Message;
		}

		private static string SoapExceptionLocalizedMessage(SoapException e)
		{
			// Any fault type not named below, including a null one, falls to the default vCenter
			// interaction message.
			switch (Utils.GetFaultType(e))
			{
				case "InvalidLogin":
					return Messages.InvalidCredentials;
				case "NoPermission":
					return Messages.NotEnoughPrivileges;
				case "NotAuthenticated":
					return Messages.VCenterSessionTimedOut;
				case "InvalidName":
					return Messages.VCenterInvalidObjectName;
				default:
					return Messages.VCenterInteractionError;
			}
		}

		/// <summary>
		/// Only a ProtocolError whose response is an HTTP 404 or 403 gets a status-specific
		/// message. For example, a 500 response breaks out of the switch and, like every unlisted
		/// status such as Timeout, ends as NetworkError.
		/// </summary>
		public static string WebExceptionLocalizedMessage(WebException e)
		{
			switch (e.Status)
			{
				case WebExceptionStatus.ConnectFailure:
					return Messages.FailedToEstablishConnection;
				case WebExceptionStatus.NameResolutionFailure:
					return Messages.FailedToResolveHostname;
				case WebExceptionStatus.ProxyNameResolutionFailure:
					return Messages.FailedToResolveProxyHostname;
				case WebExceptionStatus.TrustFailure:
				case WebExceptionStatus.SecureChannelFailure:
					return Messages.SecureChannelFailed;
				case WebExceptionStatus.RequestProhibitedByProxy:
					return Messages.ProhibitedByProxyServer;
				case WebExceptionStatus.ProtocolError:
					HttpWebResponse response = e.Response as HttpWebResponse;
					if (response != null)
					{
						if (response.StatusCode == HttpStatusCode.NotFound)
						{
							return Messages.HttpNotFoundError;
						}
						if (response.StatusCode == HttpStatusCode.Forbidden)
						{
							return Messages.InvalidCredentials;
						}
					}
					break;
			}
			return Messages.NetworkError;
		}

		/// <summary>
		/// Returns null rather than a generic message for exceptions outside the vShield API
		/// family. UnexpectedErrorException and VShieldInteractionException share one message.
		/// </summary>
		public static string VShieldApiLocalizedMessage(Exception e)
		{
			if (e is InvalidCredentialsException)
			{
				return Messages.InvalidCredentials;
			}
			if (e is ApiVersionNotSupportedException)
			{
				return Messages.VShieldManagerVersionNotSupported;
			}
			if (e is ServiceNotFoundException)
			{
				return Messages.VShieldManagerServiceNotFound;
			}
			if (e is NetworkErrorException)
			{
				return Messages.NetworkError;
			}
			if (e is RegistrationConflictException)
			{
				return Messages.VShieldRegistrationConflict;
			}
			if (e is UnexpectedErrorException)
			{
				return Messages.VShieldInteractionError;
			}
			if (e is VShieldInteractionException)
			{
				return Messages.VShieldInteractionError;
			}
			if (e is VShieldRestException)
			{
				VShieldRestException vep = e as VShieldRestException;
				// The numeric result code from the REST response is cast to the enum. A value with
				// no case below, or UnrecognizedVendorId, yields the generic interaction error;
				// for example Forbidden gives NotEnoughPrivileges.
				EndpointResult.Code errCode = (EndpointResult.Code) vep.Response.resultCode;
				switch (errCode)
				{
					case EndpointResult.Code.Unauthorized:
					case EndpointResult.Code.Forbidden:
						return Messages.NotEnoughPrivileges;
					case EndpointResult.Code.BadRequest:
					case EndpointResult.Code.NotFound:
						return Messages.VShieldInteractionError;
					case EndpointResult.Code.VendorIsAlreadyRegistered:
					case EndpointResult.Code.SolutionIsAlreadyRegistered:
					case EndpointResult.Code.LocationInformationIsAlreadySet:
					case EndpointResult.Code.SolutionIsAlreadyActivated:
					case EndpointResult.Code.IpAndPortAlreadyInUse:
						return Messages.VShieldRegistrationConflict;
					case EndpointResult.Code.LocationNotSet:
					case EndpointResult.Code.SolutionStillRegistered:
					case EndpointResult.Code.SolutionInformationStillSet:
					case EndpointResult.Code.SolutionStillActivated:
					case EndpointResult.Code.SolutionNotActivated:
					case EndpointResult.Code.InternalError:
						return Messages.VShieldInternalError;
					case EndpointResult.Code.UnrecognizedVendorId:
					default:
						return Messages.VShieldInteractionError;
				}
			}
			return null;
		}
	}
}
