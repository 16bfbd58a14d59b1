/*
 * vCenter connection settings that ConfiguringStage passes to the VM configurator, both to test
 * the credentials and to configure the VM's vCenter connection.
 */
using System;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
    public class VCenterConfig
    {
        public string Address { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string UUID { get; set; }
        public Uri Uri { get; set; }

        public bool UseVims { get; set; }
        public CertificateInfo CertificateInfo { get; set; }
        public SslErrorsStartegy SslErrorsStrategy { get; set; }
    }
}
