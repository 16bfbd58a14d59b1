/*
 * Security Center IP and SSL port; the port is unsigned, so never negative.
 */
using System;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
    public class NagentConfig
    {
        public string SecurityCenterIp { get; set; }

        public UInt32 SslPort { get; set; }
    }
}
