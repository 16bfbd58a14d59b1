using System.IO;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure;
using EVVIVO.ObleTro.MachineConfiguration;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>The Reconfigure job for an appliance deployed on 127.0.0.11 at 127.0.0.23.</summary>
    public class ReconfigureTests
    {
        /// <summary>
        /// Klconfig is the klconfig password the appliance gets from DeployOne; the tests later log
        /// in with it or expect it in the state file.
        /// </summary>
        private const string Appliance = "127.0.0.23", Klconfig = "Kl!23456";

        /// <summary>
        /// Deploys the appliance and goes through the reconfigure steps with the given klconfig
        /// password, keeping the vCenter account or changing it to the reader's, up to the
        /// password step.
        /// </summary>
        private static WizardForm WalkToPasswordStep(string folder, string klconfig, bool changeAccount)
        {
            DeployTests.DeployOne(folder, Appliance);
            var form = WizardDriver.Open("_endpointProtection", "_reconfigureChoice");
            WizardDriver.Connect(form);
            // Setting the first cell of row 0 to true ticks the only host offered before Next.
            ProgramState.Find<DataGridView>(form.CurrentStep, "_hostsView").Rows[0].Cells[0].Value = true;
            WizardDriver.Next(form);
            // A wrong password passes this step too, as ReconfigureRefusesWhatItCannotDo shows by
            // reaching later steps with "wrong".
            WizardDriver.Set(form.CurrentStep, "_passwordInput", klconfig);
            WizardDriver.Next(form);
            Assert.IsType<ReconfigureNorvevelControl>(form.CurrentStep);
            ProgramState.Find<RadioButton>(form.CurrentStep, changeAccount ? "_changeChoice" : "_noChangesChoice").Checked = true;
            if (changeAccount)
            {
                // The same address as StandInVCenter.SdkUrl, so the reader account is checked
                // against the same served inventory.
                WizardDriver.Set(form.CurrentStep, "_addressInput", "127.0.0.10");
                WizardDriver.Set(form.CurrentStep, "_loginInput", StandInVCenter.Reader);
                WizardDriver.Set(form.CurrentStep, "_passwordInput", StandInVCenter.ReaderPassword);
            }
            WizardDriver.Next(form);
            Assert.IsType<PasswordReconfigureControl>(form.CurrentStep);
            return form;
        }

        /// <summary>An appliance may use VIIS from version 3.1 on, a later major version included.</summary>
        [Fact]
        public void ApplianceVersionsBefore31AreTooOldForVims()
        {
            // GetMethod returns null if the private static method is renamed or made non-static,
            // and Invoke then throws instead of failing an assertion.
            var isOld = typeof(ReconfigureNorvevelControl).GetMethod("IsOldProductVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // 3.0.4 is below 3.1 and so counts as old; 4.0 is a later major version and does not.
            Assert.Equal(true, isOld.Invoke(null, new object[] { "3.0.4" }));
            Assert.Equal(false, isOld.Invoke(null, new object[] { "4.0" }));
        }

        private static void NewPassword(WizardForm form, string password, string confirmation)
        {
            ProgramState.Find<RadioButton>(form.CurrentStep, "_changeChoice").Checked = true;
            WizardDriver.Set(form.CurrentStep, "_passwordInput", password);
            WizardDriver.Set(form.CurrentStep, "_confirmInput", confirmation);
            // With a mismatched confirmation Next leaves the wizard on the password step and shows
            // an error label.
            WizardDriver.Next(form);
        }

        private static string[] State(string folder)
        {
            // The appliance's state file, one key=value per line, which Assert.Contains matches as
            // whole lines.
            return File.ReadAllLines(Path.Combine(folder, "appliances", Appliance, "state"));
        }

        [Fact]
        public void ReconfiguringGivesTheApplianceTheNewAccountAndPassword()
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            using (var form = WalkToPasswordStep(folder, Klconfig, true))
            {
                NewPassword(form, "N3w!pass", "N3w!pass");
                Assert.IsType<ReadyToReconfigureControl>(form.CurrentStep);
                Assert.Equal(0, DeployTests.Communication(DeployTests.Deploy(form)).ActionErrors);
            }
            Assert.Contains("vcenter_login=" + StandInVCenter.Reader, State(folder));
            // After the job, the old klconfig password no longer opens a session.
            Assert.ThrowsAny<System.Exception>(() => new VmConfigurator(Appliance).Connect("klconfig", Klconfig));
            var configurator = new VmConfigurator(Appliance);
            // IsConnected is false until Connect succeeds and false again after Dispose.
            Assert.False(configurator.IsConnected);
            configurator.Connect("klconfig", "N3w!pass");
            Assert.True(configurator.IsConnected);
            configurator.Dispose();
            Assert.False(configurator.IsConnected);
        }

        /// <summary>
        /// Mismatched new passwords are refused on their step; with nothing to change the wizard
        /// ends on NoParametersControl; a wrong klconfig password fails the reconfiguration, and
        /// the appliance keeps its settings.
        /// </summary>
        [Fact]
        public void ReconfigureRefusesWhatItCannotDo()
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            using (var form = WalkToPasswordStep(folder, "wrong", false))
            {
                // The confirmation lacks the final "s", so the step refuses it.
                NewPassword(form, "N3w!pass", "N3w!pas");
                Assert.IsType<PasswordReconfigureControl>(form.CurrentStep);
                Assert.Equal(Messages.PasswordsMismatch, ProgramState.Find<Label>(form.CurrentStep, "_errorMessage").Text);

                // Choosing no password change, with the account also kept, leaves nothing to
                // reconfigure.
                ProgramState.Find<RadioButton>(form.CurrentStep, "_noChangesChoice").Checked = true;
                WizardDriver.Next(form);
                Assert.IsType<NoParametersControl>(form.CurrentStep);

                // Back returns to the password step, where a matching pair lets the job run.
                ProgramState.Find<Button>(form, "_backButton").PerformClick();
                NewPassword(form, "N3w!pass", "N3w!pass");
                // The one action error comes from the wrong klconfig password given while walking
                // the steps.
                Assert.Equal(1, DeployTests.Communication(DeployTests.Deploy(form)).ActionErrors);
            }
            // The state file still holds the original password, so the failed job changed nothing.
            Assert.Contains("password=" + Klconfig, State(folder));
        }
    }
}
