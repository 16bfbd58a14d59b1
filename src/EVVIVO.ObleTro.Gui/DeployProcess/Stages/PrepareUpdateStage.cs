using System.Diagnostics.CodeAnalysis;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    /// <summary>
    /// This stage prepares data for appliance update.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Just a name.")]
    internal sealed class PrepareUpdateStage : DeployStage
    {
        /// <summary>
        /// Property key under which the original SVM name is saved, so it can be restored after
        /// deployment.
        /// </summary>
        private readonly string _originalSvmNameId;

        public PrepareUpdateStage(StageCommonContext stageCommonContext, string originalSvmNameId)
            : base(stageCommonContext)
        {
            // The key must be a valid string, since it addresses the cached original name.
            Invariant.IsValidString(originalSvmNameId, "originalSvmNameId");

            _originalSvmNameId = originalSvmNameId;
        }

        protected override string GetDescription()
        {
            return Resources.PrepareUpdateStage;
        }

        protected override StageResult WaitChanges()
        {
            // Example: SvmName "svm01" is stored under the key and becomes "svm01_v2". Running
            // this stage twice would store "svm01_v2" and produce "svm01_v2_v2".
            UserInputParams userInputParams = Context.GetUserInputParams();

            // We could just modify a new version of user input parameters and reassign it to the
            // same host in a dictionary, but then we would have to handle certificates re-assigning 
            // as well (see SetHostAssociatedParams() implementation). Certificates handling is 
            // funny enough, and there is a simpler way: we do not need new input parameters - 
            // just update a name of the SVM and save its original name in temporary cache, so
            // we will be able to restore it after deployment.
            Context.SetProperty(_originalSvmNameId, userInputParams.SvmName);

            // Append ('_v2' suffix) to the name of the SVM to create a new one afterwards.
            userInputParams.SvmName = userInputParams.SvmName + "_v2";

            return StageResult.Successful();
        }
    }
}
