/*
 * Waits on a newly configured virtual machine until a policy is in place. It reads the machine's
 * IP from the shared stage context and opens a VmConfigurator session with the new password from
 * the deploy info. It then polls until the configured timeout. Any exception leaves WaitChanges
 * and is wrapped into a StageResult by the base Perform.
 */
namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    using System;
    using Common;
    using Common.ErrorHandling;
    using Logging;
    using MachineConfiguration;
    using Properties;

    internal sealed class WaitPolicyStage: DeployStage
    {
        /// <summary>
        /// Polling interval passed to WaitForSolvenoPolicy; the overall limit comes from
        /// AppSettings.WaitPolicyTimeout.
        /// </summary>
        private static readonly TimeSpan CheckPeriod = TimeSpan.FromSeconds(5);
        private readonly string _machineIpPropId;

        public WaitPolicyStage(StageCommonContext stageCommonContext, string machineIpPropId)
            : base(stageCommonContext)
        {
            Invariant.IsValidString(machineIpPropId, "machineIpPropId");
            _machineIpPropId = machineIpPropId;
        }

        protected override string GetDescription()
        {
            return Resources.WaitPolicyStage;
        }

        protected override StageResult WaitChanges()
        {
            string ip = Context.GetProperty<string>(_machineIpPropId);

            using (VmConfigurator configurator = new VmConfigurator(ip))
            {
                configurator.Connect("klconfig", Context.DeployInfo.Passwords.NewKlconfigPassword);
                Invariant.IsTrue(configurator.IsConnected, "configurator.IsConnected == false");

                try
                {
                    configurator.WaitForSolvenoPolicy(AppSettings.WaitPolicyTimeout, CheckPeriod);
                }
                catch (SshConfigureException ex)
                {
                    // Only timeouts, recognised by the exception text, get an extra log entry.
                    // Every SshConfigureException is rethrown unchanged.
                    if (ex.Message.Contains("timeout"))
                    {
                        Program.Log.WriteMessage(Messages.WaitPolicyTimeoutReachedError, TraceLevel.Error);
                    }
                    throw;
                }
            }

            return StageResult.Successful();
        }
    }
}
