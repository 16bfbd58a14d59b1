using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    public partial class VmDispositionsControl
    {
        private System.ComponentModel.IContainer components;
        private DataGridView _dispositionsGrid;
        private DataGridViewTextBoxColumn _hostColumn;
        private DataGridViewTextBoxColumn _vmNameColumn;
        private DataGridViewComboBoxColumn _datastoreColumn;
        private TableLayoutPanel _errorPanel;
        private PictureBox _errorPicture;
        private Label _errorMessage;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VmDispositionsControl));
            this._dispositionsGrid = new System.Windows.Forms.DataGridView();
            this._hostColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._vmNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._datastoreColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._dispositionsGrid)).BeginInit();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _dispositionsGrid
            // 
            this._dispositionsGrid.AllowUserToAddRows = false;
            this._dispositionsGrid.AllowUserToDeleteRows = false;
            this._dispositionsGrid.AllowUserToResizeRows = false;
            resources.ApplyResources(this._dispositionsGrid, "_dispositionsGrid");
            this._dispositionsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._dispositionsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this._dispositionsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dispositionsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._hostColumn,
            this._vmNameColumn,
            this._datastoreColumn});
            this._dispositionsGrid.MultiSelect = false;
            this._dispositionsGrid.Name = "_dispositionsGrid";
            this._dispositionsGrid.RowHeadersVisible = false;
            // 
            // _hostColumn
            // 
            resources.ApplyResources(this._hostColumn, "_hostColumn");
            this._hostColumn.Name = "_hostColumn";
            this._hostColumn.ReadOnly = true;
            // 
            // _vmNameColumn
            // 
            resources.ApplyResources(this._vmNameColumn, "_vmNameColumn");
            this._vmNameColumn.Name = "_vmNameColumn";
            // 
            // _datastoreColumn
            // 
            resources.ApplyResources(this._datastoreColumn, "_datastoreColumn");
            this._datastoreColumn.Name = "_datastoreColumn";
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
            this._errorPicture.Image = Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(this._errorMessage, "_errorMessage");
            this._errorMessage.Name = "_errorMessage";
            // 
            // VmDispositionsControl
            // 
            this.Controls.Add(this._dispositionsGrid);
            this.Controls.Add(this._errorPanel);
            this.Name = "VmDispositionsControl";
            resources.ApplyResources(this, "$this");
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this._dispositionsGrid)).EndInit();
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
