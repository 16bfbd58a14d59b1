/*
 * Checks the wizard's first step and its Back and Next buttons: Back is off on the first step,
 * Next follows the chosen protection type to its action step, and Back returns to the first step.
 */
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    public class WizardFormTests
    {
        [Fact]
        public void StartsOnProtectionTypeAndNextLeadsToTheChosenProtectionsActions()
        {
            // Needed before building WizardForm, whose steps use the Program properties that Init
            // sets.
            ProgramState.Init();
            using (var form = new WizardForm("", ""))
            {
                form.Show();
                Assert.IsType<ProtectionTypeControl>(form.CurrentStep);
                var next = ProgramState.Find<Button>(form, "_nextButton");
                var back = ProgramState.Find<Button>(form, "_backButton");
                // The first step has nothing to go back to.
                Assert.False(back.Enabled);

                // With the default choice, Next leads to SelectActionControl.
                next.PerformClick();
                Assert.IsType<SelectActionControl>(form.CurrentStep);
                Assert.True(back.Enabled);

                back.PerformClick();
                var protectionType = Assert.IsType<ProtectionTypeControl>(form.CurrentStep);
                // Choosing the network protection option makes Next lead to a different action
                // step.
                ProgramState.Find<RadioButton>(protectionType, "_networkProtection").Checked = true;
                next.PerformClick();
                Assert.IsType<SelectNetExtActionControl>(form.CurrentStep);
            }
        }
    }
}
