using System;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    /// <summary>
    /// Final step of Deploy, Update, Uninstall and Reconfigure: tells how the action ended on the
    /// hosts, from the error and warning counts DeployProcessControl left.
    /// </summary>
    public partial class DeployResultControl : WizardStepControl
    {
        /// <summary>
        /// Takes no previous step, unlike the other steps, which pass theirs to the base.
        /// </summary>
        public DeployResultControl(StepsCommunicationObject communication)
            : base(communication, null)
        {
            InitializeComponent();
        }

        public override string Instructions
        {
            get
            {
                return Pick(CommunicationObject.Action, Resources.DeployResult, Resources.UpdateResult,
                    Resources.RemoveResult, Resources.ReconfigureResult);
            }
        }

        /// <summary>
        /// Always the last step, so nothing follows it.
        /// </summary>
        public override bool IsLastStep
        {
            get { return true; }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // This runs on every attach, so the text is rebuilt from the current counts each time
            // the step is shown. A null Parent means the control was detached.
            if (Parent == null)
            {
                return;
            }

            // Errors outweigh warnings, as they do for each host's own result.
            var action = CommunicationObject.Action;
            string result;
            if (CommunicationObject.ActionErrors > 0)
            {
                result = Pick(action, Resources.DeployErrors, Resources.UpdateErrors, Resources.RemovalErrors, Resources.ReconfigureErrors);
            }
            else if (CommunicationObject.ActionWarnings > 0)
            {
                result = Pick(action, Resources.DeployWarnings, Resources.UpdateWarnings, Resources.RemovalWarnings, Resources.ReconfigureWarnings);
            }
            else
            {
                result = Pick(action, Resources.DeploySuccessful, Resources.UpdateSuccessful, Resources.RemovalSuccessful, Resources.ReconfigureSuccessful);
            }

            // The time zone note is added whatever the outcome above, so a success message can
            // still be followed by it.
            if (CommunicationObject.TimeZoneConfiguringErrorCount > 0)
            {
                result += Environment.NewLine + Environment.NewLine +
                    string.Format(Messages.TimeZoneConfiguringFailedTemplate, CommunicationObject.TimeZoneConfiguringErrorCount);
            }

            _resultLabel.Text = result;
            _openLogFileLink.Text = Resources.ReportInLog;
            // The log link shows only when any of the three counts is above zero. A clean run
            // shows only the result text.
            _openLogFileLink.Visible = CommunicationObject.ActionErrors > 0 || CommunicationObject.ActionWarnings > 0 ||
                CommunicationObject.TimeZoneConfiguringErrorCount > 0;
        }

        /// <summary>
        /// Any action other than Update, Uninstall or Reconfigure falls to the deploy text.
        /// </summary>
        private static string Pick(WizardAction action, string deploy, string update, string removal, string reconfigure)
        {
            switch (action)
            {
                case WizardAction.Update:
                    return update;
                case WizardAction.Uninstall:
                    return removal;
                case WizardAction.Reconfigure:
                    return reconfigure;
                default:
                    return deploy;
            }
        }

        private static void OnOpenLogLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Program.Log.OpenWithDefaultTextEditor();
        }
    }
}
