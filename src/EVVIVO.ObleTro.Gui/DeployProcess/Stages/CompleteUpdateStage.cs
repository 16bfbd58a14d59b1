/*
 * Deploy stage that renames a virtual machine through the vCenter service. The machine reference
 * and the new name are not passed in directly but are read from the shared stage context under the
 * two property keys given to the constructor. Earlier stages must have stored both values before
 * this stage runs.
 */
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using VimApi;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    /// <summary>
    /// Переименовывает NORVEVEL.
    /// </summary>
    internal sealed class CompleteUpdateStage : DeployStage
    {
        public CompleteUpdateStage(
            StageCommonContext stageCommonContext,
            string machinePropId,
            string machineNamePropId)
            : base(stageCommonContext)
        {
            // Both keys must be valid strings; they are looked up only later, when WaitChanges
            // runs.
            Invariant.IsValidString(machinePropId, "machinePropId");
            Invariant.IsValidString(machineNamePropId, "machineNamePropId");
            _machinePropId = machinePropId;
            _machineNamePropId = machineNamePropId;
        }

        protected override string GetDescription()
        {
            return Resources.CompleteUpdateStage;
        }

        protected override StageResult WaitChanges()
        {
            var machine = Context.GetProperty<ManagedObjectReference>(_machinePropId);
            string name = Context.GetProperty<string>(_machineNamePropId);
            
            var vim = Context.DeployInfo.VCenter.Service;
            // The stage result depends only on Rename_Task returning without an exception.
            vim.Rename_Task(machine, name);
            
            return StageResult.Successful();
        }
        
        private readonly string _machinePropId;
        private readonly string _machineNamePropId;
    }
}
