/*
 * Tracks the TLS server certificates seen by HttpWebRequest connections and lets callers decide
 * whether a server's certificate is acceptable. A process-wide singleton hooks
 * ServicePointManager.ServerCertificateValidationCallback, records a CertificateInfo per host:port
 * for every HttpWebRequest handshake, and accepts error-free certificates outright. Validate
 * registers caller-supplied logic for one host:port, sends a request so that the callback runs the
 * logic, and then removes the logic again. A certificate that the logic accepted is remembered by
 * its hash, so a later request to the same host:port with the same certificate passes even when no
 * logic is registered. One lock object guards both the singleton creation and all three
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.CertificateValidation
{
   public class CertificateHelper : IDisposable
   {
      #region singleton implementation

      static private CertificateHelper instance = null;
      /// <summary>
      /// Shared by Instance and by every dictionary access, because the callback and callers of
      /// Validate may touch the dictionaries at the same time.
      /// </summary>
      private static readonly object Locker = new object();

      #endregion

      /// <summary>
      /// Gets the instance.
      /// </summary>
      /// <value>The instance.</value>
      public static CertificateHelper Instance
      {
         get
         {
            // Double-checked: the outer test skips the lock once the instance exists, and the
            // inner test stops two threads from both constructing it.
            if (instance == null)
            {
               lock (Locker)
               {
                  if (instance == null)
                  {
                     instance = new CertificateHelper();
                  }
               }
            }
            return instance;
         }
      }

      /// <summary>
      /// Holds the last CertificateInfo seen for each host:port key and is overwritten on every
      /// handshake.
      /// </summary>
      Dictionary<string, CertificateInfo> _certificates = null;
      /// <summary>
      /// Holds an entry only while a Validate call for that host:port is running.
      /// </summary>
      Dictionary<string, ICertificateValidationLogic> _validationLogic = null;
      /// <summary>
      /// Maps host:port to the hash of a certificate that validation logic accepted; there is one
      /// hash per key, replaced when a different certificate is accepted.
      /// </summary>
      Dictionary<string, string> _acceptedCertificates = null;

      private CertificateHelper()
      {
         _certificates = new Dictionary<string, CertificateInfo>();
         _validationLogic = new Dictionary<string, ICertificateValidationLogic>();
         _acceptedCertificates = new Dictionary<string, string>();

         // Every HttpWebRequest in the process goes through ValidateCallback from here until
         // Dispose removes it.
         ServicePointManager.ServerCertificateValidationCallback += ValidateCallback;
      }

      ~CertificateHelper()
      {
         Dispose(false);
      }

      public CertificateInfo GetCertificateInfo(System.Uri url)
      {
         Invariant.IsNotNull(url, "url");
         string key = this.HostPortAddress(url);
         CertificateInfo certInfo;
         lock (Locker)
         {
            // Returns null when no handshake to this host:port has been recorded.
            _certificates.TryGetValue(key, out certInfo);
         }

         return certInfo;
      }

      public bool Validate(Uri serverAddress, ICertificateValidationLogic validationLogic)
      {
         Invariant.IsNotNull(serverAddress, "serverAddress");
         Invariant.IsNotNull(validationLogic, "validationLogic");
         string hostPortAdress = this.HostPortAddress(serverAddress);

         var request = (HttpWebRequest)WebRequest.Create(serverAddress);
         // The wrapper records the logic's verdict so that the catch block can still read it when
         // the failure surfaces as a WebException that is not an authentication error.
         ValidatorWrapper validatorWrapper = new ValidatorWrapper(validationLogic);
         try
         {
            lock (Locker)
            {
               // Keyed by host:port, so a concurrent Validate to the same endpoint replaces this
               // logic, and the finally block of either call removes it for both.
               _validationLogic[hostPortAdress] = validatorWrapper;
            }

            // Getting any response means the handshake passed; the callback ran the logic only if
            // the certificate had policy errors.
            request.GetResponse().Close();
            return true;
         }
         catch (WebException webError)
         {
            // A rejected certificate shows up as an AuthenticationException at the root of the
            // exception chain.
            if (webError.GetBaseException().GetType() == typeof(AuthenticationException))
            {
               // invalid certificate
               return false;
            }
            else
            {
               // An error answer holds its connection until it is closed.
               if (webError.Response != null)
               {
                  webError.Response.Close();
               }
               // Set only when the logic actually ran, that is, when the certificate had policy
               // errors.
               if (validatorWrapper.Result != null)
               {
                  return (bool)validatorWrapper.Result;
               }
               // An HTTP error status still means the handshake completed, so the certificate
               // counts as valid; for example, a 404 from the server returns true.
               if (webError.Status == WebExceptionStatus.ProtocolError)
               {
                  return true;
               }
            }
            // Any other failure propagates to the caller.
            throw;
         }
         finally
         {
            lock (Locker)
            {
               // Runs on every exit path so that the logic stays tied to this call.
               _validationLogic.Remove(hostPortAdress);
            }
         }
      }

      bool ValidateCallback(
         object sender, 
         X509Certificate certificate, 
         X509Chain chain, 
         SslPolicyErrors sslPolicyErrors)
      {
         var request = sender as HttpWebRequest;
         if (request == null)
         {
            // For senders that are not HttpWebRequest, only an error-free certificate is accepted
            // and nothing is recorded.
            return (sslPolicyErrors == SslPolicyErrors.None);
         }

         // Address is the request's current URI, which after a redirect can differ from the URI
         // passed to Validate.
         var endpointInfo = request.Address;

         string hostPortAdress = this.HostPortAddress(endpointInfo);

         CertificateInfo certificateInfo = CertificateInfo.Construct(certificate, chain, sslPolicyErrors);
         // Recorded before any decision is made, so GetCertificateInfo also returns certificates
         // that end up rejected.
         this.Register(hostPortAdress, certificateInfo);


         if (sslPolicyErrors == SslPolicyErrors.None)
         {
            return true;
         }
         else
         {
            // A null certificate gives a null hash, which IsAcceptedCertificate rejects and which
            // is never stored.
            string certificateHash = certificate != null ? certificate.GetCertHashString() : null;

            bool hasValidationLogic;
            lock (Locker)
            {
               hasValidationLogic = _validationLogic.ContainsKey(hostPortAdress);
            }

            // Outside a Validate call, the only way past policy errors is a hash already accepted
            // for this host:port.
            if (!hasValidationLogic)
            {
               return IsAcceptedCertificate(hostPortAdress, certificateHash);
            }

            bool isValid = ValidateLogic(hostPortAdress, certificateInfo);
            // Only accepted certificates that have a hash are remembered.
            if (isValid && !string.IsNullOrEmpty(certificateHash))
            {
               lock (Locker)
               {
                  _acceptedCertificates[hostPortAdress] = certificateHash;
               }
            }

            return isValid;
         }
      }

      private bool IsAcceptedCertificate(string hostPortAddress, string certificateHash)
      {
         if (string.IsNullOrEmpty(certificateHash))
            return false;

         string acceptedHash;
         lock (Locker)
         {
            _acceptedCertificates.TryGetValue(hostPortAddress, out acceptedHash);
         }

         // The hex hash strings are compared ignoring case; a missing entry gives null, which
         // matches no non-empty hash.
         return string.Equals(acceptedHash, certificateHash, StringComparison.OrdinalIgnoreCase);
      }


      bool ValidateLogic(string hostPortAddress, CertificateInfo certificateInfo)
      {
         ICertificateValidationLogic validationLogic = null;
         lock (Locker)
         {
            _validationLogic.TryGetValue(hostPortAddress, out validationLogic);
         }

         // A missing logic entry counts as invalid.
         return validationLogic != null && validationLogic.CheckIfValid(certificateInfo);
      }

      /// <summary>
      /// Register the specified hostPortAddress and certificateInfo.
      /// </summary>
      /// <param name="hostPortAddress">Host port address.</param>
      /// <param name="certificateInfo">Certificate info.</param>
      private void Register(string hostPortAddress, CertificateInfo certificateInfo)
      {
         Invariant.IsNotNull(hostPortAddress, "hostPortAddress");
         Invariant.IsNotNull(certificateInfo, "certificateInfo");
         lock (Locker)
         {
            _certificates[hostPortAddress] = certificateInfo;
         }
      }

      #region IDisposable Members

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      #endregion

      /// <summary>
      /// Hosts the port address. Like [127.0.0.1:443]
      /// </summary>
      /// <returns>The port address.</returns>
      /// <param name="address">Address.</param>
      private string HostPortAddress(Uri address)
      {
         // Uri.Port supplies the scheme's default port, so an https URI with no explicit port
         // gives host:443.
         return string.Format("{0}:{1}", address.Host, address.Port);
      }

      bool _disposed = false;

      protected virtual void Dispose(bool disposing)
      {
         // Repeated calls do nothing, so the callback is removed at most once.
         if (_disposed)
            return;

         // unsubscribe here
         ServicePointManager.ServerCertificateValidationCallback -= ValidateCallback;

         _disposed = true;
      }

      class ValidatorWrapper : ICertificateValidationLogic
      {
         public readonly ICertificateValidationLogic Logic;
         /// <summary>
         /// Stays null until CheckIfValid runs.
         /// </summary>
         public bool? Result = null;

         public ValidatorWrapper(ICertificateValidationLogic logic)
         {
            this.Logic = logic;
         }

         #region ICertificateValidationLogic implementation

         public bool CheckIfValid(CertificateInfo certificateInfo)
         {
            this.Result = this.Logic.CheckIfValid(certificateInfo);
            return this.Result.Value;
         }

         #endregion

      }
   }
}
