/*
 * A modal dialog that warns the user about a failed TLS certificate check for a server and asks
 * whether to continue. The constructor stores the server address and validation result, and builds
 * the controls. When the form loads, OnFormLoad fills every text from resources and passes the
 * result to GetCertErrors, which turns each SSL policy flag and chain status flag into one
 * message. The messages are then shown together in one label. After the dialog closes, the caller
 * reads DialogResult (OK to continue, Cancel to abort) and NeedInstallCertificate for the checkbox
 * choice.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.CertificateValidation;

namespace EVVIVO.ObleTro.Gui.Certificates
{
    /// <summary>
    ///
    /// Formats of ids of resourses:
    /// CertificateInfoDialog_SingleCertErrorGroupBoxCaption
    /// CertificateInfoDialog_MultipleCertErrorsGroupBoxCaption
    /// CertificateInfoDialog_WarningPartialChain
    /// CertificateInfoDialog_WarningCtlErrors
    /// CertificateInfoDialog_WarningOfflineRevocation
    /// CertificateInfoDialog_WarningInvalidCertificate
    ///
    /// </summary>
    public class CertificateAlertForm : Form
    {
        private IContainer components = null;
        private Button _okButton;
        private Button _cancelButton;
        private CheckBox _installCertificate;
        private Button _viewCertificateButton;
        private Label _certificateWarningLabel;
        private Label _pressIgnoreToContinueLabel;
        private GroupBox _certErrorsGroupBox;
        private TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Only its Host is used: it goes into the error messages and the install prompt.
        /// </summary>
        private readonly System.Uri _serverAddress;
        /// <summary>
        /// Holds the certificate, its SSL policy errors and its chain status flags. The constructor
        /// guarantees that it and its Certificate are non-null.
        /// </summary>
        private readonly CertificateInfo CertificateValidationInfo;
        private TableLayoutPanel tableLayoutPanel2;
        private Label _installCertificateLabel;

        /// <summary>
        /// Initializes <see cref="CertificateAlertForm"/> dialog.
        /// </summary>
        /// <param name="serverAddress">Url of https, where validation with error happend.</param>
        /// <param name="certificateValidationInfo">Certificate validation result information</param>
        public CertificateAlertForm(System.Uri serverAddress, CertificateInfo certificateValidationInfo)
        {
            // This check runs before InitializeComponent, so a missing result or certificate fails
            // before any control is created. serverAddress is not checked here, but OnFormLoad
            // reads its Host.
            if (certificateValidationInfo == null || certificateValidationInfo.Certificate == null)
            {
                throw new System.ArgumentNullException("certificate");
            }
            _serverAddress = serverAddress;
            CertificateValidationInfo = certificateValidationInfo;
            InitializeComponent();
        }

        /// <summary>
        /// This value is meant to be read after the dialog closes. It is true only if the user
        /// ticked the checkbox or clicked its label.
        /// </summary>
        public bool NeedInstallCertificate { get { return _installCertificate.Checked; } }

        private void OnOkButtonClicked(object sender, System.EventArgs e)
        {
            // Setting DialogResult before Close lets the caller of ShowDialog tell continue (OK)
            // from abort (Cancel).
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCancelButtonClicked(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnFormLoad(object sender, System.EventArgs e)
        {
            this.Text = Properties.Resources.CertificateInfoDialog_Caption;  
            var errors = new List<string>();
            bool hasNonCertError = false;
            // A non-blank general warning is placed first in the list and flagged, so the caption
            // rule below does not count it as a certificate error.
            if (!string.IsNullOrEmpty(Properties.Resources.CertificateInfoDialog_Warning.Trim()))
            {
                errors.Add(Properties.Resources.CertificateInfoDialog_Warning);
                hasNonCertError = true;
            }

            // The boolean result is ignored. When there are no policy errors the list holds at
            // most the general warning, and the label may be empty.
            GetCertErrors(CertificateValidationInfo,  _serverAddress.Host, errors);

            // A blank line separates each message. For example, two messages become "A\r\n\r\nB".
            _certificateWarningLabel.Text = string.Join("\r\n\r\n", errors.ToArray());
            _viewCertificateButton.Text = Properties.Resources.CertificateInfoDialog_LinkText;
            _okButton.Text = Properties.Resources.CertificateInfoDialog_OkButton;
            _cancelButton.Text = Properties.Resources.CertificateInfoDialog_CancelButton;
            // The checkbox itself has no text. Its wording lives in _installCertificateLabel
            // beside it, which can wrap within its maximum width.
            _installCertificate.Text = string.Empty;
            _installCertificateLabel.Text = string.Format(Properties.Resources.CertificateInfoDialog_InstallCertificate, _serverAddress.Host);
            _pressIgnoreToContinueLabel.Text = Properties.Resources.CertificateInfoDialog_PressIgnoreToContinue;
            // Picks the plural caption when more than one certificate message exists. For example,
            // with the general warning plus two chain messages, the count is 3 and the threshold
            // is 2, so the plural caption is used. With the warning plus one message, the count is
            // 2, which is not greater than 2, so the singular caption is used.
            _certErrorsGroupBox.Text = errors.Count > (hasNonCertError ? 2 : 1) ? Properties.Resources.CertificateInfoDialog_MultipleCertErrorsGroupBoxCaption : Properties.Resources.CertificateInfoDialog_SingleCertErrorGroupBoxCaption;
        }

        private void viewCertificateButton_Click(object sender, System.EventArgs e)
        {
            // Opens the standard Windows certificate viewer for the received certificate.
            X509Certificate2UI.DisplayCertificate(CertificateValidationInfo.Certificate);
        }

        /// <summary>
        /// Returns the first CN value in the distinguished name. The value may start the string or
        /// follow a space or comma, and it ends at the next comma. For example, "CN=host.local,
        /// O=Org" gives "host.local".
        /// </summary>
        private static string GetCN(X500DistinguishedName dn)
        {
            var regex = new Regex("(^|[ ,])CN=([^,]*)");
            var match = regex.Match(dn.Name);
            if (match != null)
            {
                // Regex.Match returns an unsuccessful Match rather than null, so a subject with no
                // CN gives an empty string here.
                return match.Groups[2].Value;
            }

            return null;
        }

        /// <summary>
        /// Returns false and adds nothing when there are no policy errors. Otherwise it appends one
        /// message per recognised flag, in the order of the checks below, and returns true. Each
        /// message is formatted with the host and the certificate's CN.
        /// </summary>
        private static bool GetCertErrors(CertificateInfo certificateValidationInfo, string host, IList<string> errors)
        {
            if (certificateValidationInfo.SslPolicyErrors == SslPolicyErrors.None)
            {
                return false; // No certificate error exists.
            }

            SslPolicyErrors policyError = certificateValidationInfo.SslPolicyErrors;
            string commonName = GetCN(certificateValidationInfo.Certificate.SubjectName);
            if ((policyError & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            {
                errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_NoCertificate, host, commonName));
            }
            if ((policyError & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningNameMismatch, host, commonName));
            }
            if ((policyError & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {       
                // Only looked at when the policy reports chain errors. The flags are tested one by
                // one because several can be set at once.
                var chainStatus = certificateValidationInfo.IntegratedChainStatusFlags;
                // Collects the bits that have already produced a message, so that any bits left
                // over can be detected at the end.
                var recognizedChainStatus = X509ChainStatusFlags.NoError;
                if ((chainStatus & X509ChainStatusFlags.NotTimeValid) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.NotTimeValid;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningNotTimeValid, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.NotTimeNested) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.NotTimeNested;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningNotTimeNested, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.Revoked) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.Revoked;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningRevoked, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.NotSignatureValid) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.NotSignatureValid;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningNotSignatureValid, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.NotValidForUsage) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.NotValidForUsage;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningNotValidForUsage, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.UntrustedRoot) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.UntrustedRoot;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningUntrustedRoot, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.RevocationStatusUnknown) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.RevocationStatusUnknown;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningRevocationStatusUnknown, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.PartialChain) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.PartialChain;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningPartialChain, host, commonName));
                }
                if ((chainStatus & (X509ChainStatusFlags.CtlNotTimeValid | X509ChainStatusFlags.CtlNotSignatureValid | X509ChainStatusFlags.CtlNotValidForUsage)) != 0)
                {
                    // All three CTL flags are marked as recognised at once, because a single
                    // message covers any combination of them.
                    recognizedChainStatus |= X509ChainStatusFlags.CtlNotTimeValid | X509ChainStatusFlags.CtlNotSignatureValid | X509ChainStatusFlags.CtlNotValidForUsage;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningCtlErrors, host, commonName));
                }
                if ((chainStatus & X509ChainStatusFlags.OfflineRevocation) != 0)
                {
                    recognizedChainStatus |= X509ChainStatusFlags.OfflineRevocation;
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningOfflineRevocation, host, commonName));
                }

                // Any chain flag not handled above adds one generic message. For example,
                // UntrustedRoot | Cyclic gives the untrusted-root message plus this generic one.
                if ((chainStatus & ~recognizedChainStatus) != 0)
                {
                    errors.Add(string.Format(Properties.Resources.CertificateInfoDialog_WarningInvalidCertificate, host, commonName));
                }
            }

            return true;
        }

        /// <summary>
        /// Clicking the text label toggles the checkbox and moves focus to it, so the label behaves
        /// as the checkbox's caption.
        /// </summary>
        private void _installCertificateLabel_Click(object sender, System.EventArgs e)
        {
            _installCertificate.Focus();
            _installCertificate.Checked = !_installCertificate.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a three-column grid whose first column stretches. Row 0 holds the error group box
        /// across all columns, row 1 the continue prompt, row 2 the view button and then OK and
        /// Cancel, and row 3 the checkbox and its label. The Russian texts set here are replaced
        /// from resources in OnFormLoad. Cancel has TabIndex 0.
        /// </summary>
        private void InitializeComponent()
        {
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._installCertificate = new System.Windows.Forms.CheckBox();
            this._viewCertificateButton = new System.Windows.Forms.Button();
            this._certificateWarningLabel = new System.Windows.Forms.Label();
            this._pressIgnoreToContinueLabel = new System.Windows.Forms.Label();
            this._certErrorsGroupBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._installCertificateLabel = new System.Windows.Forms.Label();
            this._certErrorsGroupBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            this._okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._okButton.AutoSize = true;
            this._okButton.Location = new System.Drawing.Point(391, 110);
            this._okButton.MinimumSize = new System.Drawing.Size(0, 28);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(88, 28);
            this._okButton.TabIndex = 1;
            this._okButton.Text = "Продолжить";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.OnOkButtonClicked);
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._cancelButton.AutoSize = true;
            this._cancelButton.Location = new System.Drawing.Point(485, 110);
            this._cancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this._cancelButton.MinimumSize = new System.Drawing.Size(0, 28);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(88, 28);
            this._cancelButton.TabIndex = 0;
            this._cancelButton.Text = "Отмена";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.OnCancelButtonClicked);
            // 
            // _installCertificate
            // 
            this._installCertificate.AutoSize = true;
            this._installCertificate.Location = new System.Drawing.Point(7, 3);
            this._installCertificate.Margin = new System.Windows.Forms.Padding(7, 3, 0, 3);
            this._installCertificate.Name = "_installCertificate";
            this._installCertificate.Size = new System.Drawing.Size(15, 14);
            this._installCertificate.TabIndex = 4;
            this._installCertificate.UseVisualStyleBackColor = true;
            // 
            // _viewCertificateButton
            // 
            this._viewCertificateButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._viewCertificateButton.AutoSize = true;
            this._viewCertificateButton.Location = new System.Drawing.Point(12, 110);
            this._viewCertificateButton.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this._viewCertificateButton.MinimumSize = new System.Drawing.Size(0, 28);
            this._viewCertificateButton.Name = "_viewCertificateButton";
            this._viewCertificateButton.Size = new System.Drawing.Size(205, 28);
            this._viewCertificateButton.TabIndex = 5;
            this._viewCertificateButton.Text = "Посмотреть полученный сертификат";
            this._viewCertificateButton.UseVisualStyleBackColor = true;
            this._viewCertificateButton.Click += new System.EventHandler(this.viewCertificateButton_Click);
            // 
            // _certificateWarningLabel
            // 
            this._certificateWarningLabel.AutoSize = true;
            this._certificateWarningLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._certificateWarningLabel.Location = new System.Drawing.Point(3, 16);
            this._certificateWarningLabel.MaximumSize = new System.Drawing.Size(585, 0);
            this._certificateWarningLabel.Name = "_certificateWarningLabel";
            this._certificateWarningLabel.Padding = new System.Windows.Forms.Padding(9);
            this._certificateWarningLabel.Size = new System.Drawing.Size(197, 31);
            this._certificateWarningLabel.TabIndex = 6;
            this._certificateWarningLabel.Text = "werfwefqwert wertwertwetr we trwetr\r\n";
            // 
            // _pressIgnoreToContinueLabel
            // 
            this._pressIgnoreToContinueLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._pressIgnoreToContinueLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this._pressIgnoreToContinueLabel, 3);
            this._pressIgnoreToContinueLabel.Location = new System.Drawing.Point(12, 81);
            this._pressIgnoreToContinueLabel.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this._pressIgnoreToContinueLabel.MaximumSize = new System.Drawing.Size(590, 0);
            this._pressIgnoreToContinueLabel.Name = "_pressIgnoreToContinueLabel";
            this._pressIgnoreToContinueLabel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this._pressIgnoreToContinueLabel.Size = new System.Drawing.Size(550, 23);
            this._pressIgnoreToContinueLabel.TabIndex = 7;
            this._pressIgnoreToContinueLabel.Text = "Нажмите на кнопку \"Игнорировать\", чтобы продолжить подключение, используя получен" +
    "ный сертификат.";
            // 
            // _certErrorsGroupBox
            // 
            this._certErrorsGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._certErrorsGroupBox.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this._certErrorsGroupBox, 3);
            this._certErrorsGroupBox.Controls.Add(this._certificateWarningLabel);
            this._certErrorsGroupBox.Location = new System.Drawing.Point(9, 9);
            this._certErrorsGroupBox.MinimumSize = new System.Drawing.Size(0, 50);
            this._certErrorsGroupBox.Name = "_certErrorsGroupBox";
            this._certErrorsGroupBox.Size = new System.Drawing.Size(567, 50);
            this._certErrorsGroupBox.TabIndex = 8;
            this._certErrorsGroupBox.TabStop = false;
            this._certErrorsGroupBox.Text = "Ошибки сертификата";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this._certErrorsGroupBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._viewCertificateButton, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._cancelButton, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this._okButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._pressIgnoreToContinueLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(6);
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(585, 182);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 3);
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this._installCertificate, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._installCertificateLabel, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(9, 144);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(567, 29);
            this.tableLayoutPanel2.TabIndex = 9;
            // 
            // _installCertificateLabel
            // 
            this._installCertificateLabel.AutoSize = true;
            this._installCertificateLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._installCertificateLabel.Location = new System.Drawing.Point(25, 3);
            this._installCertificateLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this._installCertificateLabel.MaximumSize = new System.Drawing.Size(560, 0);
            this._installCertificateLabel.Name = "_installCertificateLabel";
            this._installCertificateLabel.Size = new System.Drawing.Size(559, 26);
            this._installCertificateLabel.TabIndex = 5;
            this._installCertificateLabel.Text = "Установить сертификат и не показывать предупреждение для этого сервера. Установит" +
    "ь сертификат и не показывать предупреждение для этого сервера";
            this._installCertificateLabel.Click += new System.EventHandler(this._installCertificateLabel_Click);
            // 
            // CertificateAlertForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(585, 182);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateAlertForm";
            this.Text = "Информация о сертификате";
            this.Load += new System.EventHandler(this.OnFormLoad);
            this._certErrorsGroupBox.ResumeLayout(false);
            this._certErrorsGroupBox.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
