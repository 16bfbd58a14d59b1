/*
 * Remembers, per server host and port, a certificate the user accepted together with the
 * validation problems it had, and later checks whether a presented certificate matches that
 * record. Install writes three values under a path built from the URI: the thumbprint, the SSL
 * policy errors minus the chain-errors bit, and the chain status flags. IsInstalled reads them
 * back. It requires the thumbprint to match and the current errors to add nothing beyond the saved
 * ones. Both methods go through one CryptedStorage built from the given storage and crypt engine,
 * using the same key names.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Common.Storage;
using EVVIVO.ObleTro.Gui.Logging;
using TraceLevel = EVVIVO.ObleTro.Gui.Logging.TraceLevel;

namespace EVVIVO.ObleTro.Gui.Certificates
{
    public sealed class ServerCertificateStorage : IServerCertificateStorage
    {
        private ISettingsStorage _storage;
        private static string _sertStorageFolder = "CAStorage";
        private static string _thumbprintKeyName = "Thumbprint";
        private static string _chainStatusKeyName = "ChainStatus";
        private static string _sslPolicyErrorsName = "SslPolicyErrorsStatus";

        public ServerCertificateStorage(ISettingsStorage storage, ICryptEngine cryptEngine)
        {
            Invariant.IsNotNull(storage, "storage");
            Invariant.IsNotNull(cryptEngine, "cryptEngine");

            // Every read and write in this class goes through this wrapper rather than the raw
            // storage passed in.
            _storage = new CryptedStorage(storage, cryptEngine);
        }

        public bool IsInstalled(Uri address, CertificateInfo certificateValidationInfo)
        {
            Invariant.IsNotNull(address, "address");
            Invariant.IsNotNull(certificateValidationInfo, "certificateValidationInfo");
            Invariant.IsNotNull(certificateValidationInfo.Certificate, "Certificate");


            string path = ConstructPath(address);
            // The && short-circuits, so a missing or different thumbprint returns false without
            // reading the other two keys.
            return CheckThumbprint(path, certificateValidationInfo.Certificate) && 
                      CheckSslPolicyErrors(path, certificateValidationInfo.SslPolicyErrors) && 
                      CheckChainStatus(path, certificateValidationInfo.IntegratedChainStatusFlags);
        }

        public void Install(Uri address, CertificateInfo certificateValidationInfo)
        {
            Invariant.IsNotNull(address, "address");
            Invariant.IsNotNull(certificateValidationInfo, "certificateValidationInfo");
            Invariant.IsNotNull(certificateValidationInfo.Certificate, "Certificate");

            string path = ConstructPath(address);
            _storage.SaveData(certificateValidationInfo.Certificate.Thumbprint, _thumbprintKeyName, path);
            // The chain-errors bit is dropped because the chain status flags record chain problems
            // in detail and CheckSslPolicyErrors tolerates that bit anyway; e.g.
            // NameMismatch|ChainErrors (2|4 = 6) is saved as "RemoteCertificateNameMismatch".
            _storage.SaveData((certificateValidationInfo.SslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors).ToString(), _sslPolicyErrorsName, path);
            _storage.SaveData(certificateValidationInfo.IntegratedChainStatusFlags.ToString(), _chainStatusKeyName, path);
        }

        private bool CheckThumbprint(string storagePath, X509Certificate2 certificate)
        {
            object savedThumbprintObj = _storage.LoadData(_thumbprintKeyName, storagePath);

            // A missing or non-string value counts as not installed.
            if (savedThumbprintObj == null || !(savedThumbprintObj is string))
            {
                return false;
            }

            string savedThumbprint = (savedThumbprintObj as string);
            string certificateThumbprint = certificate.Thumbprint;

            // Compared case-insensitively, so thumbprints differing only in letter case still
            // match.
            return string.Compare(certificateThumbprint, savedThumbprint, true) == 0;
        }

        private bool CheckChainStatus(string storagePath, X509ChainStatusFlags chainStatus)
        {
            // Stays NoError when nothing is stored or parsing fails, so then only a chain with no
            // status flags passes.
            var savedChainStatus = X509ChainStatusFlags.NoError;

            try
            {
                var savedChainStatusStr = (string)_storage.LoadData(_chainStatusKeyName, storagePath);
                if (!string.IsNullOrEmpty(savedChainStatusStr))
                {
                    // Enum.Parse accepts the comma-separated flag names that ToString wrote in
                    // Install.
                    savedChainStatus = (X509ChainStatusFlags) Enum.Parse(typeof(X509ChainStatusFlags), savedChainStatusStr, true);
                }
            }
            catch (Exception e)
            {
                // A bad stored value is only logged; the check continues with NoError.
                Program.Log.WriteMessage("Failed to process saved certificate chain status: "+e, TraceLevel.Warning);
            }

            // Passes only if the current flags are a subset of the saved ones; e.g. saved
            // UntrustedRoot (32), current UntrustedRoot|NotTimeValid (33): ~32 & 33 = 1, so false.
            return (~(int) savedChainStatus & (int) chainStatus) == 0;
        }
        
        private bool CheckSslPolicyErrors(string storagePath, SslPolicyErrors sslPolicyErrors)
        {
            var savedSslPolicyErrors = SslPolicyErrors.None;

            try
            {
                var savedSslPolicyErrorsStr = (string)_storage.LoadData(_sslPolicyErrorsName, storagePath);
                if (!string.IsNullOrEmpty(savedSslPolicyErrorsStr))
                {
                    savedSslPolicyErrors = (SslPolicyErrors) Enum.Parse(typeof(SslPolicyErrors), savedSslPolicyErrorsStr, true);
                }
            }
            catch (Exception e)
            {
                Program.Log.WriteMessage("Failed to process saved certificate ssl policy errors: " + e, TraceLevel.Warning);
            }

            // Saved errors plus the chain-errors bit are allowed; e.g. saved None, current
            // ChainErrors (4): ~(0|4) & 4 = 0, passes; current NameMismatch (2): ~4 & 2 = 2,
            // fails.
            return
                (~((int)savedSslPolicyErrors | (int) SslPolicyErrors.RemoteCertificateChainErrors) &
                (int)sslPolicyErrors) == 0;
        }

        private static string ServerFolder(Uri address)
        {
        	// Host and port together, so the same host on two ports gets two separate records.
        	return address.Host + ":" + address.Port;
        }

       
        private static string ConstructPath(Uri address)
        {
            // Gives e.g. "CAStorage\host:443" as the storage path for all three keys.
            return _sertStorageFolder + "\\" + ServerFolder(address);
        }
    }
}
