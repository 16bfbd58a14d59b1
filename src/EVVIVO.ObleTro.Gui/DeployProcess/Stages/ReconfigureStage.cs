/*
 * Deploy stage that reconfigures a deployed virtual machine over its management IP. It connects a
 * VmConfigurator as klconfig with the current password, pushes the vCenter connection settings
 * when the wizard collected them, and sets a new klconfig password when one was entered. The
 * configurator is disposed when the block ends. Any exception from these calls passes to the
 * caller, since only the success result is built here.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.MachineConfiguration;
using VimApi;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
	internal sealed class ReconfigureStage : DeployStage
	{
		private readonly ManagedObjectReference _machineToReconfigure;

		public ReconfigureStage(StageCommonContext context, ManagedObjectReference machineToReconfigure) : base(context)
		{
		    Invariant.IsNotNull(machineToReconfigure, "machineToReconfigure");
			_machineToReconfigure = machineToReconfigure;
		}

		protected override string GetDescription()
		{
			return Resources.ReconfigureStage;
		}

		protected override StageResult WaitChanges()
		{
			StepsCommunicationObject commObject = Context.DeployInfo;
			var propIteractions = new VmInteraction(commObject.VCenter.Service, commObject.VCenter.ServiceContent,
													_machineToReconfigure);
			string managementIp = propIteractions.GetManagementIp();
			using (var configurator = new VmConfigurator(managementIp))
			{
				configurator.Connect("klconfig", commObject.Passwords.CurrentKlconfigPassword);
				if (commObject.VCenterConfig != null)
				{
					WizardSteps.Deploy.SvmConfiguration.VCenterConfig info = commObject.VCenterConfig;
					configurator.ReconfigureNorvevel(info.Address, info.Login, info.Password,
												info.CertificateInfo, info.UUID, info.UseVims, info.SslErrorsStrategy);
				}
				// The password change comes after the vCenter settings, and both run over the
				// session opened with the current password.
				if (!string.IsNullOrEmpty(commObject.Passwords.NewKlconfigPassword))
				{
					WizardSteps.Deploy.SvmConfiguration.PasswordsConfig passwords = commObject.Passwords;
					configurator.ConfigureKlconfig(passwords.NewKlconfigPassword);
				}
			}
			return StageResult.Successful();
		}
	}
}
