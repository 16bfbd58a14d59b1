/*
 * Selectable product components: file protection or network protection.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public enum ProductComponent
    {
        FileProtection,
        NetworkProtection
    }
}
