using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.Removal;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>The Uninstall job after a deployment on one host, through the wizard's steps.</summary>
    public class UninstallTests
    {
        /// <summary>Goes through the removal steps for 127.0.0.11 up to the confirmation, then runs the removal.</summary>
        private static StepsCommunicationObject Uninstall(bool vShieldCertificateChanges = false)
        {
            using (var form = WizardDriver.Open("_endpointProtection", "_uninstallChoice"))
            {
                WizardDriver.Connect(form);
                // Only the hosts that carry an appliance are offered.
                var rows = ProgramState.Find<DataGridView>(form.CurrentStep, "_hostsView").Rows.Cast<DataGridViewRow>().ToList();
                Assert.Equal(new[] { "127.0.0.11" }, rows.Select(r => (string)r.Cells[1].Value));
                rows[0].Cells[0].Value = true;
                WizardDriver.Next(form);
                WizardDriver.Set(form.CurrentStep, "_ipInput", DeployTests.VShield);
                WizardDriver.Set(form.CurrentStep, "_loginInput", DeployTests.VShieldLogin);
                WizardDriver.Set(form.CurrentStep, "_passwordInput", DeployTests.VShieldPassword);
                WizardDriver.Next(form);
                Assert.IsType<RemovalWarningControl>(form.CurrentStep);
                if (vShieldCertificateChanges)
                {
                    // As if the vShield Manager showed another certificate than the one accepted on its step.
                    var accepted = typeof(CertificateHelper).GetField("_acceptedCertificates", BindingFlags.Instance | BindingFlags.NonPublic);
                    ((Dictionary<string, string>)accepted.GetValue(CertificateHelper.Instance)).Remove(DeployTests.VShield + ":443");
                }
                return DeployTests.Communication(DeployTests.Deploy(form));
            }
        }

        [Fact]
        public void UninstallRemovesTheApplianceAndItsActivation()
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            var moid = DeployTests.DeployOne(folder, "127.0.0.23").Attribute("id").Value;

            Assert.Equal(0, Uninstall().ActionErrors);
            Assert.Null(DeployTests.Vm(folder, "127.0.0.23"));
            Assert.DoesNotContain("<moid>" + moid + "</moid>", File.ReadAllText(Path.Combine(folder, "vshield.xml")));
        }

        /// <summary>
        /// An appliance that is already powered off is removed all the same; a vShield Manager whose
        /// certificate is refused stops the host's removal with an error, and the appliance stays.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void UninstallOf(bool poweredOff, bool vShieldRefused)
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            DeployTests.DeployOne(folder, "127.0.0.23");
            if (poweredOff)
            {
                var inventory = XDocument.Load(Path.Combine(folder, "inventory.xml"));
                inventory.Descendants("vm").Single(v => (string)v.Attribute("guestIp") == "127.0.0.23").SetAttributeValue("powerState", "poweredOff");
                inventory.Save(Path.Combine(folder, "inventory.xml"));
            }
            Assert.Equal(vShieldRefused ? 1 : 0, Uninstall(vShieldRefused).ActionErrors);
            Assert.Equal(vShieldRefused, DeployTests.Vm(folder, "127.0.0.23") != null);
        }
    }
}
