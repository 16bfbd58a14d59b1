namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    partial class DeployProcessControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeployProcessControl));
            this._stateGrid = new System.Windows.Forms.DataGridView();
            this._hostColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._statusColumn = new EVVIVO.ObleTro.Gui.Controls.DataGridViewLoaderTextColumn();
            this._startTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._completeTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._stateGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _stateGrid
            // 
            this._stateGrid.AllowUserToAddRows = false;
            this._stateGrid.AllowUserToDeleteRows = false;
            this._stateGrid.AllowUserToResizeRows = false;
            this._stateGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._stateGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this._stateGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._stateGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._hostColumn,
            this._statusColumn,
            this._startTimeColumn,
            this._completeTimeColumn});
            resources.ApplyResources(this._stateGrid, "_stateGrid");
            this._stateGrid.Name = "_stateGrid";
            this._stateGrid.ReadOnly = true;
            this._stateGrid.RowHeadersVisible = false;
            this._stateGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._stateGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnCellContentClicked);
            this._stateGrid.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.OnRowStateChanged);
            // 
            // _hostColumn
            // 
            this._hostColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._hostColumn.DataPropertyName = "Host";
            this._hostColumn.FillWeight = 14.7682F;
            resources.ApplyResources(this._hostColumn, "_hostColumn");
            this._hostColumn.Name = "_hostColumn";
            this._hostColumn.ReadOnly = true;
            this._hostColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _statusColumn
            // 
            this._statusColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._statusColumn.DataPropertyName = "State";
            this._statusColumn.FillWeight = 11.68884F;
            resources.ApplyResources(this._statusColumn, "_statusColumn");
            this._statusColumn.Name = "_statusColumn";
            this._statusColumn.ReadOnly = true;
            this._statusColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // _startTimeColumn
            // 
            this._startTimeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._startTimeColumn.FillWeight = 20.40103F;
            resources.ApplyResources(this._startTimeColumn, "_startTimeColumn");
            this._startTimeColumn.Name = "_startTimeColumn";
            this._startTimeColumn.ReadOnly = true;
            this._startTimeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _completeTimeColumn
            // 
            this._completeTimeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._completeTimeColumn.FillWeight = 37.46359F;
            resources.ApplyResources(this._completeTimeColumn, "_completeTimeColumn");
            this._completeTimeColumn.Name = "_completeTimeColumn";
            this._completeTimeColumn.ReadOnly = true;
            this._completeTimeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DeployProcessControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._stateGrid);
            this.Name = "DeployProcessControl";
            this.Load += new System.EventHandler(this.DeployProcessControlLoad);
            ((System.ComponentModel.ISupportInitialize)(this._stateGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView _stateGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn _hostColumn;
        private Controls.DataGridViewLoaderTextColumn _statusColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _startTimeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _completeTimeColumn;
    }
}
