/*
 * Deploy stage that makes sure a virtual machine is powered off. It reads the machine reference
 * from the stage context under the property ID given at construction, then checks the machine's
 * runtime state through vCenter. Unless the machine is already off, it starts a power-off task and
 * blocks until that task finishes. A VCenterException while waiting becomes a failed StageResult;
 * other exceptions pass through.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
	internal sealed class PoweringOffStage : DeployStage
	{
		/// <summary>
		/// ID of context property containing ManagedObjectReference of VM to power off
		/// </summary>
		private readonly string _machinePropId;
		
		public PoweringOffStage(StageCommonContext context,
								string machinePropId) : base(context)
		{
		    Invariant.IsValidString(machinePropId, "machinePropId");
			_machinePropId = machinePropId;
		}

		protected override string GetDescription()
		{
			return Resources.PoweringOffStage;
		}

		protected override StageResult WaitChanges()
		{
			var machine = Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);
			var commObject = Context.DeployInfo;
			var taskManager = Context.DeployInfo.MachineManager;
			var properties = new VmInteraction(commObject.VCenter.Service, commObject.VCenter.ServiceContent, machine);

			VimApi.VirtualMachineRuntimeInfo runtimeProperties = properties.GetRuntimeInfo();
			var stateChecker = new VmStateChecker(runtimeProperties);
			// An already powered-off machine needs no task, so the stage also succeeds when run
			// again.
			if (stateChecker.GetState() != VmState.PoweredOff)
			{
				VimApi.ManagedObjectReference powerOffTask = taskManager.StartPowerOff(machine);
				try
				{
					taskManager.WaitTaskFinished(powerOffTask);
				}
				catch (VCenterException ex)
				{
					return new StageResult(ex);
				}
			}
			return StageResult.Successful();
		}
	}
}
