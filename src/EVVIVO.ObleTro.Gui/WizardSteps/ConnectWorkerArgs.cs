/*
 * Holds the vCenter address and login credentials handed to a connection worker.
 */
using System;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    internal class ConnectWorkerArgs
    {
        public Uri VCenterAddr { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
