/*
 * Actions a wizard can perform; Unselected is the enum's default value, zero.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public enum WizardAction
    {
        Unselected,
        Deploy,
        Update,
        Uninstall,
        Reconfigure,
        DeployNetExtAgent,
        RemoveNetExtAgent,
        ViewSvmList
    }
}
