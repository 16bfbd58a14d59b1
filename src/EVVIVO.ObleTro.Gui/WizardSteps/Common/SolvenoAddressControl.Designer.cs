namespace EVVIVO.ObleTro.Gui.WizardSteps.Common {
    partial class SolvenoAddressControl {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SolvenoAddressControl));
            this._mainLayout = new System.Windows.Forms.TableLayoutPanel();
            this._promptLabel = new System.Windows.Forms.Label();
            this._solvenoAddressTextBox = new System.Windows.Forms.TextBox();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessageLabel = new System.Windows.Forms.Label();
            this._solvenoIpAddress = new System.Windows.Forms.Label();
            this._mainLayout.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _mainLayout
            // 
            resources.ApplyResources(this._mainLayout, "_mainLayout");
            this._mainLayout.Controls.Add(this._promptLabel, 0, 0);
            this._mainLayout.Controls.Add(this._solvenoAddressTextBox, 1, 2);
            this._mainLayout.Controls.Add(this._errorPanel, 1, 3);
            this._mainLayout.Controls.Add(this._solvenoIpAddress, 0, 2);
            this._mainLayout.Name = "_mainLayout";
            // 
            // _promptLabel
            // 
            resources.ApplyResources(this._promptLabel, "_promptLabel");
            this._mainLayout.SetColumnSpan(this._promptLabel, 2);
            this._promptLabel.Name = "_promptLabel";
            // 
            // _solvenoAddressTextBox
            // 
            resources.ApplyResources(this._solvenoAddressTextBox, "_solvenoAddressTextBox");
            this._solvenoAddressTextBox.Name = "_solvenoAddressTextBox";
            this._solvenoAddressTextBox.TextChanged += new System.EventHandler(this.InputChanged);
            // 
            // _errorPanel
            // 
            resources.ApplyResources(this._errorPanel, "_errorPanel");
            this._errorPanel.Controls.Add(this._errorPicture, 0, 0);
            this._errorPanel.Controls.Add(this._errorMessageLabel, 1, 0);
            this._errorPanel.Name = "_errorPanel";
            // 
            // _errorPicture
            // 
            this._errorPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessageLabel
            // 
            resources.ApplyResources(this._errorMessageLabel, "_errorMessageLabel");
            this._errorMessageLabel.Name = "_errorMessageLabel";
            // 
            // _solvenoIpAddress
            // 
            resources.ApplyResources(this._solvenoIpAddress, "_solvenoIpAddress");
            this._solvenoIpAddress.Name = "_solvenoIpAddress";
            // 
            // SolvenoAddressControl
            // 
            this.Controls.Add(this._mainLayout);
            this.Name = "SolvenoAddressControl";
            resources.ApplyResources(this, "$this");
            this._mainLayout.ResumeLayout(false);
            this._mainLayout.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _mainLayout;
        private System.Windows.Forms.TextBox _solvenoAddressTextBox;
        private System.Windows.Forms.Label _promptLabel;
        private System.Windows.Forms.Label _solvenoIpAddress;
        private System.Windows.Forms.TableLayoutPanel _errorPanel;
        private System.Windows.Forms.PictureBox _errorPicture;
        private System.Windows.Forms.Label _errorMessageLabel;

    }
}
