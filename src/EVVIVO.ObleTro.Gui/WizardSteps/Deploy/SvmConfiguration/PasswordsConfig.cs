/*
 * Mutable holder for the current klconfig password and the new root and klconfig passwords.
 */
using System.Windows.Forms;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
    public class PasswordsConfig
    {
        public string CurrentKlconfigPassword { get; set; }
        public string NewRootPassword { get; set; }
        public string NewKlconfigPassword { get; set; }
    }
}
