namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    partial class RepairStepControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepairStepControl));
            this._progressPanel = new System.Windows.Forms.Panel();
            this._stage3ProgressLabel = new System.Windows.Forms.Label();
            this._stage2ProgressLabel = new System.Windows.Forms.Label();
            this._stage1ProgressLabel = new System.Windows.Forms.Label();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._progressPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _progressPanel
            // 
            this._progressPanel.Controls.Add(this._stage3ProgressLabel);
            this._progressPanel.Controls.Add(this._stage2ProgressLabel);
            this._progressPanel.Controls.Add(this._stage1ProgressLabel);
            this._progressPanel.Controls.Add(this._progressBar);
            resources.ApplyResources(this._progressPanel, "_progressPanel");
            this._progressPanel.Name = "_progressPanel";
            // 
            // _stage3ProgressLabel
            // 
            resources.ApplyResources(this._stage3ProgressLabel, "_stage3ProgressLabel");
            this._stage3ProgressLabel.Name = "_stage3ProgressLabel";
            // 
            // _stage2ProgressLabel
            // 
            resources.ApplyResources(this._stage2ProgressLabel, "_stage2ProgressLabel");
            this._stage2ProgressLabel.Name = "_stage2ProgressLabel";
            // 
            // _stage1ProgressLabel
            // 
            resources.ApplyResources(this._stage1ProgressLabel, "_stage1ProgressLabel");
            this._stage1ProgressLabel.Name = "_stage1ProgressLabel";
            // 
            // _progressBar
            // 
            resources.ApplyResources(this._progressBar, "_progressBar");
            this._progressBar.Name = "_progressBar";
            // 
            // RepairStepControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._progressPanel);
            this.Name = "RepairStepControl";
            this.ParentChanged += new System.EventHandler(this.RepairStepControl_ParentChanged);
            this._progressPanel.ResumeLayout(false);
            this._progressPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel _progressPanel;
        private System.Windows.Forms.Label _stage1ProgressLabel;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.Label _stage3ProgressLabel;
        private System.Windows.Forms.Label _stage2ProgressLabel;
    }
}
