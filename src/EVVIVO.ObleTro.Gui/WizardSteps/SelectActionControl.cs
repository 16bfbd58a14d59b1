/*
 * Wizard step where the user picks whether to deploy, update, uninstall or reconfigure.
 * HandleInput maps the checked radio button to a WizardAction on the shared communication object
 * and changes the wizard header to match. It then logs the choice and builds the next step from
 * that action, and all four actions lead to a ConnectControl. The update option is hidden and
 * disabled in beta builds. Each time the control gets a parent, the header is reset to the
 * select-action text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public class SelectActionControl : WizardStepControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectActionControl"/> class.
        /// </summary>
        /// <param name="communication">The communication object.</param>
        /// <param name="previousStep">The previous step.</param>
        public SelectActionControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            this.InitializeComponent();

            // Clearing both Visible and Enabled makes the option impossible to see or select in
            // beta builds, and HandleInput checks IsBeta again for Update.
            _updateChoice.Visible = _updateChoice.Enabled = !Program.IsBeta;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectActionControl"/> class.
        /// </summary>
        /// <param name="communication">The communication.</param>
        public SelectActionControl(StepsCommunicationObject communication)
            : this(communication, null)
        {
        }

        /// <summary>
        /// Gets the instructions.
        /// </summary>
        /// <value>The instructions.</value>
        public override string Instructions
        {
            get { return Resources.SelectAction; }
        }

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <returns>True if user could move to next control</returns>
        public override bool HandleInput()
        {
            // Branches are tested in order. _deployChoice starts checked in InitializeComponent,
            // so one branch normally matches.
            if (_deployChoice.Checked)
            {
                CommunicationObject.Action = WizardAction.Deploy;
                this.CommunicationObject.ChangeWizardHeader(Resources.DeployActionHeader);
            }
            else if (_uninstallChoice.Checked)
            {
                this.CommunicationObject.Action = WizardAction.Uninstall;
                this.CommunicationObject.ChangeWizardHeader(Resources.RemoveActionHeader);
            }
            else if (_reconfigureChoice.Checked)
            {
                this.CommunicationObject.Action = WizardAction.Reconfigure;
                this.CommunicationObject.ChangeWizardHeader(Resources.ReconfigureActionHeader);
            }
            else if (_updateChoice.Checked)
            {
                this.CommunicationObject.Action = WizardAction.Update;
                this.CommunicationObject.ChangeWizardHeader(Resources.Update_ActionHeader);

                // This check runs after Action and the header are set. When it throws, they keep
                // the Update values and NextStep is not rebuilt.
                if (Program.IsBeta)
                {
                    throw new NotSupportedException(Messages.NotSupportedInBetaVersion);
                }
            }
            else
            { 
                // This is reached only when no radio button is checked.
                throw new NotImplementedException("Not implemented action");
            }

            Program.Log.WriteMessage(
                "Selected action: " + this.CommunicationObject.Action, Logging.TraceLevel.Debug);

            // NextStep is rebuilt on every call. Going Back and choosing another action replaces
            // the following step with a fresh ConnectControl built for the new Action.
            this.NextStep = GetNextStep();

            return true;
        }

        /// <summary>
        /// Called when the Parent of current object is changed. Update the title of wizard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ControlParentChanged(object sender, EventArgs e)
        {
            // The event also fires when the control is removed. Parent is null then, and the
            // header is left as it is.
            if (this.Parent != null)
            {
                this.CommunicationObject.ChangeWizardHeader(Resources.SelectActionHeader);
            }
        }

        /// <summary>
        /// Gets the next step according to current selection.
        /// </summary>
        /// <returns></returns>
        private WizardStepControl GetNextStep()
        {
            // All four actions share the connection step. The default throw covers any other
            // WizardAction value found on the communication object.
            switch (this.CommunicationObject.Action)
            {
                case WizardAction.Deploy:
                case WizardAction.Update:
                case WizardAction.Uninstall:
                case WizardAction.Reconfigure:
                    return new ConnectControl(this.CommunicationObject, this);

                default:
                    throw new InvalidOperationException("Unexpected action.");
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here and only the
            // base disposal runs.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectActionControl));
            this._deployChoice = new System.Windows.Forms.RadioButton();
            this._reconfigureChoice = new System.Windows.Forms.RadioButton();
            this._updateChoice = new System.Windows.Forms.RadioButton();
            this._uninstallChoice = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._actionsDescriptionLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _deployChoice
            // 
            resources.ApplyResources(this._deployChoice, "_deployChoice");
            this._deployChoice.Checked = true;
            this._deployChoice.Name = "_deployChoice";
            this._deployChoice.TabStop = true;
            this._deployChoice.UseVisualStyleBackColor = true;
            // 
            // _reconfigureChoice
            // 
            resources.ApplyResources(this._reconfigureChoice, "_reconfigureChoice");
            this._reconfigureChoice.Name = "_reconfigureChoice";
            this._reconfigureChoice.TabStop = true;
            this._reconfigureChoice.UseVisualStyleBackColor = true;
            // 
            // _updateChoice
            // 
            resources.ApplyResources(this._updateChoice, "_updateChoice");
            this._updateChoice.Name = "_updateChoice";
            this._updateChoice.UseVisualStyleBackColor = true;
            // 
            // _uninstallChoice
            // 
            resources.ApplyResources(this._uninstallChoice, "_uninstallChoice");
            this._uninstallChoice.Name = "_uninstallChoice";
            this._uninstallChoice.TabStop = true;
            this._uninstallChoice.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._actionsDescriptionLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._uninstallChoice, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this._updateChoice, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._reconfigureChoice, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._deployChoice, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _actionsDescriptionLabel
            // 
            resources.ApplyResources(this._actionsDescriptionLabel, "_actionsDescriptionLabel");
            this._actionsDescriptionLabel.MaximumSize = new System.Drawing.Size(605, 191);
            this._actionsDescriptionLabel.Name = "_actionsDescriptionLabel";
            // 
            // SelectActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SelectActionControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton _deployChoice;
        private System.Windows.Forms.RadioButton _updateChoice;
        private System.Windows.Forms.RadioButton _uninstallChoice;
        private System.Windows.Forms.RadioButton _reconfigureChoice;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label _actionsDescriptionLabel;

        #endregion
    }
}
