/*
 * Wizard step for settings shared by every deployment: thin or thick provisioning, and how many
 * hosts to deploy to at once. Setup splits the host-count caption around the numeric box and
 * applies defaults. HandleInput writes the choices into the shared communication object before the
 * wizard moves on to the VM dispositions step.
 */
using System;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using System.Linq;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    public partial class CommonParametersControl : WizardStepControl
    {
        #region Constants
        private const int DefaultDegreeOfParallelism = 5;
        private const string NumPlaceholder = "%N%";
        #endregion

        #region Constructors
        /// <summary>
        /// The next step is created right away and receives this control as its previous step.
        /// </summary>
        public CommonParametersControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            InitializeStep();

            NextStep = new VmDispositionsControl(communication, this);
        }

        public CommonParametersControl(StepsCommunicationObject communication)
            : this(communication, null)
        {
        }
        #endregion

        #region WizardStepControl

        public override string Instructions
        {
            get { return Resources.InputCommonParameters; }
        }

        public override bool HandleInput()
        {
            ClearErrors();

            // With the box unchecked the degree is forced to 1, whatever the up-down shows.
            // Otherwise the up-down value is used, which the designer limits to 2..64. The method
            // always returns true.
            if (_enableParallelDeploymentCheckBox.Checked)
            {
                CommunicationObject.DegreeOfParallelism = Convert.ToInt32(_degreeOfParallelismUpDown.Value);
            }
            else
            {
                CommunicationObject.DegreeOfParallelism = 1;
            }

            foreach (UserInputParams deployment in CommunicationObject.DeployParameters
                .Select(keyValue => keyValue.Value))
            {
                // Every deployment gets the same tag, "thin" or "thick". With no deployments
                // nothing is written, but the choice is still logged.
                deployment.Provisioning = (string)(_thickOption.Checked ? _thickOption.Tag : _thinOption.Tag);
            }

            Program.Log.WriteMessage("Provisioning: " + (string)(_thickOption.Checked ? _thickOption.Tag : _thinOption.Tag), TraceLevel.Debug);
            Program.Log.WriteMessage("DegreeOfParallelism: " + CommunicationObject.DegreeOfParallelism, TraceLevel.Debug);

            return true;
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorLayout; }
        }
        #endregion

        #region Init

        private void InitializeStep()
        {
            InitializeNumberOfHostsLabels();
            ClearErrors();
            _numOfHostsTableLayout.Enabled = _enableParallelDeploymentCheckBox.Checked;

            _degreeOfParallelismUpDown.Value = DefaultDegreeOfParallelism;
            _degreeOfParallelismUpDown.LostFocus += UpdateDegreeOfParallelismControl;
        }

        /// <summary>
        /// If the user clears the text and leaves the box, the text is restored from the last
        /// committed Value.
        /// </summary>
        private void UpdateDegreeOfParallelismControl(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_degreeOfParallelismUpDown.Text))
            {
                _degreeOfParallelismUpDown.Text = _degreeOfParallelismUpDown.Value.ToString();
            }
        }

        /// <summary>
        /// Splits the caption at %N%, so "Use %N% hosts" gives "Use " and " hosts" on either side
        /// of the up-down; a caption without the placeholder fails the check.
        /// </summary>
        private void InitializeNumberOfHostsLabels()
        {
            string resourceString = Resources.CommonParams_NumOfHosts;
            int numericPlaceholderPos = resourceString.IndexOf(NumPlaceholder);
            Invariant.IsTrue(numericPlaceholderPos >= 0,
                "Missing %N%-placeholder in resource string.");

            int part2Start = numericPlaceholderPos + NumPlaceholder.Length;

            _numberOfHostsPart1Label.Text = resourceString.Substring(0, numericPlaceholderPos);
            _numberOfHostsPart2Label.Text = resourceString.Substring(part2Start);
        }
        #endregion

        #region Instance methods

        private void OnEnableParallelDeployChanged(object sender, EventArgs e)
        {
            _numOfHostsTableLayout.Enabled = _enableParallelDeploymentCheckBox.Checked;
        }
        #endregion
    }
}
