namespace EVVIVO.ObleTro.Gui.WizardSteps.Removal
{
    partial class RemovalHostsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemovalHostsControl));
            this._hostsView = new EVVIVO.ObleTro.Gui.Controls.CheckBoxedDataGridView();
            this._loadListWorker = new System.ComponentModel.BackgroundWorker();
            this._errorLayout = new System.Windows.Forms.TableLayoutPanel();
            this._warningPicture = new System.Windows.Forms.PictureBox();
            this._errorText = new System.Windows.Forms.Label();
            this._host = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._norvevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._state = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._hostsView)).BeginInit();
            this._errorLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _hostsView
            // 
            this._hostsView.AllowUserToAddRows = false;
            this._hostsView.AllowUserToDeleteRows = false;
            this._hostsView.AllowUserToResizeRows = false;
            resources.ApplyResources(this._hostsView, "_hostsView");
            this._hostsView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._hostsView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._hostsView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._hostsView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._host,
            this._norvevel,
            this._state});
            this._hostsView.GridColor = System.Drawing.SystemColors.ButtonShadow;
            this._hostsView.MultiSelect = false;
            this._hostsView.Name = "_hostsView";
            this._hostsView.RowHeadersVisible = false;
            this._hostsView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // _loadListWorker
            // 
            this._loadListWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.LoadListWorkerDoWork);
            this._loadListWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.LoadListWorkerCompleted);
            // 
            // _errorLayout
            // 
            resources.ApplyResources(this._errorLayout, "_errorLayout");
            this._errorLayout.Controls.Add(this._warningPicture, 0, 0);
            this._errorLayout.Controls.Add(this._errorText, 1, 0);
            this._errorLayout.Name = "_errorLayout";
            // 
            // _warningPicture
            // 
            resources.ApplyResources(this._warningPicture, "_warningPicture");
            this._warningPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            this._warningPicture.Name = "_warningPicture";
            this._warningPicture.TabStop = false;
            // 
            // _errorText
            // 
            resources.ApplyResources(this._errorText, "_errorText");
            this._errorText.Name = "_errorText";
            // 
            // _host
            // 
            resources.ApplyResources(this._host, "_host");
            this._host.Name = "_host";
            this._host.ReadOnly = true;
            this._host.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._host.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _norvevel
            // 
            resources.ApplyResources(this._norvevel, "_norvevel");
            this._norvevel.Name = "_norvevel";
            this._norvevel.ReadOnly = true;
            // 
            // _state
            // 
            resources.ApplyResources(this._state, "_state");
            this._state.Name = "_state";
            this._state.ReadOnly = true;
            // 
            // RemovalHostsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._errorLayout);
            this.Controls.Add(this._hostsView);
            this.Name = "RemovalHostsControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this._hostsView)).EndInit();
            this._errorLayout.ResumeLayout(false);
            this._errorLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private EVVIVO.ObleTro.Gui.Controls.CheckBoxedDataGridView _hostsView;
        private System.ComponentModel.BackgroundWorker _loadListWorker;
        private System.Windows.Forms.TableLayoutPanel _errorLayout;
        private System.Windows.Forms.PictureBox _warningPicture;
        private System.Windows.Forms.Label _errorText;
        private System.Windows.Forms.DataGridViewTextBoxColumn _host;
        private System.Windows.Forms.DataGridViewTextBoxColumn _norvevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn _state;
    }
}
