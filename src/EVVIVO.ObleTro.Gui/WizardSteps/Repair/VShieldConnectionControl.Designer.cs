namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    partial class VShieldConnectionControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VShieldConnectionControl));
            this._layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._headerLabel = new System.Windows.Forms.Label();
            this._ipLabel = new System.Windows.Forms.Label();
            this._loginLabel = new System.Windows.Forms.Label();
            this._passwordLabel = new System.Windows.Forms.Label();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._ipInput = new System.Windows.Forms.TextBox();
            this._loginInput = new System.Windows.Forms.TextBox();
            this._passwordInput = new System.Windows.Forms.TextBox();
            this._layoutPanel.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _layoutPanel
            // 
            resources.ApplyResources(this._layoutPanel, "_layoutPanel");
            this._layoutPanel.Controls.Add(this._headerLabel, 0, 0);
            this._layoutPanel.Controls.Add(this._ipLabel, 0, 1);
            this._layoutPanel.Controls.Add(this._loginLabel, 0, 2);
            this._layoutPanel.Controls.Add(this._passwordLabel, 0, 3);
            this._layoutPanel.Controls.Add(this._errorPanel, 1, 4);
            this._layoutPanel.Controls.Add(this._ipInput, 1, 1);
            this._layoutPanel.Controls.Add(this._loginInput, 1, 2);
            this._layoutPanel.Controls.Add(this._passwordInput, 1, 3);
            this._layoutPanel.Name = "_layoutPanel";
            // 
            // _headerLabel
            // 
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._layoutPanel.SetColumnSpan(this._headerLabel, 2);
            this._headerLabel.Name = "_headerLabel";
            // 
            // _ipLabel
            // 
            resources.ApplyResources(this._ipLabel, "_ipLabel");
            this._ipLabel.Name = "_ipLabel";
            // 
            // _loginLabel
            // 
            resources.ApplyResources(this._loginLabel, "_loginLabel");
            this._loginLabel.Name = "_loginLabel";
            // 
            // _passwordLabel
            // 
            resources.ApplyResources(this._passwordLabel, "_passwordLabel");
            this._passwordLabel.Name = "_passwordLabel";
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
            this._errorPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(this._errorMessage, "_errorMessage");
            this._errorMessage.Name = "_errorMessage";
            // 
            // _ipInput
            // 
            resources.ApplyResources(this._ipInput, "_ipInput");
            this._ipInput.Name = "_ipInput";
            this._ipInput.TextChanged += new System.EventHandler(this.InputTextChanged);
            // 
            // _loginInput
            // 
            resources.ApplyResources(this._loginInput, "_loginInput");
            this._loginInput.Name = "_loginInput";
            this._loginInput.TextChanged += new System.EventHandler(this.InputTextChanged);
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.InputTextChanged);
            // 
            // VShieldConnectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._layoutPanel);
            this.Name = "VShieldConnectionControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._layoutPanel.ResumeLayout(false);
            this._layoutPanel.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel _layoutPanel;
        private System.Windows.Forms.Label _headerLabel;
        private System.Windows.Forms.Label _ipLabel;
        private System.Windows.Forms.Label _loginLabel;
        private System.Windows.Forms.Label _passwordLabel;
        private System.Windows.Forms.TableLayoutPanel _errorPanel;
        private System.Windows.Forms.PictureBox _errorPicture;
        private System.Windows.Forms.Label _errorMessage;
        private System.Windows.Forms.TextBox _ipInput;
        private System.Windows.Forms.TextBox _loginInput;
        private System.Windows.Forms.TextBox _passwordInput;
    }
}
