/*
 * Updates anti-virus bases through a VmConfigurator kept in the stage context. When the deploy
 * info has base updates turned off, the stage logs that and succeeds without touching the
 * configurator. Otherwise the update runs with AppSettings.WaitBasesUpdateTimeout and CheckPeriod.
 * Any exception it throws is logged and wrapped in a FailedToUpdateBases error as the stage
 * result.
 */
using System;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class UpdateBasesStage : DeployStage
    {
        /// <summary>
        /// Five-second interval passed to UpdateBases together with the overall timeout.
        /// </summary>
        private static readonly TimeSpan CheckPeriod = TimeSpan.FromSeconds(5);

        private readonly string _vmConfiguratorPropId;

        public UpdateBasesStage(StageCommonContext stageCommonContext, string vmConfiguratorPropId)
            : base(stageCommonContext)
        {
            Invariant.IsValidString(vmConfiguratorPropId, "vmConfiguratorPropId");

            _vmConfiguratorPropId = vmConfiguratorPropId;
        }

        protected override string GetDescription()
        {
            return Properties.Resources.UpdateBasesStage;
        }

        protected override StageResult WaitChanges()
        {
            // Returning here means the configurator need not exist or be connected when updates
            // are disabled.
            if (!Context.DeployInfo.UpdateAvBases)
            {
                Program.Log.WriteMessage("AVBases update is disabled for host " + Context.Host, Logging.TraceLevel.Information);
                return StageResult.Successful();
            }

            var configurator = Context.GetProperty<VmConfigurator>(_vmConfiguratorPropId);
            // These checks run before the try block, so anything they raise is not turned into a
            // stage result.
            Invariant.IsNotNull(configurator, "vmConfigurator");
            Invariant.IsTrue(configurator.IsConnected, "configurator.IsConnected == false");
            try
            {
                configurator.UpdateBases(AppSettings.WaitBasesUpdateTimeout, CheckPeriod);
                return StageResult.Successful();
            }
            catch(Exception ex)
            {
                Program.Log.WriteException(ex, "AVBases udpate failed on host " + Context.Host);
                // The original exception is kept as the inner exception, so the localized message
                // still carries the cause.
                return new StageResult(new Exception(Properties.Messages.FailedToUpdateBases, ex));
            }
        }
    }
}
