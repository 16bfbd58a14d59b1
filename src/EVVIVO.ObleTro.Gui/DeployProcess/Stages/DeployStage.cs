/*
 * Base for one step of a deploy run: Perform reports a progress description through the shared
 * context, then runs the subclass's WaitChanges. Any exception is wrapped into a StageResult, so
 * callers get a result instead of an exception.
 */
using System;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    using Common;
    using Common.ErrorHandling;

    internal abstract class DeployStage
    {
        protected DeployStage(StageCommonContext stageCommonContext)
        {
            Invariant.IsNotNull(stageCommonContext, "stageCommonContext");

            Context = stageCommonContext;
            // New stages default to forward and critical, and sequences override these flags
            // through object initializers after construction.
            IsRollbackStage = false;
            IsCriticalStage = true;
        }

        #region Stage performing management

        public StageResult Perform()
        {
            // Rollback stages all report the same generic rollback description instead of their
            // own.
            string description = IsRollbackStage ? Resources.RollbackDescription : GetDescription();
            Context.ReportProgressCallback(description);
            
            try
            {
                return WaitChanges();
            }
            catch (Exception ex)
            {
                return new StageResult(ex);
            }
        }

        #endregion

        #region Stage description provider

        protected abstract string GetDescription();

        #endregion

        #region Waiting of deployment/configuring process

        protected abstract StageResult WaitChanges();

        #endregion

        #region Properties and fields

        public bool IsRollbackStage { get; set; }
        public bool IsCriticalStage { get; set; }

        protected StageCommonContext Context { get; private set; }

        #endregion
    }
}
