/*
 * Finishes a deployed machine. It waits for the machine's IP, logs in over SSH, and pushes vCenter
 * credentials, new passwords, connector cluster data, the security center address and the
 * timezone. It then registers the machine with vShield Manager. Each setting runs in its own try
 * block, so a failed step is added to the error list and the later steps still run. Failures
 * before the settings, such as no IP or no SSH login, reach the outer handler and skip everything
 * after them. Any collected error yields one ErrorStage carrying all of them; otherwise the deploy
 * ends with DoneStage.
 */
using System;
using System.Collections.Generic;
using EVVIVO.ObleTro.Common;
using VimApi;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal class ConfiguringStage : DeployStage
    {
        /// <summary>
        /// Passed to WaitIP and also used as the deadline for SSH login retries, so each of the two
        /// waits gets its own ten minutes.
        /// </summary>
        private const int WaitStartMinutes = 10;
        /// <summary>
        /// Pause between SSH login attempts; with the ten-minute deadline this allows at most about
        /// 600 tries, fewer when each attempt itself takes time.
        /// </summary>
        private const int WaitSshMiliseconds = 1000;

        /// <summary>
        /// Reference to the deployed machine, used to find its IP and as the id registered in
        /// vShield Manager.
        /// </summary>
        private readonly ManagedObjectReference _machine;

        public ConfiguringStage(StepsCommunicationObject deployInfo, string hostIP, ManagedObjectReference machine)
            : base(deployInfo, hostIP)
        {
            _machine = machine;
        }

        public override string StageDescription
        {
            get { return Properties.Resources.ConfiguringStage; }
        }

        public override DeployStage WaitChanges()
        {
            var errors = new List<Exception>();
            try
            {
                var machineHelper = new VmInteraction(DeployInfo.VCenter.Service, DeployInfo.VCenter.ServiceContent, _machine);
                // A null or empty IP means the machine gave no address within the wait; nothing
                // can be configured without it, so the outer catch ends the stage.
                string ip = machineHelper.WaitIP(WaitStartMinutes);
                if (string.IsNullOrEmpty(ip))
                    throw new VCenterException(Properties.Messages.UnableToGetMachineIP);

                using (var configurator = new VmConfigurator(ip))
                {
                    // Wait ssh connection
                    DateTime connectStart = DateTime.Now;
                    // Retries the login until it succeeds or the deadline from connectStart has
                    // passed. The deadline is checked only after a failed attempt and a one-second
                    // sleep, so at least one attempt is made, and a success reaches the final
                    // break at once.
                    do
                    {
                        try
                        {
                            configurator.Connect("klconfig", "<default-klconfig-password>");
                        }
                        catch (Exception ex)
                        {
                            Program.Log.WriteException(ex);
                            Program.Log.WriteMessage("Failed to connect through ssh. Trying to reconnect", TraceLevel.Information);
                            // wait ssh connection
                            System.Threading.Thread.Sleep(WaitSshMiliseconds);

                            if (connectStart.AddMinutes(WaitStartMinutes) <= DateTime.Now)
                                break;
                            continue;
                        }
                        break;
                    } while (true);

                    // After the loop a timeout and a success look alike, so the connection state
                    // decides; an unconnected configurator raises SshConnectFailed and skips all
                    // settings.
                    if (!configurator.IsConnected)
                        throw new VCenterException(Properties.Messages.SshConnectFailed);

                    try
                    {
                        // Configuring Norvevel by using ssh connect
                        SvmConfiguration.VCenterConfig info = DeployInfo.VCenterConfig;
                        // A failed credential test is recorded, but ConfigureNorvevel is still
                        // attempted with the same values.
                        configurator.TestVCenterCreds(info.Address, info.Login, info.Password);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new VCenterException(Properties.Messages.IncorrectVCenterCreds, ex));
                    }

                    // Each setting below reads its own values from DeployInfo and wraps any
                    // failure in a VCenterException with a step-specific message, keeping the
                    // original as the inner exception.
                    try
                    {
                        SvmConfiguration.VCenterConfig info = DeployInfo.VCenterConfig;
                        string msg = String.Format("Configuring norvevel. Address:{0} Login:{1}", info.Address, info.Login);
                        Program.Log.WriteMessage(msg, TraceLevel.Debug);
                        configurator.ConfigureNorvevel(info.Address, info.Login, info.Password);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new VCenterException(Properties.Messages.FailedToSetVCenterCreds, ex));
                    }

                    try
                    { // Passwords
                        SvmConfiguration.PasswordsConfig info = DeployInfo.Passwords;
                        configurator.ConfigurePasswords(info.NewRootPassword, info.NewKlconfigPassword);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new VCenterException(Properties.Messages.FailedToSetPasswords, ex));
                    }

                    try
                    { // ksvconnect
                        // The cluster name is built from a resource format and the vCenter IP; the
                        // instance UUID comes from the connected vCenter's about info.
                        string clusterName = String.Format(Properties.Resources.ClusterNameFormat, DeployInfo.VCenterIP);
                        string instanceUuid = DeployInfo.VCenter.ServiceContent.about.instanceUuid;
                        string msg = String.Format("Configuring connector. ClusterName:{0} UUID:{1}", clusterName, instanceUuid);
                        Program.Log.WriteMessage(msg, TraceLevel.Debug);
                        configurator.ConfigureConnector(Program.Language, clusterName, instanceUuid);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new VCenterException(Properties.Messages.FailedTosetClusterInfo, ex));
                    }

                    try
                    { // nagent connect
                        SvmConfiguration.NagentConfig info = DeployInfo.NagentConfig;
                        string msg = String.Format("Configuring SC. Address:{0} Port:{1}", info.SecurityCenterIp, info.SslPort);
                        Program.Log.WriteMessage(msg, TraceLevel.Debug);
                        configurator.ConfigureNagentConnect(info.SecurityCenterIp, info.SslPort);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new VCenterException(Properties.Messages.FailedToSetScConnect, ex));
                    }

                    try
                    { // timezone
                        string msg = String.Format("Configuring timezone. TZID:{0}", Program.TzId);
                        Program.Log.WriteMessage(msg, TraceLevel.Debug);
                        configurator.ConfigureTimezone(Program.TzId);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new VCenterException(Properties.Messages.FailedToSetTimezone, ex));
                    }
                }

                // VShield config
                try
                {
                    // Vendor and solution are registered only when no manager exists yet or the
                    // existing one reports them unregistered; otherwise the manager kept in
                    // DeployInfo by an earlier pass is reused, and only this machine is
                    // registered.
                    if (DeployInfo.VShieldManager == null || !DeployInfo.VShieldManager.IsVendorAndSolutionRegistered)
                    {
                        SvmConfiguration.VShieldConfig info = DeployInfo.VShieldConfig;
                        // The new manager is stored on DeployInfo, so later calls find it there;
                        // it talks to the configured vShield address on port 443 with the
                        // configured login.
                        DeployInfo.VShieldManager = new VShieldManagerHelper(info.IP, 443, info.Login, info.Password)
                        {
                            Vendor = new VendorInfo { Id = SvmConfiguration.VShieldConfig.VendorId, Title = SvmConfiguration.VShieldConfig.VendorTitle, Description = SvmConfiguration.VShieldConfig.VendorDescription },
                            Solution = new SolutionInfo
                            {
                                Id = "<vshield-solution-id>",
                                Title = SvmConfiguration.VShieldConfig.SolutionTitle,
                                Description = SvmConfiguration.VShieldConfig.SolutionDescription,
                                Location = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(SvmConfiguration.VShieldConfig.LocationIP), SvmConfiguration.VShieldConfig.LocationPort)
                            }
                        };

                        Program.Log.WriteMessage("Registering Vendor and Solution in VMware vShield Manager", TraceLevel.Debug);
                        DeployInfo.VShieldManager.RegisterVendorAndSolution(true);
                    }
                    Program.Log.WriteMessage(string.Format("Registering SVM {0} VMware vShield Manager", _machine.Value), TraceLevel.Debug);
                    // Runs for each machine, whether or not vendor registration just happened.
                    DeployInfo.VShieldManager.RegisterSVM(_machine.Value);
                }
                catch (Exception ex)
                {
                    errors.Add(new VCenterException(Properties.Messages.FailedToRegisterInVShield, ex));
                }
            }
            catch (Exception ex)
            {
                // Catches the missing IP, the failed SSH login, and failures while creating or
                // disposing the configurator, and reports them in the same error list.
                errors.Add(ex);
            }

            // Partial success still counts as failure: one collected error is enough to return
            // ErrorStage instead of DoneStage.
            if (errors.Count > 0)
                return new ErrorStage { ExceptionOccured = new MultipleErrorsException(Properties.Messages.ConfiguringErrors, errors) };
            return new DoneStage();
        }
    }
}
