using System;
using System.Net;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.SvmList;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>
    /// The wizard's connect step against the stand-ins (the HTTPS server that .ci/run starts answers
    /// the certificate probe), on the way to the appliance list.
    /// </summary>
    public class ConnectTests
    {
        [Fact]
        public void ApplianceListShowsTheInventorysApplianceAndItsVersion()
        {
            using (new StandInVCenter("inventory.xml"))
            using (var form = OpenConnectStep("_svmVersionsList"))
            {
                Assert.Equal(1, Connect(form, "127.0.0.10", StandInVCenter.Admin, StandInVCenter.AdminPassword, DialogResult.OK));

                var list = Assert.IsType<SvmVersionListControl>(form.CurrentStep);
                var table = ProgramState.Find<DataGridView>(list, "_svmTable");
                Assert.Equal(1, table.Rows.Count);
                Assert.Equal("127.0.0.11", table.Rows[0].Cells[0].Value.ToString());
                Assert.Equal("3.1.0.400", table.Rows[0].Cells[1].Value);
            }
        }

        [Fact]
        public void ConnectStepStaysAndTellsWhyWhenTheConnectionFails()
        {
            using (new StandInVCenter("inventory.xml"))
            using (var form = OpenConnectStep("_endpointProtection", "_deployChoice"))
            {
                var error = ProgramState.Find<Label>(form, "_errorText");

                Assert.Equal(0, Connect(form, "127.0.0.99", StandInVCenter.Admin, StandInVCenter.AdminPassword, DialogResult.OK));
                Assert.IsType<ConnectControl>(form.CurrentStep);
                Assert.Equal(Messages.FailedToEstablishConnection, error.Text);

                // A refused certificate ends the attempt before any login, with nothing to report.
                Assert.Equal(1, Connect(form, "127.0.0.10", StandInVCenter.Admin, StandInVCenter.AdminPassword, DialogResult.Cancel));
                Assert.IsType<ConnectControl>(form.CurrentStep);
                Assert.Equal(string.Empty, error.Text);
                Assert.True(ProgramState.Find<Button>(form, "_nextButton").Enabled);

                Assert.Equal(1, Connect(form, "127.0.0.10", StandInVCenter.Admin, "wrong", DialogResult.OK));
                Assert.IsType<ConnectControl>(form.CurrentStep);
                Assert.Equal(Messages.InvalidCredentials, error.Text);

                // The reader may view the appliance list but not deploy.
                Assert.Equal(1, Connect(form, "127.0.0.10", StandInVCenter.Reader, StandInVCenter.ReaderPassword, DialogResult.OK));
                Assert.IsType<ConnectControl>(form.CurrentStep);
                Assert.Equal(Messages.NotEnoughPrivileges, error.Text);
            }
        }

        private static WizardForm OpenConnectStep(params string[] choices)
        {
            var form = WizardDriver.Open(choices);
            Assert.IsType<ConnectControl>(form.CurrentStep);
            return form;
        }

        /// <summary>Connects in a new TLS session. Returns how many certificate prompts came up.</summary>
        private static int Connect(WizardForm form, string address, string user, string password, DialogResult answer)
        {
            // Each attempt starts a new TLS session, as a new run of the program does.
            ServicePointManager.FindServicePoint(new Uri("https://" + address + "/sdk")).CloseConnectionGroup("");
            return WizardDriver.Connect(form, address, user, password, answer);
        }
    }
}
