namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class ConnectControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private TextBox _passwordInput;
        private TextBox _usernameInput;
        private TextBox _addrInput;
        private Label _passwordLabel;
        private Label _usernameAddress;
        private Label _serviceAddrLabel;
        private BackgroundWorker _backgroundWorker;
        private TableLayoutPanel _errorLayout;
        private PictureBox _warningPicture;
        private Label _errorText;
        private Label _explanation;
        private TableLayoutPanel tableLayoutPanel1;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectControl));
            this._backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this._explanation = new System.Windows.Forms.Label();
            this._errorLayout = new System.Windows.Forms.TableLayoutPanel();
            this._warningPicture = new System.Windows.Forms.PictureBox();
            this._errorText = new System.Windows.Forms.Label();
            this._passwordInput = new System.Windows.Forms.TextBox();
            this._usernameInput = new System.Windows.Forms.TextBox();
            this._addrInput = new System.Windows.Forms.TextBox();
            this._passwordLabel = new System.Windows.Forms.Label();
            this._usernameAddress = new System.Windows.Forms.Label();
            this._serviceAddrLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._errorLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _backgroundWorker
            // 
            this._backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorkerDoWork);
            this._backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorkerCompleted);
            // 
            // _explanation
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._explanation, 2);
            resources.ApplyResources(this._explanation, "_explanation");
            this._explanation.Name = "_explanation";
            // 
            // _errorLayout
            // 
            resources.ApplyResources(this._errorLayout, "_errorLayout");
            this._errorLayout.Controls.Add(this._warningPicture, 0, 0);
            this._errorLayout.Controls.Add(this._errorText, 1, 0);
            this._errorLayout.Name = "_errorLayout";
            // 
            // _warningPicture
            // 
            resources.ApplyResources(this._warningPicture, "_warningPicture");
            this._warningPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            this._warningPicture.Name = "_warningPicture";
            this._warningPicture.TabStop = false;
            // 
            // _errorText
            // 
            resources.ApplyResources(this._errorText, "_errorText");
            this._errorText.Name = "_errorText";
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.LoginDataChanged);
            // 
            // _usernameInput
            // 
            resources.ApplyResources(this._usernameInput, "_usernameInput");
            this._usernameInput.Name = "_usernameInput";
            this._usernameInput.TextChanged += new System.EventHandler(this.LoginDataChanged);
            // 
            // _addrInput
            // 
            resources.ApplyResources(this._addrInput, "_addrInput");
            this._addrInput.Name = "_addrInput";
            this._addrInput.TextChanged += new System.EventHandler(this.LoginDataChanged);
            // 
            // _passwordLabel
            // 
            resources.ApplyResources(this._passwordLabel, "_passwordLabel");
            this._passwordLabel.Name = "_passwordLabel";
            // 
            // _usernameAddress
            // 
            resources.ApplyResources(this._usernameAddress, "_usernameAddress");
            this._usernameAddress.Name = "_usernameAddress";
            // 
            // _serviceAddrLabel
            // 
            resources.ApplyResources(this._serviceAddrLabel, "_serviceAddrLabel");
            this._serviceAddrLabel.Name = "_serviceAddrLabel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._errorLayout, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this._passwordInput, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this._explanation, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._usernameInput, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this._serviceAddrLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._addrInput, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._usernameAddress, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._passwordLabel, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ConnectControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ConnectControl";
            this.Load += new System.EventHandler(this.ConnectControlLoad);
            this.ParentChanged += new System.EventHandler(this.ConnectControlParentChanged);
            this._errorLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
