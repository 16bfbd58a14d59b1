using System;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.Storage;

namespace EVVIVO.ObleTro.Gui.Certificates
{
    /// <summary>
    /// Checks a server's TLS certificate with a real request. A certificate with errors is accepted
    /// when the user installed it earlier, or when the user accepts it in CertificateAlertForm.
    /// </summary>
    public sealed class PromptUserCertificateValidator
    {
        private readonly SynchronizationContext _synchronizationContext;
        private readonly IServerCertificateStorage _certificateStorage;

        /// <summary>
        /// Created on the UI thread, whose context later shows the dialog for a worker thread.
        /// </summary>
        public PromptUserCertificateValidator(SynchronizationContext synchronizationContext)
        {
            _synchronizationContext = synchronizationContext;
            _certificateStorage = new ServerCertificateStorage(
                Program.UserSettingsStorage, SystemNativeCryptEngine.CreateUserCryptEngine());
        }

        /// <summary>
        /// The certificate that the last Validate call saw, or null if none was seen.
        /// </summary>
        public CertificateInfo CertificateInfo { get; private set; }

        /// <summary>
        /// Returns false when the user refused the certificate. Can be called from any thread.
        /// </summary>
        public bool Validate(Uri address, Control owner)
        {
            var logic = new PromptUserValidationLogic(owner, address, _synchronizationContext, _certificateStorage);
            try
            {
                return Program.CertificateHelper.Validate(address, logic);
            }
            finally
            {
                CertificateInfo = Program.CertificateHelper.GetCertificateInfo(address);
            }
        }
    }
}
