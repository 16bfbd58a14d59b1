using System.Diagnostics.CodeAnalysis;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Properties;
using VimApi;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    /// <summary>
    /// The stage imports OVF and creates an instance of svm on ESX host.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Just a name.")]
    internal sealed class ImportingStage : DeployStage
    {
        /// <summary>
        /// Keys under which the import lease and the created VM reference are kept for later
        /// stages.
        /// </summary>
        private readonly string _leaseInfoId;
        private readonly string _machinePropId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportingStage"/> class.
        /// </summary>
        /// <param name="context">The common context of installation process.</param>
        /// <param name="leaseInfoId">Id of properly, into which store result of the importing.</param>
        /// <param name="machinePropId">Id of properly, into which store id of the machine which was created during import.</param>
        public ImportingStage(StageCommonContext context, string leaseInfoId, string machinePropId)
            : base(context)
        {
            Invariant.IsValidString(leaseInfoId, "leaseInfoId");
            Invariant.IsValidString(machinePropId, "machinePropId");

            _leaseInfoId = leaseInfoId;
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Resources.ImportingStage;
        }

        protected override StageResult WaitChanges()
        {
            string host = Context.Host;
            // The indexer throws KeyNotFoundException when no parameters were registered for this
            // host.
            UserInputParams userParams = Context.DeployInfo.DeployParameters[host];

            VmImporter importer = Context.DeployInfo.Importer;
            HttpNfcLeaseInfo leaseInfo = importer.Import(userParams);

            // After the import process machine is imported into vCenter, therefore we require to save
            // information about imported machine to roll it back.
            Context.SetProperty(_leaseInfoId, leaseInfo);
            // entity is the reference of the imported VM. Both values are saved only after Import
            // returns, so nothing is recorded if Import throws.
            Context.SetProperty(_machinePropId, leaseInfo.entity);

            return StageResult.Successful();
        }
    }
}
