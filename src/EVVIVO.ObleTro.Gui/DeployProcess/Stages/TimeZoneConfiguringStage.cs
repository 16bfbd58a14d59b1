/*
 * Looks up a VM configurator in the shared stage context, using the property id given at
 * construction, and applies the program-wide time zone through it. It logs the zone id before the
 * call. Any exception from the call becomes a failed stage result and adds one to a shared error
 * count; otherwise the stage succeeds.
 */
using System.Threading;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    /// <summary>
    /// Stage of configuring the time zone on VMs.
    /// </summary>
    sealed class TimeZoneConfiguringStage : DeployStage
    {
        readonly string _machineIpPropId;
        private string _vmConfiguratorPropId;

        #region Constructors
        /// <summary>
        /// Both property ids are only validated and stored here; their values are not read until
        /// WaitChanges runs.
        /// </summary>
        public TimeZoneConfiguringStage(StageCommonContext stageCommonContext, string machineIpPropId, string vmConfiguratorPropId)
            : base(stageCommonContext)
        {
            Invariant.IsValidString(machineIpPropId, "machineIpPropId");
            Invariant.IsValidString(vmConfiguratorPropId, "vmConfiguratorPropId");

            _machineIpPropId = machineIpPropId;
            _vmConfiguratorPropId = vmConfiguratorPropId;
        }
        #endregion
        #region DeployStage

        protected override string GetDescription()
        {
            return Resources.ConfiguringStage;
        }

        protected override StageResult WaitChanges()
        {
            string machineIp = Context.GetProperty<string>(_machineIpPropId);
            var configurator = Context.GetProperty<VmConfigurator>(_vmConfiguratorPropId);
            // These checks sit outside the try block, so a missing or disconnected configurator is
            // not counted in the time zone error count or turned into a failed result here.
            Invariant.IsNotNull(configurator, _vmConfiguratorPropId);
            Invariant.IsTrue(configurator.IsConnected, "configurator.IsConnected == false");

            try
            {
                var message = string.Format("Configuring timezone. TZID:{0}", Program.TzId);
                Program.Log.WriteMessage(message, TraceLevel.Debug);

                configurator.ConfigureTimezone(Program.TzId);

            }
            catch (System.Exception e)
            {
                // The count lives in shared deploy info, so it is incremented atomically and
                // concurrent failures are not lost.
                Interlocked.Increment(ref Context.DeployInfo.TimeZoneConfiguringErrorCount);
                return new StageResult(e, Messages.FailedToSetTimezone);
            }

            return StageResult.Successful();
        }
        #endregion
    }
}
