using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure;
using EVVIVO.ObleTro.Gui.WizardSteps.Removal;
using EVVIVO.ObleTro.MachineConfiguration;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>The Update job: an appliance deployed from the older package, replaced by the newer one.</summary>
    public class UpdateTests
    {
        /// <summary>
        /// Deploys the older package on 127.0.0.11 at 127.0.0.23, then updates it to the newer one
        /// at 127.0.0.24, whose appliance fails the given verbs; returns the old VM and the update's errors.
        /// </summary>
        private static int Update(string folder, out XElement old, params string[] failing)
        {
            old = DeployTests.DeployOne(folder, "127.0.0.23");
            var appliance = Path.Combine(folder, "appliances", "127.0.0.24");
            Directory.CreateDirectory(appliance);
            // One verb per line; with none the file is empty and the update is expected to finish
            // without errors.
            File.WriteAllLines(Path.Combine(appliance, "fail"), failing);
            try
            {
                using (var form = DeployTests.WalkToReadyToStart("svm-3.1.0.600.ova", new[] { "127.0.0.11" }, new[] { "127.0.0.24" }, "_updateChoice"))
                {
                    Assert.IsType<MigrateSettingsControl>(form.CurrentStep);
                    WizardDriver.Set(form.CurrentStep, "_passwordInput", "Kl!23456");
                    WizardDriver.Next(form);
                    Assert.IsType<RemovalWarningControl>(form.CurrentStep);
                    // ActionErrors is 0 for a clean update and 1 when a failing verb stops it, as
                    // the rollback test expects.
                    return DeployTests.Communication(DeployTests.Deploy(form)).ActionErrors;
                }
            }
            finally
            {
                // Deleted in finally so a later use of this address does not inherit the failures.
                File.Delete(Path.Combine(appliance, "fail"));
            }
        }

        [Fact]
        public void UpdateLeavesTheNewerApplianceUnderTheOldNameWithTheMigratedLicences()
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            XElement old;
            Assert.Equal(0, Update(folder, out old));

            Assert.Null(DeployTests.Vm(folder, "127.0.0.23"));
            var updated = DeployTests.Vm(folder, "127.0.0.24");
            Assert.Equal(old.Attribute("name").Value, updated.Attribute("name").Value);
            Assert.Equal("3.1.0.600", updated.Element("product").Attribute("fullVersion").Value);
            // Licences migrate: the old appliance's licence text must appear at the new one's
            // path.
            Assert.StartsWith("licence 1 of appliance 127.0.0.23", File.ReadAllText(Path.Combine(folder, "appliances", "127.0.0.24", "files", "var", "opt", "daldario", "norvevel", "license1.bin")));
            var vshield = File.ReadAllText(Path.Combine(folder, "vshield.xml"));
            // The registration moves: the new VM's moid is listed and the old one's is not.
            Assert.Contains("<moid>" + updated.Attribute("id").Value + "</moid>", vshield);
            Assert.DoesNotContain("<moid>" + old.Attribute("id").Value + "</moid>", vshield);

            // The policy wait's seconds reach the appliance with a dot also where the decimal separator is a comma.
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE formats 1.5 as "1,5", so the check below shows the seconds are written with a
            // dot.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                using (var configurator = new VmConfigurator("127.0.0.24"))
                {
                    configurator.Connect("klconfig", "Kl!23456");
                    configurator.WaitForSolvenoPolicy(TimeSpan.FromSeconds(1.5), TimeSpan.FromSeconds(5));
                }
            }
            finally
            {
                // Restored in finally so later code on this thread keeps its culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Contains("waitpolicy=1.5 5", File.ReadAllLines(Path.Combine(folder, "appliances", "127.0.0.24", "state")));
        }

        /// <summary>A failure before the new appliance is registered leaves the old one running and registered.</summary>
        [Fact]
        public void FailedUpdateRollsBackToTheOldAppliance()
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            XElement old;
            // Failing only the waitpolicy step yields one action error.
            Assert.Equal(1, Update(folder, out old, "waitpolicy"));

            // The rollback removes the new VM, leaves the old one powered on and keeps its
            // registration.
            Assert.Null(DeployTests.Vm(folder, "127.0.0.24"));
            Assert.Equal("poweredOn", (string)DeployTests.Vm(folder, "127.0.0.23").Attribute("powerState"));
            Assert.Contains("<moid>" + old.Attribute("id").Value + "</moid>", File.ReadAllText(Path.Combine(folder, "vshield.xml")));
        }
    }
}
