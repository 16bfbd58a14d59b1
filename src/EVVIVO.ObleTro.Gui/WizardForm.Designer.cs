using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui
{
    public partial class WizardForm
    {
        private System.ComponentModel.IContainer components;
        private Panel _headerPanel;
        private Label _headerLabel;
        private Label _instructionsLabel;
        private Panel _contentPanel;
        private TableLayoutPanel _buttonsLayout;
        private PictureBox _loader;
        private Button _backButton;
        private Button _nextButton;
        private Button _cancelButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
            this._headerPanel = new System.Windows.Forms.Panel();
            this._headerLabel = new System.Windows.Forms.Label();
            this._instructionsLabel = new System.Windows.Forms.Label();
            this._contentPanel = new System.Windows.Forms.Panel();
            this._buttonsLayout = new System.Windows.Forms.TableLayoutPanel();
            this._loader = new System.Windows.Forms.PictureBox();
            this._backButton = new System.Windows.Forms.Button();
            this._nextButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._headerPanel.SuspendLayout();
            this._buttonsLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._loader)).BeginInit();
            this.SuspendLayout();
            // 
            // _headerPanel
            // 
            resources.ApplyResources(this._headerPanel, "_headerPanel");
            this._headerPanel.Controls.Add(this._instructionsLabel);
            this._headerPanel.Controls.Add(this._headerLabel);
            this._headerPanel.Name = "_headerPanel";
            // 
            // _headerLabel
            // 
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._headerLabel.BackColor = System.Drawing.Color.Transparent;
            this._headerLabel.Name = "_headerLabel";
            // 
            // _instructionsLabel
            // 
            resources.ApplyResources(this._instructionsLabel, "_instructionsLabel");
            this._instructionsLabel.BackColor = System.Drawing.Color.Transparent;
            this._instructionsLabel.Name = "_instructionsLabel";
            // 
            // _contentPanel
            // 
            resources.ApplyResources(this._contentPanel, "_contentPanel");
            this._contentPanel.Name = "_contentPanel";
            // 
            // _buttonsLayout
            // 
            resources.ApplyResources(this._buttonsLayout, "_buttonsLayout");
            this._buttonsLayout.Controls.Add(this._loader, 0, 0);
            this._buttonsLayout.Controls.Add(this._backButton, 1, 0);
            this._buttonsLayout.Controls.Add(this._nextButton, 2, 0);
            this._buttonsLayout.Controls.Add(this._cancelButton, 3, 0);
            this._buttonsLayout.Name = "_buttonsLayout";
            // 
            // _loader
            // 
            resources.ApplyResources(this._loader, "_loader");
            this._loader.Name = "_loader";
            this._loader.TabStop = false;
            // 
            // _backButton
            // 
            resources.ApplyResources(this._backButton, "_backButton");
            this._backButton.Name = "_backButton";
            this._backButton.UseVisualStyleBackColor = true;
            this._backButton.Click += new System.EventHandler(this.OnBackClick);
            // 
            // _nextButton
            // 
            resources.ApplyResources(this._nextButton, "_nextButton");
            this._nextButton.Name = "_nextButton";
            this._nextButton.UseVisualStyleBackColor = true;
            this._nextButton.Click += new System.EventHandler(this.OnNextClick);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // WizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this._nextButton;
            this.Controls.Add(this._contentPanel);
            this.Controls.Add(this._buttonsLayout);
            this.Controls.Add(this._headerPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "WizardForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this._headerPanel.ResumeLayout(false);
            this._buttonsLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._loader)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
