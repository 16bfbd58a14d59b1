using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.Tar;
using EVVIVO.ObleTro.Deployment;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>The Deploy job through the wizard's steps, against the stand-ins.</summary>
    public class DeployTests : ICertificateValidationLogic
    {
        public const string VShield = "127.0.0.20", VShieldLogin = "admin", VShieldPassword = "Vshield!23";

        /// <summary>
        /// From the first step to ReadyToStart on the given hosts with the given appliance
        /// addresses, making on the way the mistakes the steps refuse; for Update (the choice
        /// "_updateChoice"), to the step after the vCenter settings of the appliances.
        /// </summary>
        public static WizardForm WalkToReadyToStart(string package, string[] hosts, string[] addresses, string choice = "_deployChoice")
        {
            var form = WizardDriver.Open("_endpointProtection", choice);
            WizardDriver.Connect(form);
            // This agent address comes back in the appliance's state file as
            // nagent_address=127.0.0.50.
            WizardDriver.Set(form.CurrentStep, "_solvenoAddressTextBox", "127.0.0.50");
            WizardDriver.Next(form);
            WizardDriver.Set(form.CurrentStep, "_ovaPathTextBox", Path.Combine(StandInVCenter.Repo, "var", "svm", "packages", package));
            WizardDriver.Next(form);
            ProgramState.Find<RadioButton>(form.CurrentStep, "_agreeOption").Checked = true;
            WizardDriver.Next(form);

            var rows = ProgramState.Find<DataGridView>(form.CurrentStep, "_hostsView").Rows.Cast<DataGridViewRow>().ToList();
            // A host in maintenance mode is listed and cannot be chosen.
            Assert.True(choice != "_deployChoice" || rows.Single(r => (string)r.Cells[1].Value == "127.0.0.14").ReadOnly);
            // Column 1 holds the host's address and column 0 its check box; only the rows of the
            // given hosts are ticked.
            rows.Where(r => hosts.Contains((string)r.Cells[1].Value)).ToList().ForEach(r => r.Cells[0].Value = true);
            WizardDriver.Next(form);
            ProgramState.Find<CheckBox>(form.CurrentStep, "_enableParallelDeploymentCheckBox").Checked = true;
            WizardDriver.Next(form);
            // The next two steps are passed with their defaults.
            WizardDriver.Next(form);
            WizardDriver.Next(form);
            // Back to the network mapping and on again, which maps the networks anew.
            ProgramState.Find<Button>(form, "_backButton").PerformClick();
            WizardDriver.Next(form);
            // Manual network settings open the per-host settings grid checked below.
            ProgramState.Find<RadioButton>(form.CurrentStep, "_mannualOption").Checked = true;
            WizardDriver.Next(form);

            // An address that a running VM of the inventory has (web-01) is refused.
            var grid = ProgramState.Find<DataGridView>(form.CurrentStep, "_settingsGrid");
            for (int i = 0; i < hosts.Length; i++)
            {
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == hosts[i]);
                row.SetValues(hosts[i], i == 0 ? "127.0.1.30" : addresses[i], "255.0.0.0", "127.0.0.1", "127.0.0.1");
            }
            WizardDriver.Next(form);
            // The refused address keeps the wizard on the network parameters step.
            Assert.IsType<NetworkParametersControl>(form.CurrentStep);
            // As the user corrects it: an edit of the cell.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == hosts[0]).Cells[1];
            // The new value goes in through the editing control, as typed text, and not through
            // SetValues as above.
            grid.BeginEdit(true);
            grid.EditingControl.Text = addresses[0];
            grid.EndEdit();
            WizardDriver.Next(form);

            foreach (var box in new[] { "_rootPassword", "_rootPasswordConfirm", "_klconfigPassword", "_klconfigConfirm" })
                WizardDriver.Set(form.CurrentStep, box, box == "_rootPasswordConfirm" ? "Root!24" : box.StartsWith("_root") ? "Root!23" : "Kl!23456");
            WizardDriver.Next(form);
            Assert.Equal(Messages.PasswordsMismatch, ProgramState.Find<Label>(form.CurrentStep, "_rootError").Text);
            WizardDriver.Set(form.CurrentStep, "_rootPasswordConfirm", "Root!23");
            WizardDriver.Next(form);

            WizardDriver.Set(form.CurrentStep, "_ipInput", VShield);
            WizardDriver.Set(form.CurrentStep, "_loginInput", VShieldLogin);
            // A wrong password first, so that the refusal message can be checked before the real
            // password is entered.
            WizardDriver.Set(form.CurrentStep, "_passwordInput", "wrong");
            WizardDriver.Next(form);
            Assert.Equal(Messages.InvalidCredentials, ProgramState.Find<Label>(form.CurrentStep, "_errorMessage").Text);
            WizardDriver.Set(form.CurrentStep, "_passwordInput", VShieldPassword);
            WizardDriver.Next(form);

            // These are the vCenter credentials that the appliances are given; they appear later
            // as vcenter_login in the appliance's state.
            WizardDriver.Set(form.CurrentStep, "_loginInput", StandInVCenter.Admin);
            WizardDriver.Set(form.CurrentStep, "_passwordInput", StandInVCenter.AdminPassword);
            WizardDriver.Next(form);
            // The administrator has more privileges than the appliance needs: a warning to read.
            Assert.IsType<WarningsControl>(form.CurrentStep);
            WizardDriver.Next(form);
            return form;
        }

        [Fact]
        public void DeployStepsLeadToReadyToStartOnTwoHosts()
        {
            using (new StandInVCenter("inventory-empty.xml"))
            using (var form = WalkToReadyToStart("svm-3.1.0.500.ova", new[] { "127.0.0.11", "127.0.0.12" }, new[] { "127.0.0.21", "127.0.0.22" }))
            {
                Assert.IsType<ReadyToStartControl>(form.CurrentStep);
                // Each entry of DeployParameters must carry two network mappings after the
                // back-and-forward pass above.
                Assert.All(Communication(form.CurrentStep).DeployParameters.Values, p => Assert.Equal(2, p.NetworkMaping.Count));
            }
        }

        /// <summary>The VIIS choice: VIMS must list the vCenter the wizard is connected to.</summary>
        [Fact]
        public void VimsThatDoesNotListThisVCenterIsRefused()
        {
            ProgramState.Init();
            var vims = new System.Uri("https://127.0.0.10:7271");
            // This class is passed as the certificate logic, so its CheckIfValid accepts VIMS's
            // certificate.
            CertificateHelper.Instance.Validate(vims, this);
            var inventory = XDocument.Load(System.Environment.GetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY"));
            var config = new VCenterConfig
            {
                Uri = vims, Login = StandInVCenter.Admin, Password = StandInVCenter.AdminPassword,
                UUID = (string)inventory.Root.Element("about").Attribute("instanceUuid"),
            };
            VimsUtils.CheckVimsConnection(config);
            // Any UUID that VIMS does not list makes the same check throw with the message
            // asserted below.
            config.UUID = "another";
            Assert.Equal(Messages.CurrentVCenterNotFoundInVims, Assert.Throws<VimsConnectException>(() => VimsUtils.CheckVimsConnection(config)).Message);
        }

        /// <summary>The user's answer to VIMS's certificate: accepted.</summary>
        public bool CheckIfValid(CertificateInfo certificateInfo)
        {
            return true;
        }

        /// <summary>Runs the deployment from ReadyToStart to the result step.</summary>
        public static DeployResultControl Deploy(WizardForm form)
        {
            // The first Next runs the whole deployment, so it is given up to 600 seconds; the
            // second Next moves on to the result step.
            WizardDriver.Next(form, seconds: 600);
            WizardDriver.Next(form);
            return Assert.IsType<DeployResultControl>(form.CurrentStep);
        }

        /// <summary>The inventory's VM that reports the address, if any.</summary>
        public static XElement Vm(string folder, string address)
        {
            // Null when no VM reports the address; SingleOrDefault throws if two do.
            return XDocument.Load(Path.Combine(folder, "inventory.xml")).Descendants("vm").SingleOrDefault(v => (string)v.Attribute("guestIp") == address);
        }

        public static StepsCommunicationObject Communication(WizardStepControl step)
        {
            // CommunicationObject is a non-public instance property, so it is read through
            // reflection.
            return (StepsCommunicationObject)typeof(WizardStepControl).GetProperty("CommunicationObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(step);
        }

        /// <summary>Deploys the older package on 127.0.0.11 at the address and returns the appliance's VM.</summary>
        public static XElement DeployOne(string folder, string address)
        {
            // Rollback is switched on, so that a setting left off by an earlier test does not
            // carry over.
            SetRollbackOnError(true);
            using (var form = WalkToReadyToStart("svm-3.1.0.500.ova", new[] { "127.0.0.11" }, new[] { address }))
            {
                Deploy(form);
            }
            return Vm(folder, address);
        }

        public static void SetRollbackOnError(bool value)
        {
            // The null target works only because RollbackOnError is a static property; the type is
            // looked up by its name.
            typeof(Program).Assembly.GetType("EVVIVO.ObleTro.Gui.AppSettings").GetProperty("RollbackOnError").SetValue(null, value);
        }

        [Fact]
        public void DeploymentConfiguresTheApplianceAndRegistersItWithVShield()
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            var vm = DeployOne(folder, "127.0.0.23");
            Assert.Equal("poweredOn", (string)vm.Attribute("powerState"));
            Assert.Equal("Daldario Security for Virtualization (127.0.0.11)", (string)vm.Attribute("name"));
            var state = File.ReadAllLines(Path.Combine(folder, "appliances", "127.0.0.23", "state"));
            // Each line of the state file is one setting. The passwords come from the credentials
            // step, the agent address from the first step and the login from the vCenter step.
            foreach (var setting in new[] { "password=Kl!23456", "root_password=Root!23", "nagent_address=127.0.0.50", "vcenter_login=" + StandInVCenter.Admin, "timezone=Etc/UTC" })
                Assert.Contains(setting, state);
            // vShield must hold the registration of this exact VM, which is matched by its
            // inventory id.
            Assert.Contains("<moid>" + vm.Attribute("id").Value + "</moid>", File.ReadAllText(Path.Combine(folder, "vshield.xml")));
        }

        /// <summary>
        /// A critical stage that fails (the appliance answers FAILED to a configuration verb) ends the
        /// host's deployment in an error, and its machine is rolled back only when RollbackOnError says so;
        /// a failed time zone is only counted.
        /// </summary>
        [Theory]
        [InlineData("storage", true)]
        [InlineData("storage", false)]
        [InlineData("timezone", true)]
        public void FailingApplianceVerb(string verb, bool rollbackOnError)
        {
            var folder = StandInVCenter.Serve("inventory-empty.xml");
            Directory.CreateDirectory(Path.Combine(folder, "appliances", "127.0.0.24"));
            File.WriteAllText(Path.Combine(folder, "appliances", "127.0.0.24", "fail"), verb + "\n");
            SetRollbackOnError(rollbackOnError);
            try
            {
                using (var form = WalkToReadyToStart("svm-3.1.0.500.ova", new[] { "127.0.0.12" }, new[] { "127.0.0.24" }))
                {
                    var result = Deploy(form);
                    var communication = Communication(result);
                    var vm = Vm(folder, "127.0.0.24");
                    if (verb == "timezone")
                    {
                        // A time zone failure raises its own counter and leaves ActionErrors at
                        // zero; the VM stays powered on.
                        Assert.Equal(0, communication.ActionErrors);
                        Assert.Equal(1, communication.TimeZoneConfiguringErrorCount);
                        Assert.Equal("poweredOn", (string)vm.Attribute("powerState"));
                    }
                    else
                    {
                        Assert.Equal(1, communication.ActionErrors);
                        // A rolled-back VM is removed from the inventory, so Vm returns null
                        // exactly when rollback was on.
                        Assert.Equal(rollbackOnError, vm == null);
                    }
                }
            }
            finally
            {
                // The fail file is deleted even when an assertion fails, so that later deployments
                // to this address in the folder do not fail.
                File.Delete(Path.Combine(folder, "appliances", "127.0.0.24", "fail"));
            }
        }

        /// <summary>A host that fails the disk upload (an error status) fails the upload.</summary>
        [Fact]
        public void DiskUploadThatTheHostFailsIsAnError()
        {
            // Binding to port 0 makes the system pick a free port; the probe is stopped at once so
            // that HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(host);
                listener.Start();
                listener.BeginGetContext(r =>
                {
                    var context = listener.EndGetContext(r);
                    // The request body is read to its end before the 500 is sent.
                    context.Request.InputStream.CopyTo(Stream.Null);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }, null);
                // The disk is 8192 zero bytes.
                var uploader = new DiskUploader(new MemoryStream(new byte[8192]));
                uploader.UploadVirtualDisk(host + "nfc/lease-1/disk-0.vmdk");
                // WaitOne(0) does not wait, so these asserts hold only if UploadVirtualDisk has
                // signalled before it returns.
                Assert.True(uploader.LoadErrorEvent.WaitOne(0));
                Assert.False(uploader.LoadCompletedEvent.WaitOne(0));
            }
        }

        [Fact]
        public void OvaWhoseDiskDoesNotMatchTheManifestIsRefused()
        {
            var ova = File.ReadAllBytes(Path.Combine(StandInVCenter.Repo, "var", "svm", "packages", "svm-3.1.0.500.ova"));
            // Flipping the low bit of the first byte of the disk's text changes the disk, so it no
            // longer matches its manifest entry.
            var disk = Encoding.ASCII.GetString(ova).IndexOf("Stand-in disk");
            ova[disk] ^= 1;
            var copy = Path.GetTempFileName();
            File.WriteAllBytes(copy, ova);
            try
            {
                Assert.Throws<OvaCorruptedException>(() => new OvaAnalyzer(copy));
            }
            finally
            {
                File.Delete(copy);
            }
        }

        [Fact]
        public void OvaWithTheOldRegularFileFlagIsReadAndLeftClosed()
        {
            var ova = File.ReadAllBytes(Path.Combine(StandInVCenter.Repo, "var", "svm", "packages", "svm-3.1.0.500.ova"));
            var copy = Path.GetTempFileName();
            try
            {
                // Older archives mark a regular file with NUL instead of '0'; 'L' (a long name) is not supported.
                File.WriteAllBytes(copy, WithTypeFlag(ova, 0));
                new OvaAnalyzer(copy).Dispose();
                // Opening the file with FileShare.None succeeds only if Dispose closed the
                // analyzer's handle.
                File.Open(copy, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
                File.WriteAllBytes(copy, WithTypeFlag(ova, (byte)'L'));
                Assert.Throws<TarFormatException>(() => new OvaAnalyzer(copy));
            }
            finally
            {
                File.Delete(copy);
            }
        }

        /// <summary>The archive with the type flag of its first entry set, and that header's checksum made anew.</summary>
        private static byte[] WithTypeFlag(byte[] ova, byte flag)
        {
            var tar = (byte[])ova.Clone();
            // In a tar header the type flag sits at offset 156 and the checksum field at offsets
            // 148 to 155.
            tar[156] = flag;
            // The checksum is computed with its own field set to eight spaces.
            Array.Copy(Encoding.ASCII.GetBytes("        "), 0, tar, 148, 8);
            // The sum of the 512 header bytes is written as six octal digits, a NUL and a space;
            // for example, a sum of 5000 gives "011610\0 ".
            var checkSum = Convert.ToString(tar.Take(512).Sum(b => b), 8).PadLeft(6, '0') + "\0 ";
            Array.Copy(Encoding.ASCII.GetBytes(checkSum), 0, tar, 148, 8);
            return tar;
        }
    }
}
