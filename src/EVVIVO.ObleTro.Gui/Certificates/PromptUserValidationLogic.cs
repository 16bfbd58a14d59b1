/*
 * Decides whether a server certificate is accepted by asking the user on the UI thread, for an
 * ICertificateValidationLogic caller. CheckIfValid runs the decision synchronously on the UI
 * thread. There, a missing certificate gets an OK/Cancel warning, a certificate already in the
 * storage for this address is accepted without a prompt, and any other certificate is shown in a
 * CertificateAlertForm. Storage failures are logged as warnings and never thrown to the caller. A
 * failed lookup therefore just leads to a prompt, and a failed install still leaves the user's
 * acceptance in force.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.CertificateValidation;

namespace EVVIVO.ObleTro.Gui.Certificates
{
	public sealed class PromptUserValidationLogic : ICertificateValidationLogic
    {
        private readonly Control _ownerControl;
		private readonly Uri _serverAddress;
		private readonly IServerCertificateStorage _serverCertificateStorage;
		private readonly SynchronizationContext _synchronizationContext;

		public PromptUserValidationLogic(Control ownerControl,
			Uri serverAddress, 
			SynchronizationContext synchronizationContext,
			IServerCertificateStorage serverCertificateStorage)
        {
            if (ownerControl == null)
            {
                throw new ArgumentNullException("ownerControl");
            }
            if (synchronizationContext == null)
            {
                throw new ArgumentNullException("synchronizationContext");
            }
			if (serverCertificateStorage == null)
			{
				throw new ArgumentNullException("serverCertificateStorage");
			}
            _ownerControl = ownerControl;
			_serverAddress = serverAddress;
			_serverCertificateStorage = serverCertificateStorage;
            _synchronizationContext = synchronizationContext;
        }

        public bool CheckIfValid(CertificateInfo certificateValidationInfo)
        {
			bool result = false;
			var action = new Func<bool>(() => result = CheckIfValidImplementation(certificateValidationInfo));
			// Dialogs must be shown on the control's thread. Send blocks until the delegate has
			// run there, so result is filled in before it is returned.
			if (_ownerControl.InvokeRequired)
			{
				_synchronizationContext.Send(n => result = CheckIfValidImplementation(certificateValidationInfo), null);
			}
			else
			{
				result = action();
			}
			return result;
		}

		private bool CheckIfValidImplementation(CertificateInfo certificateValidationInfo)
        {
            if (certificateValidationInfo.Certificate == null)
            {
                // Cancel is the default button, so pressing Enter rejects a connection that offers
                // no certificate.
                return MessageBox.Show(_ownerControl,
									   Gui.Properties.Resources.CertificateInfoDialog_NoCertificate,
									   Gui.Properties.Resources.CertificateInfoDialog_Caption,
									   MessageBoxButtons.OKCancel,
									   MessageBoxIcon.Warning,
									   MessageBoxDefaultButton.Button2 )== DialogResult.OK;
            }

			if (CheckIsCertificateInstalled(certificateValidationInfo))
			{
				return true;
			}

			var dialogResult = DialogResult.None;
			using (var certificateAlertForm = new CertificateAlertForm(_serverAddress, certificateValidationInfo))
			{
				certificateAlertForm.StartPosition = FormStartPosition.CenterParent;
				dialogResult = certificateAlertForm.ShowDialog(_ownerControl);
				// Installing only follows an accepted dialog with the install option chosen; a
				// cancelled dialog never touches storage.
				if (dialogResult == DialogResult.OK && certificateAlertForm.NeedInstallCertificate)
				{
					InstallSertificate(certificateValidationInfo);
				}
			}
			return dialogResult == DialogResult.OK;
        }

		private bool CheckIsCertificateInstalled(CertificateInfo certificateValidationInfo)
		{
			try
			{
				// Any exception here counts as not installed, so the user is prompted instead of
				// the check failing.
				if (_serverCertificateStorage.IsInstalled(_serverAddress, certificateValidationInfo))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Program.Log.WriteMessage("Failed to check server certificate: " + ex, Logging.TraceLevel.Warning);	
			}
			return false;
		}

		private void InstallSertificate(CertificateInfo certificateValidationInfo)
		{
			try
			{
				_serverCertificateStorage.Install(_serverAddress, certificateValidationInfo);
			}
			catch (Exception ex)
			{
				Program.Log.WriteMessage("Failed to install server certificate: " + ex, Logging.TraceLevel.Warning);	
			}	
		}
    }
}
