/*
 * A deploy stage that, when the deploy info turns on license migration, moves the license database
 * files listed in LicenseDatabaseFiles from the VM being updated through a VmConfigurator stored
 * in the shared stage context. The constructor keeps the property ids under which WaitChanges
 * later looks up the configurator and the VM reference in Context. WaitChanges finds that VM's
 * management IP and passes it, with the klconfig credentials and the file list, to
 * MigrateFilesFromOldSvm. Exceptions raised on that path are logged with the host name and
 * collected. Collected errors turn into a failed StageResult wrapping MultipleErrorsException;
 * when migration is off, the stage only logs and succeeds.
 */
namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages {
    using System;
    using System.Collections.Generic;
    using EVVIVO.ObleTro.Common;
    using EVVIVO.ObleTro.Common.ErrorHandling;
    using EVVIVO.ObleTro.Gui.Logging;
    using EVVIVO.ObleTro.MachineConfiguration;

    using TraceLevel = EVVIVO.ObleTro.Gui.Logging.TraceLevel;

    /// <summary>
    /// Миграция лицензий и настроек NORVEVEL (если включено в параметрах).
    /// </summary>
    internal sealed class MigrateSettingsStage : DeployStage {
        /// <summary>
        /// The three file paths passed as the last argument to MigrateFilesFromOldSvm.
        /// </summary>
        private readonly string[] LicenseDatabaseFiles = new[] {
            "/var/opt/daldario/norvevel/license1.bin",
            "/var/opt/daldario/norvevel/license2.bin",
            "/var/opt/daldario/norvevel/license3.bin",
        };

        private string _machineIpPropId;

        private string _machinePropId;

        private string _machineToUpdatePropId;

        private string _vmConfiguratorPropId;

        public MigrateSettingsStage(StageCommonContext context, string ipAddressPropId,
            string machinePropId, string vmConfiguratorPropId,
            string machineToUpdatePropId)
            : base(context) {
            // Each id is checked here so that an empty id fails when the stage is built, not in
            // the middle of WaitChanges, which uses the ids as keys into Context.
            Invariant.IsValidString(ipAddressPropId, "ipAddressPropId");
            Invariant.IsValidString(machinePropId, "machinePropId");
            Invariant.IsValidString(vmConfiguratorPropId, "vmConfiguratorPropId");
            Invariant.IsValidString(machineToUpdatePropId, "machineToUpdatePropId");

            _machineIpPropId = ipAddressPropId;
            _machinePropId = machinePropId;
            _vmConfiguratorPropId = vmConfiguratorPropId;
            _machineToUpdatePropId = machineToUpdatePropId;
        }

        protected override string GetDescription() {
            return Properties.Resources.MigrateSettingsStage;
        }

        protected override StageResult WaitChanges() {
            var communication = Context.DeployInfo;

            var errors = new List<Exception>();
            try {
                // The configurator must already be in Context and connected; if either Invariant
                // check throws, the catch below logs the exception and it becomes part of the
                // failed stage result.
                var configurator = Context.GetProperty<VmConfigurator>(_vmConfiguratorPropId);
                Invariant.IsNotNull(configurator, _vmConfiguratorPropId);
                Invariant.IsTrue(configurator.IsConnected, String.Format("configurator.IsConnected == false"));

                if (communication.MigrateLicense) {
                    // The reference under _machineToUpdatePropId names the VM whose management IP
                    // becomes the first argument of the migration call.
                    var vmMoref = Context.GetProperty<VimApi.ManagedObjectReference>(_machineToUpdatePropId);
                    var vmInteraction = new VmInteraction(communication.VCenter.Service,
                        communication.VCenter.ServiceContent, vmMoref);

                    string ip = vmInteraction.GetManagementIp();

                    // The current klconfig password comes from the deploy info's Passwords.
                    var migrateExceptions = configurator.MigrateFilesFromOldSvm(ip, "klconfig", communication.Passwords.CurrentKlconfigPassword, "klconfig", "<new-svm-password>", LicenseDatabaseFiles);

                    if (!migrateExceptions.Contains(null)) {
                        errors.AddRange(migrateExceptions);
                    }
                } else {
                    Program.Log.WriteMessage(
                        String.Format("License migration is disabled for host {0}", Context.Host),
                        TraceLevel.Information);
                }
            } catch (Exception e) {
                // Every exception from this block, including lookups and Invariant checks, lands
                // here, so a failure anywhere is reported through the stage result rather than
                // thrown out of the stage.
                Program.Log.WriteException(e, String.Format("License migration failed on host {0}", Context.Host));

                errors.Add(e);
            }

            // Any collected error, whether from the migration call or from the catch, makes the
            // stage fail with the localized migration error message.
            if (errors.Count > 0) {
                return new StageResult(new MultipleErrorsException(Properties.Messages.MigrateLicenseError, errors));
            } else {
                return StageResult.Successful();
            }
        }
    }
}
