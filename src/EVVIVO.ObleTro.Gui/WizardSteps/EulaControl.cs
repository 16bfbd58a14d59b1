/*
 * Wizard page that shows the license text from the parsed OVF, with agree and disagree options.
 * The next page is chosen once in the constructor from the wizard action. Forward navigation
 * follows the agree option: the navigation event is raised with the agree state each time the page
 * gets a parent or the option changes. HandleInput has nothing to store and always accepts.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.Removal;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    /// <summary>
    /// Страница с информацией о лицензионном соглашении (EULA®).
    /// </summary>
    public partial class EulaControl : WizardStepControl
    {
        public EulaControl(StepsCommunicationObject communication, WizardStepControl previuosStep)
            : base(communication, previuosStep)
        {
            InitializeComponent();
            // The next page is chosen at construction, so the action must already be set; an
            // action outside the three handled ones makes this constructor throw.
            NextStep = GetNextStep();
            if (CommunicationObject.Action == WizardAction.Update)
                _explanation.Text =
                    Messages.Update_EulaPrompt;            
        }

        public override string Instructions
        {
            get
            {
                return Resources.ReadEulaPlease;
            }
        }        

        public override bool HandleInput()
        {
            return true;
        }

        /// <summary>
        /// Обработчик события <see cref="Control.ParentChanged"/>.
        /// </summary>
        private void EulaControlParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
                return;
            RaiseNavigationEvent(true, _agreeOption.Checked, true);
            // At each position the alternatives are tried left to right, so "\n\r" and "\r\n" each
            // become one newline before a lone "\n" is tried. For example, "a\r\nb\nc" becomes
            // three lines, while a lone "\r" is left as is.
            var rx = new Regex("\n\r|\r\n|\n");
            // Only the first entry of the OVF's eula array is shown.
            _eula.Text = rx.Replace(
                CommunicationObject.OvfParsed.eula[0], 
                Environment.NewLine);
        }

        /// <summary>
        /// Возвращает следующий шаг
        /// в зависимости от <see cref="WizardStepControl.CommunicationObject"/>.
        /// </summary>
        private WizardStepControl GetNextStep()
        {
            switch (CommunicationObject.Action)
            {
                case WizardAction.Deploy: return new HostListControl(CommunicationObject, this);

                case WizardAction.Update: return new RemovalHostsControl(CommunicationObject, this);

                case WizardAction.DeployNetExtAgent: return new ClusterListControl(CommunicationObject, this);

                default: throw new NotImplementedException();
            }
        }

        private void AgreeOptionCheckedChanged(object sender, EventArgs e)
        {
            RaiseNavigationEvent(true, _agreeOption.Checked, true);
        }
    }
}
