namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    partial class RepairResultsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepairResultsControl));
            this._resultPanel = new System.Windows.Forms.Panel();
            this._showLogLabel = new System.Windows.Forms.LinkLabel();
            this._errorsGrid = new System.Windows.Forms.DataGridView();
            this.moid = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.error = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._headerLabel = new System.Windows.Forms.Label();
            this._resultPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _resultPanel
            // 
            this._resultPanel.Controls.Add(this._showLogLabel);
            this._resultPanel.Controls.Add(this._errorsGrid);
            this._resultPanel.Controls.Add(this._headerLabel);
            resources.ApplyResources(this._resultPanel, "_resultPanel");
            this._resultPanel.Name = "_resultPanel";
            // 
            // _showLogLabel
            // 
            resources.ApplyResources(this._showLogLabel, "_showLogLabel");
            this._showLogLabel.Name = "_showLogLabel";
            this._showLogLabel.TabStop = true;
            this._showLogLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._showLogLabel_LinkClicked);
            // 
            // _errorsGrid
            // 
            this._errorsGrid.AllowUserToAddRows = false;
            this._errorsGrid.AllowUserToDeleteRows = false;
            resources.ApplyResources(this._errorsGrid, "_errorsGrid");
            this._errorsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._errorsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.moid,
            this.name,
            this.error});
            this._errorsGrid.MultiSelect = false;
            this._errorsGrid.Name = "_errorsGrid";
            this._errorsGrid.ReadOnly = true;
            this._errorsGrid.RowHeadersVisible = false;
            this._errorsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // moid
            // 
            this.moid.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.moid, "moid");
            this.moid.Name = "moid";
            this.moid.ReadOnly = true;
            // 
            // name
            // 
            this.name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.name, "name");
            this.name.Name = "name";
            this.name.ReadOnly = true;
            // 
            // error
            // 
            this.error.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.error, "error");
            this.error.Name = "error";
            this.error.ReadOnly = true;
            // 
            // _headerLabel
            // 
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._headerLabel.Name = "_headerLabel";
            // 
            // RepairResultsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._resultPanel);
            this.Name = "RepairResultsControl";
            this.ParentChanged += new System.EventHandler(this.RepairResultsControl_ParentChanged);
            this._resultPanel.ResumeLayout(false);
            this._resultPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorsGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel _resultPanel;
        private System.Windows.Forms.LinkLabel _showLogLabel;
        private System.Windows.Forms.DataGridView _errorsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn moid;
        private System.Windows.Forms.DataGridViewTextBoxColumn name;
        private System.Windows.Forms.DataGridViewTextBoxColumn error;
        private System.Windows.Forms.Label _headerLabel;

    }
}
