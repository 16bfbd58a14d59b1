/*
 * Wizard step that runs the repair preparation each time it is placed on a parent: it builds a new
 * RepairData, starts a RegistrationRepairHelper on it and follows the helper's events. Stage
 * events make the matching label bold and progress events drive the bar. The finish event either
 * logs the analysis counts and completes the step, or logs and shows the error. The next step,
 * PrepareResultsControl, is created up front and shares the same communication object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.HostsSecurity.SecurityStateControl;
using sr=EVVIVO.ObleTro.Gui.Properties.Resources;
using Messages=EVVIVO.ObleTro.Gui.Properties.Messages;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    public partial class PrepareStepControl : WizardStepControl
    {
        /// <summary>
        /// Holds the three stage labels in stage order; SetBoldLabel walks this list to decide
        /// which label is bold.
        /// </summary>
        private readonly List<Label> _stageLabels = new List<Label>();
        private static Font _normalFont = SystemFonts.DefaultFont;
        /// <summary>
        /// Static, so one pair of fonts serves every instance; the bold font is built from the
        /// system default font.
        /// </summary>
        private static Font _boldFont = new Font(_normalFont, FontStyle.Bold);

        public PrepareStepControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            _stage1ProgressLabel.Text = sr.Repair_LoadingVmList;
            _stage2ProgressLabel.Text = sr.Repair_DiscoveringActivatedAppliances;
            _stage3ProgressLabel.Text = sr.Repair_Analysis;

            _stageLabels.Add(_stage1ProgressLabel);
            _stageLabels.Add(_stage2ProgressLabel);
            _stageLabels.Add(_stage3ProgressLabel);

            NextStep = new PrepareResultsControl(CommunicationObject, this);
        }

        public override string Instructions
        {
            get { return sr.Repair_PrepareStep; }
        }

        public override bool SkipOnBack
        {
            get
            {
                return true;
            }
        }

        private void ControlParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires when the control is removed, which leaves Parent null and
            // must not restart the work.
            if (Parent == null) return;

            ShowPanel(_progressPanel);
            RaiseNavigationEvent(false, false);
            RaiseLongLoadStarted();

            // A fresh RepairData is created each time the step is shown, before Prepare runs on
            // it; StepFinished later reads its analysisResult.
            CommunicationObject.RepairData = new RepairData(CommunicationObject);
            _helper = new RegistrationRepairHelper();
            _helper.OnProgressChanged += _helper_OnProgressChanged;
            _helper.OnProgressDescriptionChanged += _helper_OnProgressDescriptionChanged;
            _helper.OnOperationFinished += _helper_OnOperationFinished;

            _helper.Prepare(CommunicationObject.RepairData);
        }

        private RegistrationRepairHelper _helper;

        /// <summary>
        /// Stages other than the three listed leave the fonts unchanged.
        /// </summary>
        void _helper_OnProgressDescriptionChanged(RepairData data, RegistrationRepairHelper.Operation operation, RegistrationRepairHelper.OperationStage stage)
        {
            
            // ставим жирный шрифт на лейбл с активной стадией
            switch(stage)
            {
                case RegistrationRepairHelper.OperationStage.LoadingVmList:
                    SetBoldLabel(_stage1ProgressLabel);
                    break;

                case RegistrationRepairHelper.OperationStage.DiscoveringActivatedAppliances:
                    SetBoldLabel(_stage2ProgressLabel);
                    break;

                case RegistrationRepairHelper.OperationStage.Analysis:
                    SetBoldLabel(_stage3ProgressLabel);
                    break;
            }
            

        }

        private void SetBoldLabel(Label label)
        {
            // Exactly one label is bold when the given label is in the list; any other label
            // leaves all three in the normal font.
            foreach(var item in _stageLabels)
            {
                if(item == label)
                    item.Font = _boldFont;
                else
                    item.Font = _normalFont;
            }
        }

        void _helper_OnProgressChanged(RepairData data, RegistrationRepairHelper.Operation operation, int progress)
        {
            if (progress < 0)
            {
                // если есть отрицательный прогресс, значит  у нас марки
                _progressBar.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                _progressBar.Style = ProgressBarStyle.Blocks;
                // A non-negative value must lie within the bar's Minimum and Maximum, or the
                // ProgressBar throws ArgumentOutOfRangeException.
                _progressBar.Value = progress;
            }
           
        }

        void _helper_OnOperationFinished(RepairData data, RegistrationRepairHelper.Operation operation, Exception error)
        {
            StepFinished(error);
        }

        private void StepFinished(Exception error)
        {
            RaiseLongLoadEnded();

            if (error != null)
            {
                Program.Log.WriteException(error);
                ShowErrors(new[] { ExceptionLocalizer.GetLocalizedMessage(error) });
                // On error the step shows the localized message and does not raise completion, so
                // the wizard stays on this step.
                RaiseNavigationEvent(true, false);

                return;
            }

            var result = CommunicationObject.RepairData.analysisResult;
            // The four list sizes from the analysis result are logged at Information level before
            // completion is raised.
            Program.Log.WriteMessage(string.Format(
                "Discovery results: {0} activated NORVEVEL installations, {1} not activated NORVEVEL installations, {2} activated other solutions, {3} incorrect activations",
                result.activatedNorvevelSvms.Count, result.notActivatedNorvevelSvms.Count,
                result.activatedOtherSolutions.Count, result.unknownActivations.Count),
                TraceLevel.Information);

            RaiseCompleteEvent();
        }

        private void ShowPanel(Panel panel)
        {
            // Exactly one panel is visible when either of the two panels is passed; any other
            // panel hides both.
            _errorPanel.Visible = _errorPanel == panel;
            _progressPanel.Visible = _progressPanel == panel;
        }

        private void ShowErrors(IEnumerable<string> errors)
        {
            string errorSep = string.Concat(Environment.NewLine, Environment.NewLine);
            // Each error gets a " - " prefix and entries are separated by a blank line, so errors
            // A and B show as " - A", an empty line, then " - B".
            string[] errorList = errors.Select(s => " - " + s).ToArray();

            _errorListLabel.Text = string.Join(errorSep, errorList);
            ShowPanel(_errorPanel);
        }
    }
}
