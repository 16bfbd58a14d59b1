/*
 * Repairer over the analysis result's notActivatedNorvevelSvms list that activates the SVM named
 * by each enabled task's moid, without looking at task.type as the base dispatch does.
 */
using EVVIVO.ObleTro.Gui.VShieldApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    class NotActivatedNorvevelRepairer : RepairerBase
    {
        public NotActivatedNorvevelRepairer(RepairData data)
            : base(data, data.analysisResult.notActivatedNorvevelSvms)
        {
        }

        protected override void ProcessTask(RepairData data, VShieldManagerClient vshield, RepairTask task)
        {
            vshield.ActivateSvm(task.moid);
        }
    }
}
