namespace EVVIVO.ObleTro.Gui.WizardSteps.SvmList
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class SvmVersionListControl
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

        private DataGridView _svmTable;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SvmVersionListControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this._svmTable = new System.Windows.Forms.DataGridView();
            this._hostColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._epSecVersionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._netExtVersionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._noSvmFoundLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._svmTable)).BeginInit();
            this.SuspendLayout();
            // 
            // _svmTable
            // 
            this._svmTable.AllowUserToAddRows = false;
            this._svmTable.AllowUserToDeleteRows = false;
            this._svmTable.AllowUserToResizeRows = false;
            this._svmTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._svmTable.BackgroundColor = System.Drawing.SystemColors.Window;
            this._svmTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._svmTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._hostColumn,
            this._epSecVersionColumn,
            this._netExtVersionColumn});
            resources.ApplyResources(this._svmTable, "_svmTable");
            this._svmTable.Name = "_svmTable";
            this._svmTable.ReadOnly = true;
            this._svmTable.RowHeadersVisible = false;
            // 
            // _hostColumn
            // 
            this._hostColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._hostColumn.FillWeight = 20F;
            resources.ApplyResources(this._hostColumn, "_hostColumn");
            this._hostColumn.Name = "_hostColumn";
            this._hostColumn.ReadOnly = true;
            // 
            // _epSecVersionColumn
            // 
            this._epSecVersionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this._epSecVersionColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this._epSecVersionColumn.FillWeight = 37F;
            resources.ApplyResources(this._epSecVersionColumn, "_epSecVersionColumn");
            this._epSecVersionColumn.Name = "_epSecVersionColumn";
            this._epSecVersionColumn.ReadOnly = true;
            // 
            // _netExtVersionColumn
            // 
            this._netExtVersionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this._netExtVersionColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this._netExtVersionColumn.FillWeight = 43F;
            resources.ApplyResources(this._netExtVersionColumn, "_netExtVersionColumn");
            this._netExtVersionColumn.Name = "_netExtVersionColumn";
            this._netExtVersionColumn.ReadOnly = true;
            // 
            // _noSvmFoundLabel
            // 
            resources.ApplyResources(this._noSvmFoundLabel, "_noSvmFoundLabel");
            this._noSvmFoundLabel.BackColor = System.Drawing.SystemColors.Window;
            this._noSvmFoundLabel.Name = "_noSvmFoundLabel";
            // 
            // SvmVersionListControl
            // 
            this.Controls.Add(this._noSvmFoundLabel);
            this.Controls.Add(this._svmTable);
            this.Name = "SvmVersionListControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this._svmTable)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Label _noSvmFoundLabel;
        private DataGridViewTextBoxColumn _hostColumn;
        private DataGridViewTextBoxColumn _epSecVersionColumn;
        private DataGridViewTextBoxColumn _netExtVersionColumn;
    }
}
