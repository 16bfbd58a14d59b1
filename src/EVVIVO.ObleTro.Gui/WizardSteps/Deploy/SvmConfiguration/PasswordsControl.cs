/*
 * Collects two new passwords, one for root and one for klconfig, each typed twice, as one wizard
 * step. HandleInput checks the root pair first and then the klconfig pair through CheckPasswords,
 * which writes any message into that pair's error panel. Only when both pairs pass are the texts
 * stored in the communication object's Passwords. Editing any of the four boxes hides that pair's
 * error and re-enables navigation. The error panels are hidden again whenever the control is given
 * a parent.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
   using System;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;

   using EVVIVO.ObleTro.Gui.Properties;

   public class PasswordsControl : WizardStepControl
   {
      public PasswordsControl(StepsCommunicationObject communication, WizardStepControl previousStep)
         : base(communication, previousStep)
      {
         this.InitializeComponent();
         // The next step is built here with the same communication object and with this step as
         // its previous step.
         this.NextStep = new VShieldConfigControl(communication, this);
      }

      public PasswordsControl(StepsCommunicationObject communication)
         : this(communication, null)
      {
      }

      public override string Instructions
      {
         get { return Resources.InputPasswords; }
      }

      public override bool HandleInput()
      {
         // Checks stop at the first failing pair, so a klconfig error appears only once the root
         // pair is valid; on failure Back is disabled while Next and Cancel stay enabled.
         if (!CheckPasswords(this._rootPassword, this._rootPasswordConfirm, this._rootErrorPanel))
         {
            this.RaiseNavigationEvent(next: true, back: false, cancel: true);
            return false;
         }

         if (!CheckPasswords(this._klconfigPassword, this._klconfigConfirm, this._klconfigErrorPanel))
         {
            this.RaiseNavigationEvent(next: true, back: false, cancel: true);
            return false;
         }

         // A fresh PasswordsConfig replaces any earlier one, so coming back to this step
         // overwrites the stored passwords.
         this.CommunicationObject.Passwords = new PasswordsConfig
            {
               NewRootPassword = this._rootPassword.Text,
               NewKlconfigPassword = this._klconfigPassword.Text
            };

         return true;
      }

      /// <summary>
      /// An empty password is reported before a mismatch: "a" with an empty confirmation gives the
      /// mismatch message, while an empty password gives the not-specified message whatever the
      /// confirmation holds. The comparison is ordinal and case-sensitive.
      /// </summary>
      private static bool CheckPasswords(Control passwordBox, Control confirmBox, TableLayoutPanel errorPanel)
      {
         string error = string.Empty;
         if (string.IsNullOrEmpty(passwordBox.Text))
         {
            error = Messages.PasswordNotSpecified;
         }
         else if (passwordBox.Text != confirmBox.Text)
         {
            error = Messages.PasswordsMismatch;
         }

         if (!string.IsNullOrEmpty(error))
         {
            passwordBox.Focus();

            // The message label must sit in column 1, row 0 of the error panel, as
            // InitializeComponent places it; moving it would make this lookup return another
            // control or null.
            Control label = errorPanel.GetControlFromPosition(1, 0);
            label.Text = error;

            errorPanel.Visible = true;
            return false;
         }

         errorPanel.Visible = false;
         return true;
      }

      /// <summary>
      /// Both klconfig boxes share this handler, so typing in either one clears the pair's error
      /// and restores the Back button that a failed HandleInput disabled.
      /// </summary>
      private void KlconfigPasswordTextChanged(object sender, EventArgs e)
      {
         this._klconfigError.Text = string.Empty;
         this._klconfigErrorPanel.Visible = false;
         this.RaiseNavigationEvent(next: true, back: true, cancel: true);
      }

      private void RootPasswordTextChanged(object sender, EventArgs e)
      {
         this._rootError.Text = string.Empty;
         this._rootErrorPanel.Visible = false;
         this.RaiseNavigationEvent(next: true, back: true, cancel: true);
      }

      private void PasswordsControlParentChanged(object sender, EventArgs e)
      {
         // ParentChanged also fires when the control is detached, and nothing is reset in that
         // case.
         if (this.Parent == null)
         {
            return;
         }

         if (System.Diagnostics.Debugger.IsAttached)
         {
            this._rootPassword.Text = "qwerty";
            this._rootPasswordConfirm.Text = "qwerty";
            this._klconfigPassword.Text = "qwerty";
            this._klconfigConfirm.Text = "qwerty";
         }

         // Hiding both panels each time the control is attached keeps a message from an earlier
         // visit from showing.
         this._klconfigErrorPanel.Visible = false;
         this._rootErrorPanel.Visible = false;
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// Places each password box in column 1 beside its label, puts the error panels in rows 4 and
      /// 8 below their pairs, and wires both boxes of a pair to the same TextChanged handler.
      /// </summary>
      private void InitializeComponent()
      {
         var resources = new ComponentResourceManager(typeof(PasswordsControl));
         this._layoutPanel = new TableLayoutPanel();
         this._headerLabel = new Label();
         this._rootTitle = new Label();
         this._rootPasswordLabel = new Label();
         this._confirmRootLabel = new Label();
         this._klconfigTitle = new Label();
         this._klconfigPasswordLabel = new Label();
         this._confirmKlconfigLabel = new Label();
         this._rootPassword = new TextBox();
         this._rootPasswordConfirm = new TextBox();
         this._klconfigPassword = new TextBox();
         this._klconfigConfirm = new TextBox();
         this._rootErrorPanel = new TableLayoutPanel();
         this._rootIcon = new PictureBox();
         this._rootError = new Label();
         this._klconfigErrorPanel = new TableLayoutPanel();
         this.pictureBox1 = new PictureBox();
         this._klconfigError = new Label();
         this._layoutPanel.SuspendLayout();
         this._rootErrorPanel.SuspendLayout();
         ((ISupportInitialize)(this._rootIcon)).BeginInit();
         this._klconfigErrorPanel.SuspendLayout();
         ((ISupportInitialize)(this.pictureBox1)).BeginInit();
         this.SuspendLayout();
         // 
         // _layoutPanel
         // 
         resources.ApplyResources(this._layoutPanel, "_layoutPanel");
         this._layoutPanel.Controls.Add(this._headerLabel, 0, 0);
         this._layoutPanel.Controls.Add(this._rootTitle, 0, 1);
         this._layoutPanel.Controls.Add(this._rootPasswordLabel, 0, 2);
         this._layoutPanel.Controls.Add(this._confirmRootLabel, 0, 3);
         this._layoutPanel.Controls.Add(this._klconfigTitle, 0, 5);
         this._layoutPanel.Controls.Add(this._klconfigPasswordLabel, 0, 6);
         this._layoutPanel.Controls.Add(this._confirmKlconfigLabel, 0, 7);
         this._layoutPanel.Controls.Add(this._rootPassword, 1, 2);
         this._layoutPanel.Controls.Add(this._rootPasswordConfirm, 1, 3);
         this._layoutPanel.Controls.Add(this._klconfigPassword, 1, 6);
         this._layoutPanel.Controls.Add(this._klconfigConfirm, 1, 7);
         this._layoutPanel.Controls.Add(this._rootErrorPanel, 1, 4);
         this._layoutPanel.Controls.Add(this._klconfigErrorPanel, 1, 8);
         this._layoutPanel.Name = "_layoutPanel";
         // 
         // _headerLabel
         // 
         resources.ApplyResources(this._headerLabel, "_headerLabel");
         this._layoutPanel.SetColumnSpan(this._headerLabel, 2);
         this._headerLabel.Name = "_headerLabel";
         // 
         // _rootTitle
         // 
         resources.ApplyResources(this._rootTitle, "_rootTitle");
         this._layoutPanel.SetColumnSpan(this._rootTitle, 2);
         this._rootTitle.Name = "_rootTitle";
         // 
         // _rootPasswordLabel
         // 
         resources.ApplyResources(this._rootPasswordLabel, "_rootPasswordLabel");
         this._rootPasswordLabel.Name = "_rootPasswordLabel";
         // 
         // _confirmRootLabel
         // 
         resources.ApplyResources(this._confirmRootLabel, "_confirmRootLabel");
         this._confirmRootLabel.Name = "_confirmRootLabel";
         // 
         // _klconfigTitle
         // 
         resources.ApplyResources(this._klconfigTitle, "_klconfigTitle");
         this._layoutPanel.SetColumnSpan(this._klconfigTitle, 2);
         this._klconfigTitle.Name = "_klconfigTitle";
         // 
         // _klconfigPasswordLabel
         // 
         resources.ApplyResources(this._klconfigPasswordLabel, "_klconfigPasswordLabel");
         this._klconfigPasswordLabel.Name = "_klconfigPasswordLabel";
         // 
         // _confirmKlconfigLabel
         // 
         resources.ApplyResources(this._confirmKlconfigLabel, "_confirmKlconfigLabel");
         this._confirmKlconfigLabel.Name = "_confirmKlconfigLabel";
         // 
         // _rootPassword
         // 
         resources.ApplyResources(this._rootPassword, "_rootPassword");
         this._rootPassword.Name = "_rootPassword";
         this._rootPassword.TextChanged += this.RootPasswordTextChanged;
         // 
         // _rootPasswordConfirm
         // 
         resources.ApplyResources(this._rootPasswordConfirm, "_rootPasswordConfirm");
         this._rootPasswordConfirm.Name = "_rootPasswordConfirm";
         this._rootPasswordConfirm.TextChanged += this.RootPasswordTextChanged;
         // 
         // _klconfigPassword
         // 
         resources.ApplyResources(this._klconfigPassword, "_klconfigPassword");
         this._klconfigPassword.Name = "_klconfigPassword";
         this._klconfigPassword.TextChanged += this.KlconfigPasswordTextChanged;
         // 
         // _klconfigConfirm
         // 
         resources.ApplyResources(this._klconfigConfirm, "_klconfigConfirm");
         this._klconfigConfirm.Name = "_klconfigConfirm";
         this._klconfigConfirm.TextChanged += this.KlconfigPasswordTextChanged;
         // 
         // _rootErrorPanel
         // 
         resources.ApplyResources(this._rootErrorPanel, "_rootErrorPanel");
         this._rootErrorPanel.Controls.Add(this._rootIcon, 0, 0);
         this._rootErrorPanel.Controls.Add(this._rootError, 1, 0);
         this._rootErrorPanel.Name = "_rootErrorPanel";
         // 
         // _rootIcon
         // 
         this._rootIcon.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
         resources.ApplyResources(this._rootIcon, "_rootIcon");
         this._rootIcon.Name = "_rootIcon";
         this._rootIcon.TabStop = false;
         // 
         // _rootError
         // 
         resources.ApplyResources(this._rootError, "_rootError");
         this._rootError.Name = "_rootError";
         // 
         // _klconfigErrorPanel
         // 
         resources.ApplyResources(this._klconfigErrorPanel, "_klconfigErrorPanel");
         this._klconfigErrorPanel.Controls.Add(this.pictureBox1, 0, 0);
         this._klconfigErrorPanel.Controls.Add(this._klconfigError, 1, 0);
         this._klconfigErrorPanel.Name = "_klconfigErrorPanel";
         // 
         // pictureBox1
         // 
         this.pictureBox1.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
         resources.ApplyResources(this.pictureBox1, "pictureBox1");
         this.pictureBox1.Name = "pictureBox1";
         this.pictureBox1.TabStop = false;
         // 
         // _klconfigError
         // 
         resources.ApplyResources(this._klconfigError, "_klconfigError");
         this._klconfigError.Name = "_klconfigError";
         // 
         // PasswordsControl
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         this.Controls.Add(this._layoutPanel);
         this.Name = "PasswordsControl";
         this.ParentChanged += this.PasswordsControlParentChanged;
         this._layoutPanel.ResumeLayout(false);
         this._layoutPanel.PerformLayout();
         this._rootErrorPanel.ResumeLayout(false);
         this._rootErrorPanel.PerformLayout();
         ((ISupportInitialize)(this._rootIcon)).EndInit();
         this._klconfigErrorPanel.ResumeLayout(false);
         this._klconfigErrorPanel.PerformLayout();
         ((ISupportInitialize)(this.pictureBox1)).EndInit();
         this.ResumeLayout(false);
      }

      private IContainer components;

      private TableLayoutPanel _layoutPanel;

      private Label _headerLabel;

      private Label _rootTitle;

      private Label _rootPasswordLabel;

      private Label _confirmRootLabel;

      private Label _klconfigTitle;

      private Label _klconfigPasswordLabel;

      private Label _confirmKlconfigLabel;

      private TextBox _rootPassword;

      private TextBox _rootPasswordConfirm;

      private TextBox _klconfigPassword;

      private TextBox _klconfigConfirm;

      private TableLayoutPanel _rootErrorPanel;
      private PictureBox _rootIcon;
      private Label _rootError;
      private TableLayoutPanel _klconfigErrorPanel;
      private PictureBox pictureBox1;
      private Label _klconfigError;
   }
}
