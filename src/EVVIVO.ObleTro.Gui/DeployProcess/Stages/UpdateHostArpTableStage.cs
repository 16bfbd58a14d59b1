/*
 * Deployment stage that takes a connected VmConfigurator from the shared stage context, under the
 * property id given to the constructor, and has it ping a fixed address from the SVM. Any failure
 * becomes a failed StageResult instead of an exception, including a missing or disconnected
 * configurator.
 */
namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    using System;
    using EVVIVO.ObleTro.Common.ErrorHandling;
    using EVVIVO.ObleTro.Common;
    using EVVIVO.ObleTro.Gui.Properties;
    using EVVIVO.ObleTro.MachineConfiguration;
    using VimApi;

    internal class UpdateHostArpTableStage : DeployStage
    {
        private string _vmConfiguratorPropId;

        public UpdateHostArpTableStage(StageCommonContext context, string vmConfiguratorPropId)
            : base(context)
        {
            // The id is checked here, at construction, before WaitChanges uses it as the lookup
            // key.
            Invariant.IsValidString(vmConfiguratorPropId, "vmConfiguratorPropId");
            _vmConfiguratorPropId = vmConfiguratorPropId;
        }

        protected override string GetDescription()
        {
            return Resources.UpdateHostArpTableStage;
        }

        protected override StageResult WaitChanges()
        {
            try
            {
                var configurator = Context.GetProperty<VmConfigurator>(_vmConfiguratorPropId);

                // The configurator must exist and already be connected; these checks throw into
                // the outer catch like the ping does.
                Invariant.IsNotNull(configurator, _vmConfiguratorPropId);
                Invariant.IsTrue(configurator.IsConnected, "configurator.IsConnected == false");

                try
                {
                    configurator.PingFromSvm("169.254.1.1");
                }
                catch (Exception ex)
                {
                    Program.Log.WriteException(ex, "Failed to ping ESX host from SVM (ping address169.254.1.1)");
                    // The exception is rethrown after logging so that the outer catch turns it
                    // into a failed StageResult.
                    throw;
                }
            }
            catch (Exception ex)
            {
                return new StageResult(ex);
            }

            return StageResult.Successful();
        }
    }
}
