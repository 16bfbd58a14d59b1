/*
 * Shared state passed to every wizard step. Steps read and write its properties to hand on results
 * such as the vCenter connection, the chosen WizardAction, parsed OVF data and deployment
 * settings. The constructor needs a non-null header callback, creates an empty NetExtConfig, sets
 * DegreeOfParallelism to 1 and turns debug logs off. All other properties start at their default
 * null, zero or false until a step assigns them.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public class StepsCommunicationObject
    {
        public const string VShieldIpProperty =   "vami.ip1.Daldario_Security_for_Virtualization";
        public const string VShieldMaskProperty = "vami.netmask1.Daldario_Security_for_Virtualization";

        public const string GatewayProperty = "vami.gateway.Daldario_Security_for_Virtualization";
        public const string DnsProperty =     "vami.DNS.Daldario_Security_for_Virtualization";
        public const string NetmaskProperty = "vami.netmask0.Daldario_Security_for_Virtualization";
        public const string IpProperty =      "vami.ip0.Daldario_Security_for_Virtualization";

        public const string VmNameProperty =  "vami.hostname";
        public const string TimezoneProperty ="vamitimezone";

        public const string ConfigLogin =     "klconfig";
        public const string ConfigPassword =  "<config-password>";

        /// <summary>
        /// Lists only the gateway, DNS, netmask0 and ip0 keys; the VShield ip1/netmask1 keys are
        /// not in it.
        /// </summary>
        private static readonly string[] _userNetworkProperties =
        {
            GatewayProperty, DnsProperty, NetmaskProperty, IpProperty,
        };

        /// <summary>
        /// A public field, not a property; it starts at 0 and callers update it directly.
        /// </summary>
        public int TimeZoneConfiguringErrorCount;
 
        public StepsCommunicationObject(Action<string> changeWizardHeader)
        {
            // Rejects a null callback at construction, so ChangeWizardHeader is never null
            // afterwards.
            Invariant.IsNotNull(changeWizardHeader, "changeWizardHeader");

            ChangeWizardHeader = changeWizardHeader;
            NetExtConfig = new NetExtConfig();
            DegreeOfParallelism = 1; // can be changed later
            EnableDebugLogsOnSvm = false;
        }


        public Action<string> ChangeWizardHeader { get; private set; }


        /// <summary>
        /// Returns the same static array instance on every call.
        /// </summary>
        public static string[] NetworkProperties
        {
            get { return _userNetworkProperties; }
        }


        /// <summary>
        /// Set by ConnectControl to the first address DNS returns for the entered host.
        /// </summary>
        public string VCenterIP { get; set; }


        public string VCenterEnteredAddress { get; set; }


        public CertificateInfo VCenterCertificateInfo { get; set; }


        /// <summary>
        /// ConnectControl assigns this only after a login whose privileges are sufficient, and sets
        /// it to null while it replaces an earlier session.
        /// </summary>
        public VCenterConnection VCenter { get; set; }


        public WizardAction Action { get; set; }


        public VmImporter Importer { get; set; }


        public VmTasks MachineManager { get; set; }


        public OvaAnalyzer OvaAnalyzer { get; set; }


        public NorvevelServiceInsertionManager ServiceInsertionManager { get; set; }


        public VimApi.OvfParseDescriptorResult OvfParsed { get; set; }


        public Dictionary<string, UserInputParams> DeployParameters { get; set; }


        public PasswordsConfig Passwords { get; set; }


        public VCenterConfig VCenterConfig { get; set; }


        public NagentConfig NagentConfig { get; set; }


        public NetExtConfig NetExtConfig { get; set; }


        public IDictionary<string, VirtualMachine> MachineChanges { get; set; }


        /// <summary>
        /// Counters that start at 0. Steps that run actions add to them.
        /// </summary>
        public int ActionErrors { get; set; }


        public int ActionWarnings { get; set; }


        public VShieldManagerHelper VShieldManager { get; set; }


        /// <summary>
        /// Starts at 1 from the constructor; steps may raise it.
        /// </summary>
        public int DegreeOfParallelism { get; set; }


        public bool MigrateLicense { get; set; }


        public bool UpdateAvBases { get; set; }


        public bool EnableDebugLogsOnSvm { get; set; }
    }
}
