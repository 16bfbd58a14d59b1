namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
    partial class NoParametersControl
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
        /// Обязательный метод для поддержки конструктора.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoParametersControl));
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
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
            this._errorPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(this._errorMessage, "_errorMessage");
            this._errorMessage.Name = "_errorMessage";
            // 
            // NoParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._errorPanel);
            this.Name = "NoParametersControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel _errorPanel;
        private System.Windows.Forms.PictureBox _errorPicture;
        private System.Windows.Forms.Label _errorMessage;
    }
}
