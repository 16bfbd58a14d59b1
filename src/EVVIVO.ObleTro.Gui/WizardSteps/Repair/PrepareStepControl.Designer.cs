namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    partial class PrepareStepControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrepareStepControl));
            this._errorPanel = new System.Windows.Forms.Panel();
            this._errorLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorListLabel = new System.Windows.Forms.Label();
            this._errorHeaderLabel = new System.Windows.Forms.Label();
            this._progressPanel = new System.Windows.Forms.Panel();
            this._stage3ProgressLabel = new System.Windows.Forms.Label();
            this._stage2ProgressLabel = new System.Windows.Forms.Label();
            this._stage1ProgressLabel = new System.Windows.Forms.Label();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._errorPanel.SuspendLayout();
            this._errorLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this._progressPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _errorPanel
            // 
            this._errorPanel.Controls.Add(this._errorLayoutPanel);
            resources.ApplyResources(this._errorPanel, "_errorPanel");
            this._errorPanel.Name = "_errorPanel";
            // 
            // _errorLayoutPanel
            // 
            resources.ApplyResources(this._errorLayoutPanel, "tableLayoutPanel1");
            this._errorLayoutPanel.Controls.Add(this._errorPicture, 0, 0);
            this._errorLayoutPanel.Controls.Add(this._errorListLabel, 1, 1);
            this._errorLayoutPanel.Controls.Add(this._errorHeaderLabel, 1, 0);
            this._errorLayoutPanel.Name = "tableLayoutPanel1";
            // 
            // _errorPicture
            // 
            this._errorPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "pictureBox1");
            this._errorPicture.Name = "pictureBox1";
            this._errorPicture.TabStop = false;
            // 
            // _errorListLabel
            // 
            resources.ApplyResources(this._errorListLabel, "_errorListLabel");
            this._errorListLabel.Name = "_errorListLabel";
            // 
            // _errorHeaderLabel
            // 
            resources.ApplyResources(this._errorHeaderLabel, "label1");
            this._errorHeaderLabel.Name = "label1";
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
            // PrepareStepControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._errorPanel);
            this.Controls.Add(this._progressPanel);
            this.Name = "PrepareStepControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._errorPanel.ResumeLayout(false);
            this._errorLayoutPanel.ResumeLayout(false);
            this._errorLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this._progressPanel.ResumeLayout(false);
            this._progressPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel _progressPanel;
        private System.Windows.Forms.Label _stage1ProgressLabel;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.PictureBox _errorPicture;
        private System.Windows.Forms.Panel _errorPanel;
        private System.Windows.Forms.Label _errorHeaderLabel;
        private System.Windows.Forms.Label _stage3ProgressLabel;
        private System.Windows.Forms.Label _stage2ProgressLabel;
        private System.Windows.Forms.Label _errorListLabel;
        private System.Windows.Forms.TableLayoutPanel _errorLayoutPanel;
    }
}
