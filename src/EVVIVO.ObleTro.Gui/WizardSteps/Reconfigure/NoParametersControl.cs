/*
 * Wizard step shown when there is nothing to reconfigure, with its instructions taken from a
 * resource string. The designer wires ParentChanged, so navigation is raised each time the control
 * is placed into a parent.
 */
using System;
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
    public partial class NoParametersControl : WizardStepControl
    {
        public override string Instructions
        {
            get { return Properties.Resources.NoParametersToReconfigure; }
        }

        public NoParametersControl(WizardStepControl previousStep)
        {
            InitializeComponent();
            PreviousStep = previousStep;
        }

        void ControlParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
            {
                return; // Ignore change to null parent
            }

            RaiseNavigationEvent(true, false, true);
        }
    }
}
