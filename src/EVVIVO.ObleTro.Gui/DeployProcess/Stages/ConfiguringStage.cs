/*
 * Pushes the wizard's settings onto the security VM through the VmConfigurator that another stage
 * stored in the shared context. In order, it optionally turns on debug logging, tests the vCenter
 * credentials, sets the storage locale, configures the vCenter connection, sets the passwords,
 * sends cluster info to the connector and sets the security center address. Each step has its own
 * try, so a failed step does not stop the later ones. Failures are wrapped in a VCenterException
 * with a localized message and collected, while debug-logging failures are only written to the
 * log. Any collected error turns into one failed StageResult holding a MultipleErrorsException.
 */
using System;
using System.Collections.Generic;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class ConfiguringStage : DeployStage
    {
        private const int WaitStartMinutes = 10;
        private const int WaitSshMiliseconds = 1000;
        private readonly string _ipAddressPropId;
        private readonly string _machinePropId;
        private string _vmConfiguratorPropId;

        /// <summary>
        /// The three ids are keys into the shared context's property bag and must be non-empty.
        /// </summary>
        public ConfiguringStage(StageCommonContext context, string ipAddressPropId, string machinePropId, string vmConfiguratorPropId)
            : base(context)
        {
            Invariant.IsValidString(ipAddressPropId, "ipAddressPropId");
            Invariant.IsValidString(machinePropId, "machinePropId");
            Invariant.IsValidString(vmConfiguratorPropId, "vmConfiguratorPropId");

            _ipAddressPropId = ipAddressPropId;
            _machinePropId = machinePropId;
            _vmConfiguratorPropId = vmConfiguratorPropId;
        }

        protected override string GetDescription()
        {
            return Properties.Resources.ConfiguringStage;
        }

        protected override StageResult WaitChanges()
        {
            // Errors pile up here so that every step is attempted and all failures are reported
            // together.
            var exceptions = new List<Exception>();

            try
            {
                StepsCommunicationObject deployInfo = Context.DeployInfo;

                VCenterConfig vCenterConfig = deployInfo.VCenterConfig;
                // If this or the configurator checks below throw, the outer catch records the
                // exception unwrapped and no configuration step runs.
                Invariant.IsNotNull(vCenterConfig, "VCenterConfig");

                // GetProperty throws if no earlier stage stored a configurator under this id.
                VmConfigurator configurator = Context.GetProperty<VmConfigurator>(_vmConfiguratorPropId);
                Invariant.IsNotNull(configurator, _vmConfiguratorPropId);

                // Every call below talks to the VM, so an unconnected configurator stops the stage
                // before any step.
                Invariant.IsTrue(configurator.IsConnected, "configurator.IsConnected == false");

                try
                {
                    // A failure here is logged only and does not make the stage fail.
                    if (deployInfo.EnableDebugLogsOnSvm)
                    {
                        configurator.EnableNorvevelDebug();
                    }
                }
                catch (Exception ex)
                {
                    Program.Log.WriteException(ex, "Failed to enable debug logs on SVM");
                }

                try
                {
                    // A failed credential test is recorded, but the remaining steps still run,
                    // including ConfigureNorvevel with the same credentials.
                    configurator.TestVCenterCreds( vCenterConfig.Address, vCenterConfig.Login, vCenterConfig.Password, vCenterConfig.CertificateInfo, vCenterConfig.UUID,
                                                   vCenterConfig.UseVims, vCenterConfig.SslErrorsStrategy);
                }
                catch (Exception ex)
                {
                    exceptions.Add(new VCenterException(Properties.Messages.IncorrectVCenterCreds, ex));
                }

                try
                {
                    string message = string.Format("Configuring storage. locale:{0}", Program.Language);
                    Program.Log.WriteMessage(message, TraceLevel.Debug);
                    
                    // The UI language is what is sent to the VM as the storage locale.
                    configurator.ConfigureStorage(Program.Language);
                }
                catch (Exception ex)
                {
                    exceptions.Add(new VCenterException(Properties.Messages.FailedToSetLocalizationParameters, ex));
                }

                try
                {
                    string message = string.Format("Configuring norvevel. Address:{0} Login:{1}", vCenterConfig.Address, vCenterConfig.Login);
                    Program.Log.WriteMessage(message, TraceLevel.Debug);

                    configurator.ConfigureNorvevel(vCenterConfig.Address, vCenterConfig.Login, vCenterConfig.Password, vCenterConfig.CertificateInfo, vCenterConfig.UUID,
                                              vCenterConfig.UseVims, vCenterConfig.SslErrorsStrategy);
                }
                catch (Exception ex)
                {
                    exceptions.Add(new VCenterException(Properties.Messages.FailedToSetVCenterCreds, ex));
                }

                try
                {
                    PasswordsConfig passConfig = deployInfo.Passwords;
                    // Both new passwords come from the wizard's password settings.
                    configurator.ConfigurePasswords(passConfig.NewRootPassword, passConfig.NewKlconfigPassword);
                }
                catch (Exception ex)
                {
                    exceptions.Add(new VCenterException(Properties.Messages.FailedToSetPasswords, ex));
                }

                try
                {
                    // The cluster name is the resource format filled in with the vCenter IP.
                    string clusterName = string.Format(Properties.Resources.ClusterNameFormat, deployInfo.VCenterIP);
                    // A null anywhere in this chain throws inside this try and is recorded as a
                    // cluster-info failure.
                    string instanceUuid = deployInfo.VCenter.ServiceContent.about.instanceUuid;

                    string message = string.Format("Configuring connector. ClusterName:{0} UUID:{1}", clusterName, instanceUuid);
                    Program.Log.WriteMessage(message, TraceLevel.Debug);

                    configurator.ConfigureConnector(Program.Language, clusterName, instanceUuid);
                }
                catch (Exception ex)
                {
                    exceptions.Add(new VCenterException(Properties.Messages.FailedTosetClusterInfo, ex));
                }

                try
                {
                    // Runs after ConfigureConnector, and both calls share one try, so a failure in
                    // connector debug skips nagent debug.
                    if (deployInfo.EnableDebugLogsOnSvm)
                    {
                        configurator.EnableConnectorDebug();
                        configurator.EnableNagentDebug();
                    }
                }
                catch (Exception ex)
                {
                    Program.Log.WriteException(ex, "Failed to enable connector and nagent debug logs on SVM");
                }

                try
                {
                    NagentConfig nagentConfig = deployInfo.NagentConfig;
                    string message = string.Format("Configuring SC. Address:{0} Port:{1}", nagentConfig.SecurityCenterIp, nagentConfig.SslPort);
                    Program.Log.WriteMessage(message, TraceLevel.Debug);

                    // The security center address and SSL port come from the wizard's nagent
                    // settings.
                    configurator.ConfigureNagentConnect(nagentConfig.SecurityCenterIp, nagentConfig.SslPort);
                }
                catch (Exception ex)
                {
                    exceptions.Add(new VCenterException(Properties.Messages.FailedToSetScConnect, ex));
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the per-step tries reach here, chiefly from the context and
                // configurator lookups above.
                exceptions.Add(ex);
            }

            if (exceptions.Count > 0)
            {
                // All collected errors go into one result under a common localized heading.
                return new StageResult(new MultipleErrorsException(Properties.Messages.ConfiguringErrors, exceptions));
            }

            return StageResult.Successful();
        }
    }
}
