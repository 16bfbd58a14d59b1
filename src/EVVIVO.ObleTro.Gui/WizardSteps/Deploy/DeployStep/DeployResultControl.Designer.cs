using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    public partial class DeployResultControl
    {
        private System.ComponentModel.IContainer components;
        private Label _resultLabel;
        private LinkLabel _openLogFileLink;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeployResultControl));
            this._resultLabel = new System.Windows.Forms.Label();
            this._openLogFileLink = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // _resultLabel
            // 
            resources.ApplyResources(this._resultLabel, "_resultLabel");
            this._resultLabel.Name = "_resultLabel";
            // 
            // _openLogFileLink
            // 
            resources.ApplyResources(this._openLogFileLink, "_openLogFileLink");
            this._openLogFileLink.Name = "_openLogFileLink";
            this._openLogFileLink.TabStop = true;
            this._openLogFileLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(OnOpenLogLinkClicked);
            // 
            // DeployResultControl
            // 
            this.Controls.Add(this._openLogFileLink);
            this.Controls.Add(this._resultLabel);
            this.Name = "DeployResultControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
