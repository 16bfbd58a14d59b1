/*
 * Checks whether a server's TLS certificate is acceptable by making a real request and judging the
 * certificate in a temporary process-wide ServicePointManager callback. Validate requires the
 * accept-all callback from TrustAll to be active. It swaps that callback for its own checking one
 * for a single request, then restores accept-all. A shared lock and static flags serialize
 * validations across all instances.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.CertificateValidation
{
   public sealed class CertificateValidator
   {
      private const int DefaultHttpsPort = 443;
      private readonly ICertificateValidationLogic _validationLogic;
      private static bool _trustAllEnabled = false;
      /// <summary>
      /// Set by ValidateCallback during the handshake, so ValidateImpl can still recover the
      /// verdict when the request later fails.
      /// </summary>
      private static bool _certValidationCompleted = false;
      private static bool _certValidationResult = false;
      private static readonly object Locker = new object();
      
      public CertificateValidator(ICertificateValidationLogic validationLogic)
      {
         if (validationLogic == null)
         {
            throw new ArgumentNullException("validationLogic");
         }
         _validationLogic = validationLogic;
      }

      public bool Validate(Uri serverAddress)
      {
         Invariant.IsNotNull(serverAddress, "serverAddress");
         CheckIfTrustAllEnabled();
         lock (Locker)
         {
            return ValidateImpl(serverAddress);
         }
      }

      public static void TrustAll()
      {
         lock (Locker)
         {
            ServicePointManager.ServerCertificateValidationCallback += TrustAllCallback;
            _trustAllEnabled = true;
         }
      }

      public static void StopTrustAll()
      {
         lock (Locker)
         {
            _trustAllEnabled = false;
            ServicePointManager.ServerCertificateValidationCallback -= TrustAllCallback;
         }
      }
      
      private bool ValidateImpl(Uri serverUri)
      {
         try
         {
            // Removes accept-all so that ValidateCallback is the only handler deciding this
            // handshake.
            StopTrustAll();
            ServicePointManager.ServerCertificateValidationCallback += ValidateCallback;
            // Reset so a flag left by an earlier call is not taken as this request's verdict.
            _certValidationCompleted = false;
            var connectionRequest = (HttpWebRequest) WebRequest.Create(serverUri);
            // A new connection group and no keep-alive force a fresh TLS handshake, so the
            // callback runs even if a connection to the host is already pooled.
            connectionRequest.ConnectionGroupName = Guid.NewGuid().ToString();
            connectionRequest.KeepAlive = false;
            connectionRequest.GetResponse().Close();
            return true;
         }
         catch (WebException webException)
         {
            // The handshake fails this way when ValidateCallback returned false.
            if (webException.GetBaseException().GetType() == typeof(System.Security.Authentication.AuthenticationException))
            {
               return false;
            }
            // A timeout or HTTP error after the callback ran still has a verdict; for example, a
            // 404 from a server whose certificate passed returns true.
            if ((webException.Status == WebExceptionStatus.Timeout || webException.Status == WebExceptionStatus.ProtocolError)
               && _certValidationCompleted)
            {
               return _certValidationResult;
            }
            // Failures before any handshake, such as name resolution, reach the caller.
            throw;
         }
         finally
         {
            ServicePointManager.ServerCertificateValidationCallback -= ValidateCallback;
            // Reinstates accept-all so later Validate calls meet their precondition.
            TrustAll();
         }
      }

      private static void CheckIfTrustAllEnabled()
      {
         var enabled = false;
         lock (Locker)
         {
            enabled = _trustAllEnabled;
         }
         if (!enabled)
         {
            throw new InvalidOperationException("TrustAll() must be called first.");
         }
      }

      private static bool TrustAllCallback(object sender, X509Certificate certificate,
        X509Chain chain, SslPolicyErrors sslPolicyErrors)
      {
         return true;
      }

      private bool ValidateCallback(object sender, X509Certificate certificate,
        X509Chain chain, SslPolicyErrors sslPolicyErrors)
      {
         if (sslPolicyErrors == SslPolicyErrors.None)
         {
            _certValidationResult = true;
         }
         else
         {
            // Only certificates with policy errors reach the injected logic.
            _certValidationResult = _validationLogic.CheckIfValid(CertificateInfo.Construct(certificate, chain, sslPolicyErrors));
         }
         _certValidationCompleted = true;
         return _certValidationResult;
      }
   }
}
