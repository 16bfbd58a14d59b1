using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Common.VSphere;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>
    /// Network protection: the service's registration with the vShield Manager of the stand-in
    /// server (127.0.0.20), and the rules of the steps around it. Each test starts with no service
    /// registered there and leaves none.
    /// </summary>
    public class NetExtTests : ICertificateValidationLogic
    {
        private const string VShield = DeployTests.VShield, Login = DeployTests.VShieldLogin, Password = DeployTests.VShieldPassword;
        private const string OvfUrl = "http://127.0.0.30/network-agent.ovf";

        [Fact]
        public void RegisteringLeavesTheServiceDeployedToTheClusterAndBoundToThePortGroup()
        {
            var manager = Register();
            try
            {
                // Read back as the next run of the wizard reads it.
                bool specsToUpdate;
                var again = Manager();
                Assert.Equal(ConfigurationState.Registered, again.GetNorvevelConfigurationState(out specsToUpdate));
                Assert.False(specsToUpdate);
                Assert.Equal(NorvevelServiceInsertionManager.SupportedHostVersions, HostVersions());
                Assert.Equal(OvfUrl, again.GetOvfUrl());
                Assert.Equal(new[] { "domain-c7" }, again.GetProtectedClusterMoids());
                Assert.Equal(new[] { "dvportgroup-23" }, again.GetBoundDvPortGroupMoids());
            }
            finally
            {
                manager.Unregister();
            }
        }

        /// <summary>
        /// Unregistering removes all a registration made, also one whose profile is already gone,
        /// and the manager that did it then finds nothing registered.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnregisterLeavesNoServiceProfileTemplateOrServiceManager(bool profileGone)
        {
            Unregistered();
            var client = new NetExtClient(VShield, 443, Login, Password);
            Func<int[]> counts = () => new[]
            {
                client.GetAllServiceManagers().ServiceManagerCollection.Count,
                client.GetAllServices().ServiceCollection.Count,
                client.GetAllServiceProfiles().ProfileCollection.Count,
            };
            var before = counts();

            var manager = Register();
            Assert.Equal(ConfigurationState.Registered, manager.GetNorvevelConfigurationState());
            if (profileGone)
            {
                client.DeleteServiceProfile(client.GetAllServiceProfiles().ProfileCollection.Last().ObjectId);
            }
            manager.Unregister();

            Assert.Equal(before, counts());
            Assert.Equal(ConfigurationState.NotRegistered, manager.GetNorvevelConfigurationState());
        }

        [Fact]
        public void AHostVersionTheManagerRefusesIsDroppedAndTheInstallRetried()
        {
            // The stand-in's manager takes specs for hosts 5.1 to 6.7: it refuses the install with
            // error 1802.
            var manager = Register("5.5", "9.9");
            try
            {
                Assert.Equal(new[] { "5.5" }, HostVersions());
            }
            finally
            {
                manager.Unregister();
            }

            // With only a refused version there is none to drop: the registration fails and is undone.
            Assert.Equal(1802, Assert.Throws<NetExtException>(() => Register("9.9")).ErrorCode);
            Assert.Equal(ConfigurationState.NotRegistered, Manager().GetNorvevelConfigurationState());
        }

        [Fact]
        public void ClusterListLoadsOnceWhenShownAgainWhileItLoads()
        {
            ProgramState.Init();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            using (var vcenter = new StandInVCenter("inventory.xml"))
            using (var form = new Form())
            {
                var communication = new StepsCommunicationObject(h => { })
                {
                    VCenter = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword), ServiceInsertionManager = Manager()
                };
                var step = new ClusterListControl(communication, null);
                var table = ProgramState.Find<DataGridView>(step, "_managedObjectTable");
                form.Controls.Add(step);
                form.Controls.Remove(step);
                form.Controls.Add(step);
                // Until the list is filled, and a second longer, as long as a second load would take.
                var deadline = DateTime.Now.AddSeconds(30);
                while (DateTime.Now < deadline)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    if (table.Rows.Count > 0 && deadline > DateTime.Now.AddSeconds(1))
                    {
                        deadline = DateTime.Now.AddSeconds(1);
                    }
                }
                Assert.Equal(new[] { "domain-c7" }, table.Rows.Cast<DataGridViewRow>().Select(r => ((ManagedObjectInfo)r.Cells[1].Value).Reference.Value));
            }
        }

        [Fact]
        public void OvfUrlMustBeAnHttpUrlOfAnOvfWhoseCertificateMayBeMissing()
        {
            ProgramState.Init();
            var step = new OvfUrlControl(new StepsCommunicationObject(h => { }) { Action = WizardAction.DeployNetExtAgent }, null);
            var refusals = new Dictionary<string, string>
            {
                { "ftp://127.0.0.30/network-agent.ovf", string.Format(Messages.InvalidUriSchemeTemplate, "HTTP, HTTPS") },
                { "http://127.0.0.30/network-agent.vmdk", Messages.OvfFileExtensionExpected },
            };
            foreach (var refusal in refusals)
            {
                ProgramState.Find<TextBox>(step, "_ovfUrlTextBox").Text = refusal.Key;
                Assert.False(step.HandleInput());
                Assert.Equal(refusal.Value, ProgramState.Find<Label>(step, "_errorMessage").Text);
            }

            // The publisher comes from the .cert beside the .ovf, when this machine trusts it; a 404
            // for it means there is none.
            var publisher = typeof(OvfUrlControl).GetMethod("TryGetCertificatePublisher", BindingFlags.NonPublic | BindingFlags.Static);
            var found = new object[] { OvfUrl, null };
            Assert.True((bool)publisher.Invoke(null, found));
            Assert.Equal("Daldario Lab Stand-in", found[1]);
            Assert.False((bool)publisher.Invoke(null, new object[] { "http://127.0.0.30/none.ovf", null }));
            Assert.False((bool)publisher.Invoke(null, new object[] { "http://127.0.0.30/self-signed.ovf", null }));
        }

        [Fact]
        public void RemovalStaysOnTheVShieldStepAndTellsWhyWhenItCannotGoOn()
        {
            Unregistered();
            using (var form = WizardDriver.Open("_networkProtection", "_removeRadioButton"))
            {
                var error = ProgramState.Find<Label>(form, "_errorMessage");
                WizardDriver.Set(form, "_ipInput", VShield);
                WizardDriver.Set(form, "_loginInput", Login);
                WizardDriver.Set(form, "_passwordInput", "wrong");
                WizardDriver.Next(form);
                Assert.IsType<VShieldNetExtRemovalControl>(form.CurrentStep);
                Assert.Equal(Messages.InvalidCredentials, error.Text);

                // With nothing registered the step does not go on to the removal.
                WizardDriver.Set(form, "_passwordInput", Password);
                WizardDriver.Next(form);
                Assert.IsType<VShieldNetExtRemovalControl>(form.CurrentStep);
                Assert.Equal(Messages.DaldarioForNetXNotRegistered, error.Text);
                Assert.False(ProgramState.Find<Button>(form, "_nextButton").Enabled);
            }
        }

        /// <summary>The user's answer to the vShield Manager's certificate: accepted.</summary>
        public bool CheckIfValid(CertificateInfo certificateInfo)
        {
            return true;
        }

        /// <summary>
        /// A manager as the vShield step makes it once the user has accepted the certificate, with
        /// the given supported host versions, or those of the program's App.config.
        /// </summary>
        private NorvevelServiceInsertionManager Manager(params string[] hostVersions)
        {
            ProgramState.Init();
            typeof(AppSettings).GetProperty("SupportedHostVersions").SetValue(null, hostVersions.Length > 0 ? hostVersions : new[] { "5.1", "5.5" });
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            CertificateHelper.Instance.Validate(new Uri("https://" + VShield + "/"), this);
            return new NorvevelServiceInsertionManager(VShield, 443, Login, Password);
        }

        /// <summary>Removes what an earlier run left registered.</summary>
        private void Unregistered()
        {
            var manager = Manager();
            if (manager.GetNorvevelConfigurationState() != ConfigurationState.NotRegistered)
            {
                manager.Unregister();
            }
        }

        /// <summary>
        /// Registers the service, for the given host versions or App.config's, as the deploy step
        /// does, to protect the cluster and bind one port group.
        /// </summary>
        private NorvevelServiceInsertionManager Register(params string[] hostVersions)
        {
            Unregistered();
            var manager = Manager(hostVersions);
            manager.Register(OvfUrl, new[] { "domain-c7" }, new[] { "dvportgroup-23" }, new Dictionary<string, string>
            {
                { "scServer", "127.0.0.1" }, { "scPort", "13291" }, { "lang", "en-US" },
                { "clusterUUID", "6f0d3c2e-5b1a-4c7e-9d2f-1a2b3c4d5e6f" }, { "clusterName", "127.0.0.10" }, { "timezone", "UTC" },
            });
            return manager;
        }

        /// <summary>The host versions of the registered service's deployment specs.</summary>
        private static string[] HostVersions()
        {
            var client = new NetExtClient(VShield, 443, Login, Password);
            return client.GetAllServices().ServiceCollection
                .SelectMany(s => client.GetServiceDeploymentSpec(s.ObjectId).VersionedSpecs)
                .Select(v => v.HostVersion).OrderBy(v => v).ToArray();
        }
    }
}
