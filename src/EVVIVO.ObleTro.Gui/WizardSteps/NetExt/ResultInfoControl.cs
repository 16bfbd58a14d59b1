/*
 * Shows the final wizard page with the outcome of a network extension agent action. Each time the
 * control gets a parent, it reads the shared communication object. If an execution error was
 * recorded, it shows a failure message and reveals a link that opens the log. Otherwise it picks a
 * result text by the wizard action. IsLastStep returning true marks this page as the end of the
 * wizard.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    public class ResultInfoControl : WizardStepControl
    {
        public ResultInfoControl(StepsCommunicationObject communication)
            : base(communication, null)
        {
            InitializeComponent();
        }

        public override string Instructions
        {
            get { return Resources.ResultInfoSubheader; }
        }

        public override bool IsLastStep
        {
            get { return true; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Removal from a parent also raises this event, and nothing is updated then.
            if (Parent == null)
            {
                return;
            }

            // A recorded error takes precedence over the action, and the return keeps the switch
            // below from overwriting the failure text.
            if (CommunicationObject.NetExtConfig.ActionExecutionError != null)
            {
                _infoLabel.Text = Messages.TaskExecutionFailed;
                _openLogFileLink.Text = Resources.ReportInLog;
                _openLogFileLink.Visible = true;

                return;
            }

            switch (CommunicationObject.Action)
            {
                case WizardAction.DeployNetExtAgent:
                    _infoLabel.Text = Resources.DeployNetExtAgentResultInfo;
                    break;

                case WizardAction.RemoveNetExtAgent:
                    _infoLabel.Text = Resources.RemoveNetExtAgentResultInfo;
                    break;

                // For any other action the label is hidden, so no result text shows for actions
                // without a message here.
                default:
                    _infoLabel.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// This is a static handler wired in InitializeComponent, since opening the log needs no
        /// instance state.
        /// </summary>
        private static void OnOpenLogLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Program.Log.OpenWithDefaultTextEditor();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultInfoControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._infoLabel = new System.Windows.Forms.Label();
            this._openLogFileLink = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._infoLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._openLogFileLink, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _infoLabel
            // 
            resources.ApplyResources(this._infoLabel, "_infoLabel");
            this._infoLabel.Name = "_infoLabel";
            // 
            // _openLogFileLink
            // 
            resources.ApplyResources(this._openLogFileLink, "_openLogFileLink");
            this._openLogFileLink.Name = "_openLogFileLink";
            this._openLogFileLink.TabStop = true;
            this._openLogFileLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(OnOpenLogLinkClicked);
            // 
            // ResultInfoControl
            // 
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ResultInfoControl";
            resources.ApplyResources(this, "$this");
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label _infoLabel;
        private System.Windows.Forms.LinkLabel _openLogFileLink;

        #endregion
    }
}
