namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    partial class IpDistributionControl
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label _dnsLabel;
            System.Windows.Forms.Label _maskLabel;
            System.Windows.Forms.Label _distributionMethods;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IpDistributionControl));
            this._errorLayout = new System.Windows.Forms.TableLayoutPanel();
            this._warningPicture = new System.Windows.Forms.PictureBox();
            this._errorText = new System.Windows.Forms.Label();
            this._inputPanel = new System.Windows.Forms.TableLayoutPanel();
            this._gatewayLabel = new System.Windows.Forms.Label();
            this._gatewayInput = new System.Windows.Forms.TextBox();
            this._dnsInput = new System.Windows.Forms.TextBox();
            this._netmaskInput = new System.Windows.Forms.TextBox();
            this._withDefaultsOption = new System.Windows.Forms.RadioButton();
            this._mannualOption = new System.Windows.Forms.RadioButton();
            this._dhcpOption = new System.Windows.Forms.RadioButton();
            _dnsLabel = new System.Windows.Forms.Label();
            _maskLabel = new System.Windows.Forms.Label();
            _distributionMethods = new System.Windows.Forms.Label();
            this._errorLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
            this._inputPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _dnsLabel
            // 
            resources.ApplyResources(_dnsLabel, "_dnsLabel");
            _dnsLabel.Name = "_dnsLabel";
            // 
            // _maskLabel
            // 
            resources.ApplyResources(_maskLabel, "_maskLabel");
            _maskLabel.Name = "_maskLabel";
            // 
            // _distributionMethods
            // 
            resources.ApplyResources(_distributionMethods, "_distributionMethods");
            _distributionMethods.Name = "_distributionMethods";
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
            // _inputPanel
            // 
            resources.ApplyResources(this._inputPanel, "_inputPanel");
            this._inputPanel.Controls.Add(this._gatewayLabel, 0, 0);
            this._inputPanel.Controls.Add(_dnsLabel, 0, 1);
            this._inputPanel.Controls.Add(_maskLabel, 0, 2);
            this._inputPanel.Controls.Add(this._gatewayInput, 1, 0);
            this._inputPanel.Controls.Add(this._dnsInput, 1, 1);
            this._inputPanel.Controls.Add(this._netmaskInput, 1, 2);
            this._inputPanel.Controls.Add(this._errorLayout, 1, 3);
            this._inputPanel.Name = "_inputPanel";
            // 
            // _gatewayLabel
            // 
            resources.ApplyResources(this._gatewayLabel, "_gatewayLabel");
            this._gatewayLabel.Name = "_gatewayLabel";
            // 
            // _gatewayInput
            // 
            resources.ApplyResources(this._gatewayInput, "_gatewayInput");
            this._gatewayInput.Name = "_gatewayInput";
            this._gatewayInput.TextChanged += new System.EventHandler(this.IpInputTextChanged);
            this._gatewayInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpInputKeyPress);
            // 
            // _dnsInput
            // 
            resources.ApplyResources(this._dnsInput, "_dnsInput");
            this._dnsInput.Name = "_dnsInput";
            this._dnsInput.TextChanged += new System.EventHandler(this.IpInputTextChanged);
            this._dnsInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpInputKeyPress);
            // 
            // _netmaskInput
            // 
            resources.ApplyResources(this._netmaskInput, "_netmaskInput");
            this._netmaskInput.Name = "_netmaskInput";
            this._netmaskInput.TextChanged += new System.EventHandler(this.IpInputTextChanged);
            this._netmaskInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IpInputKeyPress);
            // 
            // _withDefaultsOption
            // 
            resources.ApplyResources(this._withDefaultsOption, "_withDefaultsOption");
            this._withDefaultsOption.Name = "_withDefaultsOption";
            this._withDefaultsOption.UseVisualStyleBackColor = true;
            this._withDefaultsOption.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChanged);
            // 
            // _mannualOption
            // 
            resources.ApplyResources(this._mannualOption, "_mannualOption");
            this._mannualOption.Name = "_mannualOption";
            this._mannualOption.UseVisualStyleBackColor = true;
            // 
            // _dhcpOption
            // 
            resources.ApplyResources(this._dhcpOption, "_dhcpOption");
            this._dhcpOption.Checked = true;
            this._dhcpOption.Name = "_dhcpOption";
            this._dhcpOption.TabStop = true;
            this._dhcpOption.UseVisualStyleBackColor = true;
            // 
            // IpDistributionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._inputPanel);
            this.Controls.Add(this._withDefaultsOption);
            this.Controls.Add(this._mannualOption);
            this.Controls.Add(this._dhcpOption);
            this.Controls.Add(_distributionMethods);
            this.Name = "IpDistributionControl";
            this.Load += new System.EventHandler(this.IpDistributionControlLoad);
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._errorLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
            this._inputPanel.ResumeLayout(false);
            this._inputPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton _dhcpOption;
        private System.Windows.Forms.RadioButton _mannualOption;
        private System.Windows.Forms.RadioButton _withDefaultsOption;
        private System.Windows.Forms.TableLayoutPanel _inputPanel;
        private System.Windows.Forms.Label _gatewayLabel;
        private System.Windows.Forms.TextBox _gatewayInput;
        private System.Windows.Forms.TextBox _dnsInput;
        private System.Windows.Forms.TextBox _netmaskInput;
        private System.Windows.Forms.TableLayoutPanel _errorLayout;
        private System.Windows.Forms.PictureBox _warningPicture;
        private System.Windows.Forms.Label _errorText;
	}
}
