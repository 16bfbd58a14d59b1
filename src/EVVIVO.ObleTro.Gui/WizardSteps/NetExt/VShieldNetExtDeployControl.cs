/*
 * Deployment variant of the vShield connection step. After connecting, it reads the NetX
 * configuration state and records on the shared NetExtConfig whether versioned deployment specs
 * need updating. A registered or not registered state continues to OvfUrlControl, and the
 * registered case also saves the current OVF URL. A corrupted configuration instead returns an
 * error text as the work result.
 */
using System;
using System.ComponentModel;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    public sealed class VShieldNetExtDeployControl : VShieldNetExtControl
    {
        public VShieldNetExtDeployControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
        }

        protected override void DoAdditionalWork(object sender, DoWorkEventArgs e,
            NorvevelServiceInsertionManager serviceInsertionManager)
        {
            bool shouldUpdateVersionedDeploymentSpecs;

            var configState = serviceInsertionManager.GetNorvevelConfigurationState(out shouldUpdateVersionedDeploymentSpecs);
            // Set before the switch, so the flag is stored even when the state is Corrupted.
            CommunicationObject.NetExtConfig.updateVersionedDeploymentSpecs = shouldUpdateVersionedDeploymentSpecs;

            switch (configState)
            {
                case ConfigurationState.Registered:
                {
                    // Only the registered case records OvfUrlBefore; in the NotRegistered case it
                    // keeps whatever value it had.
                    CommunicationObject.NetExtConfig.OvfUrlBefore = serviceInsertionManager.GetOvfUrl();

                    NextStep = new OvfUrlControl(CommunicationObject, this);

                    break;
                }

                case ConfigurationState.NotRegistered:
                {
                    NextStep = new OvfUrlControl(CommunicationObject, this);

                    break;
                }

                case ConfigurationState.Corrupted:
                {
                    // No NextStep is assigned. The string becomes the work result, which the base
                    // step displays as an error.
                    e.Result = Messages.NetXServiceConfigCorrupted;
                    break;
                }

                default:
                    // Thrown inside background work, so it surfaces as the work's error rather
                    // than a message.
                    throw new InvalidOperationException("Unexpected ConfigurationState value.");
            }
        }
    }
}
