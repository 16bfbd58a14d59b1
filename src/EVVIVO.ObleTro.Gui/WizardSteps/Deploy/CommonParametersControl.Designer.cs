namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    partial class CommonParametersControl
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
            System.Windows.Forms.Label _storeTypeCaption;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonParametersControl));
            this._thinOption = new System.Windows.Forms.RadioButton();
            this._thickOption = new System.Windows.Forms.RadioButton();
            this._numberOfHostsPart1Label = new System.Windows.Forms.Label();
            this._numberOfHostsPart2Label = new System.Windows.Forms.Label();
            this._numOfHostsTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._degreeOfParallelismUpDown = new System.Windows.Forms.NumericUpDown();
            this._enableParallelDeploymentCheckBox = new System.Windows.Forms.CheckBox();
            this._deployProcessParametersLabel = new System.Windows.Forms.Label();
            this._commonParamsTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._errorLayout = new System.Windows.Forms.TableLayoutPanel();
            this._warningPicture = new System.Windows.Forms.PictureBox();
            this._errorText = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            _storeTypeCaption = new System.Windows.Forms.Label();
            this._numOfHostsTableLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._degreeOfParallelismUpDown)).BeginInit();
            this._commonParamsTableLayout.SuspendLayout();
            this._errorLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // _storeTypeCaption
            // 
            resources.ApplyResources(_storeTypeCaption, "_storeTypeCaption");
            _storeTypeCaption.Name = "_storeTypeCaption";
            // 
            // _thinOption
            // 
            resources.ApplyResources(this._thinOption, "_thinOption");
            this._thinOption.Checked = true;
            this._thinOption.Name = "_thinOption";
            this._thinOption.TabStop = true;
            this._thinOption.Tag = "thin";
            this._thinOption.UseVisualStyleBackColor = true;
            // 
            // _thickOption
            // 
            resources.ApplyResources(this._thickOption, "_thickOption");
            this._thickOption.Name = "_thickOption";
            this._thickOption.TabStop = true;
            this._thickOption.Tag = "thick";
            this._thickOption.UseVisualStyleBackColor = true;
            // 
            // _numberOfHostsPart1Label
            // 
            resources.ApplyResources(this._numberOfHostsPart1Label, "_numberOfHostsPart1Label");
            this._numberOfHostsPart1Label.Name = "_numberOfHostsPart1Label";
            // 
            // _numberOfHostsPart2Label
            // 
            resources.ApplyResources(this._numberOfHostsPart2Label, "_numberOfHostsPart2Label");
            this._numberOfHostsPart2Label.Name = "_numberOfHostsPart2Label";
            // 
            // _numOfHostsTableLayout
            // 
            resources.ApplyResources(this._numOfHostsTableLayout, "_numOfHostsTableLayout");
            this._numOfHostsTableLayout.Controls.Add(this._numberOfHostsPart1Label, 0, 0);
            this._numOfHostsTableLayout.Controls.Add(this._numberOfHostsPart2Label, 2, 0);
            this._numOfHostsTableLayout.Controls.Add(this._degreeOfParallelismUpDown, 1, 0);
            this._numOfHostsTableLayout.Name = "_numOfHostsTableLayout";
            // 
            // _degreeOfParallelismUpDown
            // 
            resources.ApplyResources(this._degreeOfParallelismUpDown, "_degreeOfParallelismUpDown");
            this._degreeOfParallelismUpDown.Maximum = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this._degreeOfParallelismUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this._degreeOfParallelismUpDown.Name = "_degreeOfParallelismUpDown";
            this._degreeOfParallelismUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // _enableParallelDeploymentCheckBox
            // 
            resources.ApplyResources(this._enableParallelDeploymentCheckBox, "_enableParallelDeploymentCheckBox");
            this._enableParallelDeploymentCheckBox.Name = "_enableParallelDeploymentCheckBox";
            this._enableParallelDeploymentCheckBox.UseVisualStyleBackColor = true;
            this._enableParallelDeploymentCheckBox.CheckedChanged += new System.EventHandler(this.OnEnableParallelDeployChanged);
            // 
            // _deployProcessParametersLabel
            // 
            resources.ApplyResources(this._deployProcessParametersLabel, "_deployProcessParametersLabel");
            this._deployProcessParametersLabel.Name = "_deployProcessParametersLabel";
            // 
            // _commonParamsTableLayout
            // 
            resources.ApplyResources(this._commonParamsTableLayout, "_commonParamsTableLayout");
            this._commonParamsTableLayout.Controls.Add(this._errorLayout, 0, 2);
            this._commonParamsTableLayout.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this._commonParamsTableLayout.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this._commonParamsTableLayout.Name = "_commonParamsTableLayout";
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
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(_storeTypeCaption, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._thickOption, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._thinOption, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._deployProcessParametersLabel, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this._numOfHostsTableLayout, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this._enableParallelDeploymentCheckBox, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // CommonParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._commonParamsTableLayout);
            this.Name = "CommonParametersControl";
            this._numOfHostsTableLayout.ResumeLayout(false);
            this._numOfHostsTableLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._degreeOfParallelismUpDown)).EndInit();
            this._commonParamsTableLayout.ResumeLayout(false);
            this._commonParamsTableLayout.PerformLayout();
            this._errorLayout.ResumeLayout(false);
            this._errorLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RadioButton _thinOption;
        private System.Windows.Forms.RadioButton _thickOption;
        private System.Windows.Forms.Label _numberOfHostsPart1Label;
        private System.Windows.Forms.Label _numberOfHostsPart2Label;
        private System.Windows.Forms.TableLayoutPanel _numOfHostsTableLayout;
        private System.Windows.Forms.NumericUpDown _degreeOfParallelismUpDown;
        private System.Windows.Forms.CheckBox _enableParallelDeploymentCheckBox;
        private System.Windows.Forms.Label _deployProcessParametersLabel;
        private System.Windows.Forms.TableLayoutPanel _commonParamsTableLayout;
        private System.Windows.Forms.TableLayoutPanel _errorLayout;
        private System.Windows.Forms.PictureBox _warningPicture;
        private System.Windows.Forms.Label _errorText;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    }
}
