/*
 * Wraps a vSphere VimService client for one endpoint and tracks its session in a
 * CommunicationState value. The constructor sets up the client and waits for login; Login fetches
 * the ServiceContent and opens a session; Logout closes it; Dispose or the finalizer ends the
 * object.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using VimApi;

namespace EVVIVO.ObleTro.VCenterCommunication
{
    public enum CommunicationState
    {
        Unknown,
        WaitingLogin,
        LoggedIn,
        Disposed
    }

    public class VCenterConnection: IDisposable
    {
        #region Fields
        /// <summary>
        /// Milliseconds, so 600000 gives each call a ten-minute limit.
        /// </summary>
        private const int Timeout = 600000;
        private const string ServiceInstance = "ServiceInstance";
        private readonly string _locale;
        private readonly string _effectiveLocale;
        private CommunicationState _state;
        #endregion
        #region Properties
        public string Locale
        {
            get { return _effectiveLocale; }
        }

        /// <summary>
        /// The ServiceInstance root reference, used to retrieve the ServiceContent.
        /// </summary>
        private readonly ManagedObjectReference _svcRef = new ManagedObjectReference
        {
            type = ServiceInstance,
            Value = ServiceInstance
        };

        public VCenterConnection(string endpoint, string locale)
        {
            if (string.IsNullOrEmpty(endpoint)) throw new ArgumentNullException("endpoint");
            _locale = locale;
            // Only "zh-Hans" is rewritten (to "zh_CN"); other locales, null included, pass through
            // unchanged.
            _effectiveLocale = (_locale == "zh-Hans") ? "zh_CN" : _locale;

            var service = new VimService();
            service.Url = endpoint;
            service.Timeout = Timeout;
            // Keeps the cookies from Login so later calls run in the same session.
            service.CookieContainer = new CookieContainer();
            service.RequestEncoding = System.Text.Encoding.UTF8;
            Service = service;
            _state = CommunicationState.WaitingLogin;
        }

        public VimService Service { get; private set; }
        public ServiceContent ServiceContent { get; private set; }
        #endregion

        #region Methods
        public void Login(string userName, string password)
        {
            // A second Login while logged in does nothing; ServiceContent is fetched once and
            // reused after a Logout.
            if (_state == CommunicationState.LoggedIn) return;
            if (ServiceContent == null)
            {
                ServiceContent = Service.RetrieveServiceContent(_svcRef);
            }
            Service.Login(ServiceContent.sessionManager, userName, password, Locale);
            _state = CommunicationState.LoggedIn;
        }

        public void Logout()
        {
            // Returns to WaitingLogin, so Login can open a new session.
            if (_state != CommunicationState.LoggedIn) return;
            Service.Logout(ServiceContent.sessionManager);
            _state = CommunicationState.WaitingLogin;
        }
        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls, and the finalizer after Dispose, do nothing.
            if (_state == CommunicationState.Disposed) return;
            if (disposing)
            {
                Service.Dispose();
            }
            // Logout here is best effort: any exception is swallowed and the state still becomes
            // Disposed.
            if (_state == CommunicationState.LoggedIn)
            {
                try
                {
                    Service.Logout(ServiceContent.sessionManager);
                }
                catch { }
            }
            _state = CommunicationState.Disposed;
        }

        ~VCenterConnection()
        {
            // Passes false, so the finalizer does not dispose Service.
            Dispose(false);
        }
        #endregion
    }
}
