/*
 * Asks for the URL of a network extension OVF descriptor, checks it locally, then downloads and
 * vets it on a background thread. HandleInputImpl checks the syntax, scheme and extension and
 * stores the normalized URL in _ovfUrl. AnalyzeOvfUrlAsync locks the inputs and starts a
 * BackgroundWorker whose OnDoWork parses the descriptor, checks product, version and beta/release
 * match, and looks for a sibling .cert file. OnWorkerCompleted restores the inputs and shows
 * either an error or the product info. It completes the step only when the run came from
 * ExecuteAsync rather than the Check button.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Globalization;
   using System.Net;
   using System.Security.Cryptography.X509Certificates;
   using System.Text;
   using System.Threading;
   using System.Windows.Forms;

   using EVVIVO.ObleTro.Common.ErrorHandling;
   using EVVIVO.ObleTro.Deployment;
   using EVVIVO.ObleTro.Gui.Logging;
   using EVVIVO.ObleTro.Gui.Properties;
   using EVVIVO.ObleTro.HostsSecurity;

   public class OvfUrlControl : WizardStepControl
   {
      private const string OvfFileExtension = ".ovf";
      private const string CertFileExtension = ".cert";
      /// <summary>
      /// Only major and minor are compared, so any 3.1.x.y image is accepted while 3.2 or 4.1 is
      /// rejected.
      /// </summary>
      private static readonly Version SupportedVersion = new Version(3, 1);

      /// <summary>
      /// Normalized absolute URL set by HandleInputImpl and read on the worker thread, including by
      /// TryGetCertificatePublisher.
      /// </summary>
      private string _ovfUrl;

      public OvfUrlControl(StepsCommunicationObject communication, WizardStepControl previousStep)
         : base(communication, previousStep)
      {
         this.InitializeComponent();
         this.NextStep = new EulaControl(communication, this);
      }

      public override string Instructions
      {
         get { return Resources.OvfFileSubheader; }
      }

      protected override TableLayoutPanel ErrorPanel
      {
         get { return this._errorPanel; }
      }

      /// <summary>
      /// Uses _ovfUrl from the last successful HandleInput rather than rereading the text box, and
      /// completes the step on success, unlike the Check button path.
      /// </summary>
      public override void ExecuteAsync()
      {
         const bool completeStepOnSuccess = true;
         this.AnalyzeOvfUrlAsync(completeStepOnSuccess);
      }

      public override bool HandleInput()
      {
         return this.HandleInputImpl();
      }

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);

         // The box is prefilled from OvfUrlBefore, while the worker writes its result to
         // OvfUrlAfter.
         var uri = CommunicationObject.NetExtConfig.OvfUrlBefore;
         if (uri != null)
         {
            this._ovfUrlTextBox.Text = uri;
         }
      }

      private bool HandleInputImpl()
      {
         var uriString = this._ovfUrlTextBox.Text;
         if (Utils.IsNullOrWhitespace(uriString))
         {
            this.DisplayErrorHideInfo(Messages.MustSpecifyValue);
            return false;
         }

         // IsWellFormedUriString rejects relative paths and unescaped characters such as spaces,
         // so such input fails here before the Uri constructor runs.
         if (!Uri.IsWellFormedUriString(uriString, UriKind.Absolute))
         {
            this.DisplayErrorHideInfo(Messages.InvalidUriFormat);
            return false;
         }

         var uri = new Uri(uriString);
         if (!IsValidUriScheme(uri))
         {
            this.DisplayErrorHideInfo(string.Format(Messages.InvalidUriSchemeTemplate, "HTTP, HTTPS"));
            return false;
         }

         if (!IsValidFileType(uri))
         {
            this.DisplayErrorHideInfo(Messages.OvfFileExtensionExpected);
            return false;
         }

         // AbsoluteUri is the canonical form (an upper-case host comes back lower-cased), and this
         // is the form the worker downloads and derives the certificate URL from.
         this._ovfUrl = uri.AbsoluteUri;
         return true;
      }

      private void AnalyzeOvfUrlAsync(bool completeStepOnSuccess)
      {
         this.RaiseLongLoadStarted();
         // Only Cancel stays enabled while the worker runs; OnWorkerCompleted re-enables the
         // inputs, and its outcome decides navigation.
         this.RaiseNavigationEvent(next: false, back: false, cancel: true);

         this._checkUrlButton.Enabled = false;
         this._ovfUrlTextBox.Enabled = false;

         var worker = new BackgroundWorker();
         worker.DoWork += this.OnDoWork;
         worker.RunWorkerCompleted += this.OnWorkerCompleted;
         // The flag travels as the worker argument and returns inside WorkerResult, so one
         // completion handler serves both the Check button and ExecuteAsync.
         worker.RunWorkerAsync(completeStepOnSuccess);
      }

      private void OnParentChanged(object sender, EventArgs e)
      {
         if (this.Parent == null)
         {
            return;
         }

         this.ClearErrors();
      }

      private void OnDoWork(object sender, DoWorkEventArgs e)
      {
         // Sets the pool thread's UI culture from Program.Language so that resources looked up on
         // this thread match the chosen language.
         Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);
         var result = new WorkerResult
                         {
                            CompleteStepOnSuccess = (bool)e.Argument
                         };

         // Download, parse and version-format failures are not caught here; BackgroundWorker hands
         // them to OnWorkerCompleted as e.Error.
         var ovfContent = DownloadFile(this._ovfUrl);

         // Assume that NetExt is on the same vCenter as the SVM so we may use the same service.
         var vcConnection = this.CommunicationObject.VCenter;
         var importer = new VmImporter(
            vcConnection.Service,
            vcConnection.ServiceContent,
            ovfContent,
            vcConnection.Locale);

         var ovfDescriptor = importer.ParseDescription();

         // Each rejection returns early with only ErrorMessage set, leaving CommunicationObject
         // unchanged.
         if (ovfDescriptor.productInfo == null)
         {
            Program.Log.WriteMessage("OVF file: " + this._ovfUrl + " has no productInfo", TraceLevel.Error);
            result.ErrorMessage = Messages.NotSupportedOvaImage;
            e.Result = result;
            return;
         }

         if (!ProductSecurityChecker.IsNetExtProductInfo(ovfDescriptor.productInfo))
         {
            result.ErrorMessage = Messages.NotSupportedOvaImage;
            e.Result = result;
            return;
         }

         var ovfImageVersion = new Version(ovfDescriptor.productInfo.version);
         if (ovfImageVersion.Major != SupportedVersion.Major || ovfImageVersion.Minor != SupportedVersion.Minor)
         {
            result.ErrorMessage = Messages.UnsupportedImageVersion;
            e.Result = result;
            return;
         }

         // Image and application must agree: a beta image needs a beta build, and a release image
         // needs a release build.
         if (ProductSecurityChecker.IsBetaProductInfo(ovfDescriptor.productInfo))
         {
            if (!Program.IsBeta)
            {
               result.ErrorMessage = Messages.BetaProductImageIsNotSupportedInRelease;
               e.Result = result;
               return;
            }
         }
         else if (Program.IsBeta)
         {
            result.ErrorMessage = Messages.ReleaseProductImageIsNotSupportedInBeta;
            e.Result = result;
            return;
         }

         // Certificate location is based on OVF location, so they can be analyzed together.
         string certificatePublisher;
         // A missing certificate only leaves Publisher null, while other download errors propagate
         // as the worker's error.
         if (TryGetCertificatePublisher(this._ovfUrl, out certificatePublisher))
         {
            result.Publisher = certificatePublisher;
         }

         // CommunicationObject is written from the worker thread, and only after every check has
         // passed.
         var currentConfig = this.CommunicationObject.NetExtConfig ?? new NetExtConfig();
         currentConfig.OvfUrlAfter = this._ovfUrl;
         this.CommunicationObject.OvfParsed = ovfDescriptor;
         this.CommunicationObject.NetExtConfig = currentConfig;

         e.Result = result;
      }

      /// <summary>
      /// Grouped displayed values for async download.
      /// </summary>
      private sealed class WorkerResult
      {
         public bool CompleteStepOnSuccess { get; set; }

         public string Publisher { get; set; }

         public string ErrorMessage { get; set; }
      }

      /// <summary>
      /// Inputs are re-enabled before any branch, so they are usable after success, rejection or
      /// exception alike.
      /// </summary>
      protected void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         this._checkUrlButton.Enabled = true;
         this._ovfUrlTextBox.Enabled = true;
         this.RaiseLongLoadEnded();

         if (e.Error != null)
         {
            this.DisplayErrorHideInfo(e.Error);
            return;
         }

         // e.Result is read only after e.Error was found null, because reading Result after a
         // worker exception rethrows that exception.
         var result = (WorkerResult)e.Result;
         if (result.ErrorMessage != null)
         {
            this.DisplayErrorHideInfo(result.ErrorMessage);
            return;
         }

         // A null Publisher, from a missing or unverified certificate, is shown as the
         // no-certificate text.
         this.DisplayProductInfo(result.Publisher ?? Resources.NoCertificatePresent);

         this.RaiseNavigationEvent(next: true, back: true, cancel: true);

         if (result.CompleteStepOnSuccess)
         {
            this.RaiseCompleteEvent(new List<string>());
         }
      }

      /// <summary>
      /// Decodes the whole body as UTF-8, whatever encoding the server declares.
      /// </summary>
      private static string DownloadFile(string url)
      {
         using (var client = new WebClient())
         {
            byte[] raw = client.DownloadData(url);
            return Encoding.UTF8.GetString(raw);
         }
      }

      /// <summary>
      /// Any edit clears the error and re-enables the Back button that a failed check disabled.
      /// </summary>
      private void OnTextChanged(object sender, EventArgs e)
      {
         this.ClearErrors();
         this.RaiseNavigationEvent(next: true, back: true, cancel: true);
      }

      /// <summary>
      /// Validates first so the worker never starts with a stale or invalid _ovfUrl; a successful
      /// check leaves the step incomplete.
      /// </summary>
      private void OnCheckUrlClicked(object sender, EventArgs e)
      {
         if (this.HandleInputImpl())
         {
            const bool completeStepOnSuccess = false;
            this.AnalyzeOvfUrlAsync(completeStepOnSuccess);
         }
      }

      private void DisplayProductInfo(string publisher)
      {
         this._errorPanel.Visible = false;
         this._productInfoTable.SetProductInfo(
            this.CommunicationObject.OvfParsed,
            publisher,
            ProductComponent.NetworkProtection);

         this._productInfoTable.Visible = true;
      }

      private void DisplayErrorHideInfo(string errorMessage)
      {
         this._productInfoTable.Visible = false;
         this.DisplayError(errorMessage);
         this.RaiseNavigationEvent(next: true, back: false, cancel: true);
      }

      private void DisplayErrorHideInfo(Exception error)
      {
         this._productInfoTable.Visible = false;
         this.DisplayError(error);
         this.RaiseNavigationEvent(next: true, back: false, cancel: true);
      }

      private static bool IsValidUriScheme(Uri uri)
      {
         return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
      }

      private static bool IsValidFileType(Uri uri)
      {
         return uri.ToString().EndsWith(OvfFileExtension);
      }

      // Assume OVF image & certificate are in the same directory.
      private static bool TryGetCertificatePublisher(string uri, out string publisher)
      {
         publisher = null;
         Invariant.IsTrue(IsValidFileType(new Uri(uri)), "URI points to invalid file type.");
         var certUri = uri.Substring(0, uri.Length - OvfFileExtension.Length) + CertFileExtension;
         string cert;
         if (!TryDownloadFile(certUri, out cert))
         {
            return false;
         }

         // Turns the downloaded text back into bytes for X509Certificate2; a blob it cannot parse
         // throws and surfaces as the worker's error.
         var certBlob = Encoding.UTF8.GetBytes(cert);
         var certInstance = new X509Certificate2(certBlob);

         // Only a certificate whose chain this machine trusts names the publisher.
         publisher = certInstance.Verify() ? certInstance.GetNameInfo(X509NameType.SimpleName, forIssuer: false) : null;
         return publisher != null;
      }

      /// <summary>
      /// Only HTTP 404 becomes false; timeouts, name-resolution failures and other status codes are
      /// rethrown.
      /// </summary>
      private static bool TryDownloadFile(string uri, out string fileContents)
      {
         try
         {
            fileContents = DownloadFile(uri);
            return true;
         }
         catch (WebException e)
         {
            if (IsHttpNotFoundError(e))
            {
               fileContents = null;
               return false;
            }

            throw;
         }
      }

      private static bool IsHttpNotFoundError(WebException e)
      {
         // Only protocol errors carry a server response, and the cast to HttpWebResponse relies on
         // the HTTP/HTTPS scheme check in HandleInputImpl.
         if (e.Status == WebExceptionStatus.ProtocolError && e.Response != null)
         {
            var resp = (HttpWebResponse)e.Response;
            return resp.StatusCode == HttpStatusCode.NotFound;
         }

         return false;
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the controls with the error icon and label in columns 0 and 1 of the error panel's
      /// row 0, and wires the text, click and parent-changed handlers.
      /// </summary>
      private void InitializeComponent()
      {
         var resources = new ComponentResourceManager(typeof(OvfUrlControl));
         this._errorPanel = new TableLayoutPanel();
         this._errorPicture = new PictureBox();
         this._errorMessage = new Label();
         this._checkUrlButton = new Button();
         this._ovfUrlTextBox = new TextBox();
         this._ovfFileUrlPrompt = new Label();
         this._productInfoTable = new ProductInfoTable();
         this._errorPanel.SuspendLayout();
         ((ISupportInitialize)(this._errorPicture)).BeginInit();
         this.SuspendLayout();
         // 
         // _errorPanel
         // 
         resources.ApplyResources(this._errorPanel, "_errorPanel");
         this._errorPanel.Controls.Add(this._errorPicture, 0, 0);
         this._errorPanel.Controls.Add(this._errorMessage, 1, 0);
         this._errorPanel.Name = "_errorPanel";
         // 
         // _errorPicture
         // 
         this._errorPicture.Image = Resources.IconWarning;
         resources.ApplyResources(this._errorPicture, "_errorPicture");
         this._errorPicture.Name = "_errorPicture";
         this._errorPicture.TabStop = false;
         // 
         // _errorMessage
         // 
         resources.ApplyResources(this._errorMessage, "_errorMessage");
         this._errorMessage.Name = "_errorMessage";
         // 
         // _checkUrlButton
         // 
         resources.ApplyResources(this._checkUrlButton, "_checkUrlButton");
         this._checkUrlButton.Name = "_checkUrlButton";
         this._checkUrlButton.UseVisualStyleBackColor = true;
         this._checkUrlButton.Click += this.OnCheckUrlClicked;
         // 
         // _ovfUrlTextBox
         // 
         resources.ApplyResources(this._ovfUrlTextBox, "_ovfUrlTextBox");
         this._ovfUrlTextBox.Name = "_ovfUrlTextBox";
         this._ovfUrlTextBox.TextChanged += this.OnTextChanged;
         // 
         // _ovfFileUrlPrompt
         // 
         resources.ApplyResources(this._ovfFileUrlPrompt, "_ovfFileUrlPrompt");
         this._ovfFileUrlPrompt.Name = "_ovfFileUrlPrompt";
         // 
         // _productInfoTable
         // 
         resources.ApplyResources(this._productInfoTable, "_productInfoTable");
         this._productInfoTable.Name = "_productInfoTable";
         // 
         // OvfUrlControl
         // 
         this.Controls.Add(this._productInfoTable);
         this.Controls.Add(this._errorPanel);
         this.Controls.Add(this._checkUrlButton);
         this.Controls.Add(this._ovfUrlTextBox);
         this.Controls.Add(this._ovfFileUrlPrompt);
         this.Name = "OvfUrlControl";
         resources.ApplyResources(this, "$this");
         this.ParentChanged += this.OnParentChanged;
         this._errorPanel.ResumeLayout(false);
         this._errorPanel.PerformLayout();
         ((ISupportInitialize)(this._errorPicture)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      private Label _ovfFileUrlPrompt;

      private TextBox _ovfUrlTextBox;

      private Button _checkUrlButton;

      private TableLayoutPanel _errorPanel;

      private PictureBox _errorPicture;

      private Label _errorMessage;

      private ProductInfoTable _productInfoTable;

      private IContainer components;
   }
}
