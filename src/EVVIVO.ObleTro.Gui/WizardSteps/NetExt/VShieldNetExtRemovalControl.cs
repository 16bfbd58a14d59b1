/*
 * A removal wizard step that, during the base class's background work, reads the service insertion
 * configuration state and puts a message into e.Result when removal cannot go ahead. The
 * not-registered and corrupted states each give a fixed message. When registered, it checks for
 * protected clusters or bound distributed port groups and, if any exist, shows a modal warning on
 * the control's thread through Invoke; anything but OK gives a message telling the user to
 * uninstall them first. The next step is PerformRemovalControl.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt {
    internal class VShieldNetExtRemovalControl : VShieldNetExtControl {
        public VShieldNetExtRemovalControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep) {
            NextStep = new PerformRemovalControl(communication, this);
        }

        protected override void DoAdditionalWork(object sender, DoWorkEventArgs e, NorvevelServiceInsertionManager serviceInsertionManager) {
            ConfigurationState configurationState = serviceInsertionManager.GetNorvevelConfigurationState();

            // Any enum value not listed here throws InvalidOperationException rather than being
            // let through silently.
            switch (configurationState) {
                case ConfigurationState.NotRegistered:
                    e.Result = Messages.DaldarioForNetXNotRegistered;
                    return;
                case ConfigurationState.Corrupted:
                    e.Result = Messages.NetXServiceConfigCorrupted;
                    return;
                case ConfigurationState.Registered:
                    string errorMessage;
                    bool canRemove = CanRemoveSolution(serviceInsertionManager, out errorMessage);
                    if (!canRemove) {
                        e.Result = errorMessage;
                        return;
                    }
                    // When registered and removal is allowed, e.Result is left unset.
                    break;
                default:
                    throw new InvalidOperationException("Unexpected configurationState value.");
            }
        }

        /// <summary>
        /// The second button (Cancel) is the default, so pressing Enter does not confirm removal.
        /// </summary>
        private DialogResult ShowWarning() {
            return MessageBox.Show(
                Messages.NetworkProtectionWillBeRemovedMessage,
                Messages.NetworkProtectionWillBeRemovedCaption,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// errMessage stays null on every path that returns true.
        /// </summary>
        private bool CanRemoveSolution(NorvevelServiceInsertionManager serviceInsertionManager, out string errMessage) {
            errMessage = null;

            if (!AnyProtectedClustersOrDvPortGroupsExist(serviceInsertionManager)) {
                return true;
            }

            // DoAdditionalWork receives DoWorkEventArgs and so runs off the UI thread; Invoke runs
            // the message box on the control's thread and blocks until the user answers.
            DialogResult warningResult = (DialogResult)Invoke(new Func<DialogResult>(ShowWarning));
            // Cancel, or closing the box, refuses removal.
            if (warningResult != DialogResult.OK) {
                errMessage = Messages.UninstallAllClustersAndPortGroupsFirst;
                return false;
            }
            return true;
        }

        private static bool AnyProtectedClustersOrDvPortGroupsExist(NorvevelServiceInsertionManager serviceInsertionManager) {
            string[] protectedClusters = serviceInsertionManager.GetProtectedClusterMoids();
            string[] boundDistPortGroups = serviceInsertionManager.GetBoundDvPortGroupMoids();
            // True if either array has at least one moid; both arrays are expected to be non-null.
            return protectedClusters.Length != 0 || boundDistPortGroups.Length != 0;
        }
    }
}
