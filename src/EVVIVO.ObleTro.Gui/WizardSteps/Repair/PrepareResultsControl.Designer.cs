namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    partial class PrepareResultsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrepareResultsControl));
            this._settingsPanel = new System.Windows.Forms.Panel();
            this._headerLabel = new System.Windows.Forms.Label();
            this._resultsTreeView = new System.Windows.Forms.TreeView();
            this._settingsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _settingsPanel
            // 
            this._settingsPanel.Controls.Add(this._headerLabel);
            this._settingsPanel.Controls.Add(this._resultsTreeView);
            resources.ApplyResources(this._settingsPanel, "_settingsPanel");
            this._settingsPanel.Name = "_settingsPanel";
            // 
            // _headerLabel
            // 
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._headerLabel.Name = "_headerLabel";
            // 
            // _resultsTreeView
            // 
            resources.ApplyResources(this._resultsTreeView, "_resultsTreeView");
            this._resultsTreeView.CheckBoxes = true;
            this._resultsTreeView.Name = "_resultsTreeView";
            this._resultsTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this._resultsTreeView_BeforeCheck);
            this._resultsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._resultsTreeView_AfterCheck);
            // 
            // PrepareResultsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._settingsPanel);
            this.Name = "PrepareResultsControl";
            this.ParentChanged += new System.EventHandler(this.PrepareResultsControl_ParentChanged);
            this._settingsPanel.ResumeLayout(false);
            this._settingsPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel _settingsPanel;
        private System.Windows.Forms.Label _headerLabel;
        private System.Windows.Forms.TreeView _resultsTreeView;
    }
}
