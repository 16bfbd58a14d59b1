/*
 * Opens a SOAP session to a vCenter endpoint through VimService. The constructor fetches the
 * service content and rejects hosts that do not report the VirtualCenter API type. Login and
 * Logout switch a CommunicationState that Dispose and the finalizer check, so that a logged-in
 * session is ended and the service is released once.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.Web.Services.Protocols;
using EVVIVO.ObleTro.Common.ErrorHandling;
using VimApi;

namespace EVVIVO.ObleTro.VCenterCommunication {
	public class VCenterConnection : IDisposable {
		/// <summary>
		/// Milliseconds; 600000 is ten minutes per request.
		/// </summary>
		private const int Timeout = 600000;
		private const string ServiceInstance = "ServiceInstance";
		private const string VCenterApiType = "VirtualCenter";

		private readonly ManagedObjectReference _serviceInstance = new ManagedObjectReference {
			type = ServiceInstance,
			Value = ServiceInstance
		};

		private readonly string _effectiveLocale;
		private CommunicationState _state;

		public string Locale {
			get { return _effectiveLocale; }
		}

		public VCenterConnection(string endpoint, string locale) {
			Invariant.IsValidString(endpoint, "endpoint");
			Invariant.IsValidString(locale, "locale");

			// The cookie container carries the session cookie from Login into later requests.
			Service = new VimService {
				Url = endpoint,
				Timeout = Timeout,
				CookieContainer = new CookieContainer(),
				RequestEncoding = System.Text.Encoding.UTF8
			};

			var isProtocolError = false;

			try {
				ServiceContent = Service.RetrieveServiceContent(_serviceInstance);
			} catch (WebException ex) {
				// Only an HTTP error status counts as "not vCenter"; timeouts or DNS failures
				// propagate.
				if (ex.Status != WebExceptionStatus.ProtocolError)
					throw;
				isProtocolError = true; //means this is probably not a vcenter host
			}

			// Short-circuiting avoids reading ServiceContent when the call failed.
			if (isProtocolError || ServiceContent.about.apiType != VCenterApiType)
				throw new VCenterNotDetectedException();

			// "zh-Hans" becomes "zh_CN"; any other locale passes through unchanged.
			_effectiveLocale = locale == "zh-Hans" ? "zh_CN" : locale;

			_state = CommunicationState.WaitingLogin;
		}

		public VimService Service { get; private set; }
		public ServiceContent ServiceContent { get; private set; }

		public void Login(string userName, string password) {
			// A repeat Login is ignored, even with other credentials.
			if (_state == CommunicationState.LoggedIn) return;
			Service.Login(ServiceContent.sessionManager, userName, password, Locale);
			_state = CommunicationState.LoggedIn;
		}

		public void Logout() {
			if (_state != CommunicationState.LoggedIn) return;
			Service.Logout(ServiceContent.sessionManager);
			_state = CommunicationState.WaitingLogin;
		}

		#region IDisposable

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			if (_state == CommunicationState.Disposed) return;
			// Logout errors are swallowed so disposal still completes.
			if (_state == CommunicationState.LoggedIn) {
				try {
					Service.Logout(ServiceContent.sessionManager);
				} catch {
					//ignored
				}
			}
			if (disposing) Service.Dispose();
			_state = CommunicationState.Disposed;
		}

		/// <summary>
		/// If the constructor threw, the state is still Unknown, so this skips logout and only
		/// marks the object Disposed.
		/// </summary>
		~VCenterConnection() {
			Dispose(false);
		}

		#endregion
	}

	[Serializable]
	public class VCenterNotDetectedException : Exception {
		public VCenterNotDetectedException() {}
		public VCenterNotDetectedException(string message) : base(message) {}
		public VCenterNotDetectedException(string message, Exception inner) : base(message, inner) {}
		protected VCenterNotDetectedException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	public enum CommunicationState {
		Unknown,
		WaitingLogin,
		LoggedIn,
		Disposed
	}
}
