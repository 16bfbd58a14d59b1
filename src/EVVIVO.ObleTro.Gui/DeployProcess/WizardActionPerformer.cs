/*
 * Runs the deploy, uninstall, reconfigure or update procedure for one host and reports its course
 * through events. Perform raises a start event and builds a StageCommonContext and the stage list
 * for the wizard's chosen action. It runs the stages in order and then raises a completed event
 * with the cumulative result. Every event is marshalled synchronously through the supplied
 * SynchronizationContext. Stages flagged as rollback are skipped on the forward pass and
 * collected. After a critical failure, the ones already reached can undo work in reverse order.
 */
namespace EVVIVO.ObleTro.Gui.DeployProcess
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using Common;
    using Common.ErrorHandling;
    using Stages;
    using WizardSteps;

    internal sealed class WizardActionPerformer
    {
        private readonly StepsCommunicationObject _communicationObject;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_syncContext", Justification = "This sync context is used for calling host and progress update functions")]
        private readonly SynchronizationContext _syncContext;

        #region events

        /// <summary>
        /// Handlers start as empty delegates, so Invoke needs no null check even when nobody has
        /// subscribed.
        /// </summary>
        public event HostProcessingStartedHandler HostProcessingStarted = delegate { };
        public event HostProcessingCompletedEventHandler HostProcessingCompleted = delegate { };
        public event HostProgressChangedEventHandler HostProgressChanged = delegate { };

        #endregion

        public WizardActionPerformer(StepsCommunicationObject communicationObject, SynchronizationContext syncContext)
        {
            Invariant.IsNotNull(communicationObject, "communicationObject");
            Invariant.IsNotNull(syncContext, "syncContext");

            _communicationObject = communicationObject;
            _syncContext = syncContext;
        }

        /// <summary>
        /// The start and completed events are always raised as a pair, because ProcessHost never
        /// lets an exception escape.
        /// </summary>
        public void Perform(HostInfo host)
        {
            RaiseHostProcessingStarted(host);
            CumulativeStageResult result = ProcessHost(host);
            RaiseHostProcessingCompleted(host, result);
        }

        private CumulativeStageResult ProcessHost(HostInfo host)
        {
            // Catches exceptions thrown while building the context or the sequence, such as the
            // unsupported-action exception, and reports them as a single error so that the
            // completed event still fires.
            try
            {
                return PerformDeploySequence(host);
            }
            catch (Exception ex)
            {
                CumulativeStageResult result = new CumulativeStageResult();
                result.AddError(new StageResult(ex));
                return result;
            }
        }

        private CumulativeStageResult PerformDeploySequence(HostInfo host)
        {
            StageCommonContext context = CreateStageCommonContext(host);
            IEnumerable<DeployStage> stages = GetDeployStageSequence(_communicationObject.Action, context);
            return ExecuteSequence(stages);
        }

        private StageCommonContext CreateStageCommonContext(HostInfo host)
        {
            // The callback captures host so that each progress report is attributed to it, and it
            // marshals HostProgressChanged through the sync context.
            Action<string> progressionCallback = (descr) =>
                                                     {
                                                         ExecuteInUiThread(() => HostProgressChanged.Invoke(host, descr));
                                                     };
            return new StageCommonContext(_communicationObject, host.Name, progressionCallback);
        }

        #region HostProcessing Callback functions

        private void RaiseHostProcessingStarted(HostInfo host)
        {
            ExecuteInUiThread(() => HostProcessingStarted.Invoke(host));
        }

        private void RaiseHostProcessingCompleted(HostInfo host, CumulativeStageResult result)
        {
            ExecuteInUiThread(() => HostProcessingCompleted.Invoke(host, result));
        }

        private void ExecuteInUiThread(Action action)
        {
            // Send blocks until the handler has finished, so the next stage does not start before
            // the event has been handled.
            _syncContext.Send(_ => action.Invoke(), null);
        }

        #endregion

        #region Deploy Sequence performing

        private static CumulativeStageResult ExecuteSequence(IEnumerable<DeployStage> stageSequence)
        {
            CumulativeStageResult result = new CumulativeStageResult();
            // Rollback stages are pushed as the loop reaches them, so only the ones placed before
            // the failing stage are collected, and the stack yields them newest first.
            Stack<DeployStage> performedStages = new Stack<DeployStage>();
            foreach (DeployStage stage in stageSequence)
            {
                // Rollback stages never run on the forward pass.
                if (stage.IsRollbackStage)
                {
                    performedStages.Push(stage);
                    continue;
                }

                StageResult stageResult = stage.Perform();
                if (!stageResult.IsSuccessful)
                {
                    // A critical failure records an error, optionally runs the rollback, and stops
                    // the sequence. A non-critical failure becomes a warning and the loop moves
                    // on.
                    if (stage.IsCriticalStage)
                    {
                        result.AddError(stageResult);
                        if (AppSettings.RollbackOnError)
                        {
                            // Example for the install list with RollbackOnError set: if
                            // WaitBootUpStage fails, the stack holds RemovingStage and then
                            // PoweringOffStage, so PoweringOffStage runs first and RemovingStage
                            // second. If UploadingStage fails, the stack is still empty and
                            // nothing is undone.
                            CumulativeStageResult rollbackResult = PerformRollback(performedStages);
                            result.Add(rollbackResult);
                        }

                        return result;
                    }

                    result.AddWarning(stageResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs every rollback stage in enumeration order even when an earlier one fails,
        /// collecting each failure as an error. An empty stack gives an empty result.
        /// </summary>
        private static CumulativeStageResult PerformRollback(IEnumerable<DeployStage> stages)
        {
            CumulativeStageResult result = new CumulativeStageResult();
            foreach (DeployStage stage in stages)
            {
                StageResult stageResult = stage.Perform();
                if (!stageResult.IsSuccessful)
                {
                    result.AddError(stageResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Any action outside the four handled cases falls through to the exception, which
        /// ProcessHost turns into an error result.
        /// </summary>
        private static IEnumerable<DeployStage> GetDeployStageSequence(WizardAction action, StageCommonContext context)
        {
            switch (action)
            {
                case WizardAction.Deploy:
                    return GetInstallSequence(context);
                case WizardAction.Uninstall:
                    return GetUninstallSequence(context);
                case WizardAction.Reconfigure:
                    return GetReconfigureSequence(context);
                case WizardAction.Update:
                    return GetUpdateSequence(context);
            }

            throw new NotSupportedException("Not supported action.");
        }

        /// <summary>
        /// Stages exchange values through the context by string keys such as importLease and
        /// machineToInstall, so a key name must match between the stages that set it and the stages
        /// that read it. A rollback stage only becomes eligible once the loop passes its position,
        /// so where it is placed decides which failures trigger it.
        /// </summary>
        private static IEnumerable<DeployStage> GetInstallSequence(StageCommonContext context)
        {
            return new DeployStage[]
                                         {
                                             new ImportingStage(context, "importLease", "machineToInstall"),
                                             new UploadingStage(context, "importLease"),
                                             new RemovingStage(context, "machineToInstall") { IsRollbackStage = true },
                                             new AutostartSettingsStage(context, "machineToInstall"),
                                             new DrsDisableStage(context, "machineToInstall"),
                                             new PoweringOnStage(context, "machineToInstall"),
                                             new PoweringOffStage(context, "machineToInstall" ) { IsRollbackStage = true },
                                             new WaitBootUpStage(context, "ipAddress", "machineToInstall",
                                                 "vmConfigurator"),
                                             new TimeZoneConfiguringStage(context, "ipAddress", "vmConfigurator") { IsCriticalStage = false },
                                             new ConfiguringStage(context, "ipAddress", "machineToInstall",
                                                 "vmConfigurator"),
                                             new RegisterStage(context, "machineToInstall")
                                         };
        }

        private static IEnumerable<DeployStage> GetUninstallSequence(StageCommonContext context)
        {
            // The machine object is looked up by host in the deploy info and stored under
            // machineToUninstall before the stages that read that key are built.
            VimApi.ManagedObjectReference machineToUninstall = context.DeployInfo.MachineChanges[context.Host].ServerObject;
            context.SetProperty("machineToUninstall", machineToUninstall);

            // No stage here is flagged for rollback, so a critical failure stops the run without
            // undoing earlier steps.
            return new DeployStage[]
                                         {
                                             new UnregisterStage(context, "machineToUninstall"),
                                             new PoweringOffStage(context, "machineToUninstall"),
                                             new RemovingStage(context, "machineToUninstall")
                                         };
        }

        private static IEnumerable<DeployStage> GetReconfigureSequence(StageCommonContext context)
        {
            // Reconfigure passes the machine object straight to its single stage instead of
            // through a context key.
            VimApi.ManagedObjectReference configuredMachine = context.DeployInfo.MachineChanges[context.Host].ServerObject;
            return new DeployStage[]
                                         {
                                             new ReconfigureStage(context, configuredMachine)
                                         };
        }

        private static IEnumerable<DeployStage> GetUpdateSequence(StageCommonContext context)
        {
            // The existing machine is stored under machineToUpdate, while the new one is tracked
            // under importedMachine, so stages can address both side by side.
            VimApi.ManagedObjectReference machineToUpdate = context.DeployInfo.MachineChanges[context.Host].ServerObject;
            context.SetProperty("machineToUpdate", machineToUpdate);

            // Worked rollback example: if ConnectToVShieldStage for importedMachine fails, the
            // stack holds Removing and PoweringOff for importedMachine, then Register and
            // ConnectToVShield for machineToUpdate. They run in reverse: ConnectToVShield and
            // Register for machineToUpdate, then PoweringOff and Removing for importedMachine.
            // Failures in the time zone, ARP table and last three stages only yield warnings.
            return new DeployStage[]
                                         {
                                             new PrepareUpdateStage(context, "originalSvmName"),
                                             new ImportingStage(context, "importLease", "importedMachine"),
                                             new UploadingStage(context, "importLease"),
                                             new RemovingStage(context, "importedMachine") { IsRollbackStage = true },
                                             new AutostartSettingsStage(context, "importedMachine"),
                                             new DrsDisableStage(context, "importedMachine"),                            
                                             new DisconnectFromVShieldStage(context, "importedMachine"),
                                             new PoweringOnStage(context, "importedMachine"),
                                             new PoweringOffStage(context, "importedMachine") { IsRollbackStage = true },
                                             new WaitBootUpStage(context, "importedMachineIp", "importedMachine",
                                                 "vmConfigurator"),
                                             new TimeZoneConfiguringStage(context, "importedMachineIp", "vmConfigurator") { IsCriticalStage = false },
                                             new MigrateSettingsStage(context, "importedMachineIp", "importedMachine",
                                                 "vmConfigurator", "machineToUpdate"),
                                             new ConfiguringStage(context, "importedMachineIp", "importedMachine",
                                                 "vmConfigurator"),
                                             new UpdateBasesStage(context, "vmConfigurator"),
                                             new WaitPolicyStage(context, "importedMachineIp"),                                                 
                                             new UnregisterStage(context, "machineToUpdate"),
                                             new RegisterStage(context, "machineToUpdate") {IsRollbackStage = true},
                                             new DisconnectFromVShieldStage(context, "machineToUpdate"),                                      
                                             new ConnectToVShieldStage(context, "machineToUpdate") { IsRollbackStage = true },
                                             new ConnectToVShieldStage(context, "importedMachine"),
                                             new UpdateHostArpTableStage(context, "vmConfigurator") {IsCriticalStage = false},
                                             new RegisterStage(context, "importedMachine"),
                                             new PoweringOffStage(context, "machineToUpdate") { IsCriticalStage = false },
                                             new RemovingStage(context, "machineToUpdate") { IsCriticalStage = false },
                                             new CompleteUpdateStage(context, "importedMachine", "originalSvmName") { IsCriticalStage = false }
                                         };
        }
        #endregion
    }
}
