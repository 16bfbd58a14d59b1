namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    partial class EulaControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EulaControl));
            this._explanation = new System.Windows.Forms.Label();
            this._eula = new System.Windows.Forms.TextBox();
            this._agreeOption = new System.Windows.Forms.RadioButton();
            this._notAgreeOption = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _explanation
            // 
            resources.ApplyResources(this._explanation, "_explanation");
            this._explanation.Name = "_explanation";
            // 
            // _eula
            // 
            resources.ApplyResources(this._eula, "_eula");
            this._eula.BackColor = System.Drawing.Color.White;
            this._eula.Name = "_eula";
            this._eula.ReadOnly = true;
            // 
            // _agreeOption
            // 
            resources.ApplyResources(this._agreeOption, "_agreeOption");
            this._agreeOption.Name = "_agreeOption";
            this._agreeOption.TabStop = true;
            this._agreeOption.UseVisualStyleBackColor = true;
            this._agreeOption.CheckedChanged += new System.EventHandler(this.AgreeOptionCheckedChanged);
            // 
            // _notAgreeOption
            // 
            resources.ApplyResources(this._notAgreeOption, "_notAgreeOption");
            this._notAgreeOption.Checked = true;
            this._notAgreeOption.Name = "_notAgreeOption";
            this._notAgreeOption.TabStop = true;
            this._notAgreeOption.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.Controls.Add(this._agreeOption, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._notAgreeOption, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // EulaControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this._eula);
            this.Controls.Add(this._explanation);
            this.Name = "EulaControl";
            this.ParentChanged += new System.EventHandler(this.EulaControlParentChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _explanation;
        private System.Windows.Forms.TextBox _eula;
        private System.Windows.Forms.RadioButton _agreeOption;
        private System.Windows.Forms.RadioButton _notAgreeOption;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
