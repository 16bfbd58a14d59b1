/*
 * Runs the program's vCenter classes against the service that StandInVCenter sets up: each test
 * copies a sample inventory into its own temp folder, points OBLETRO_VCENTER_INVENTORY at it and
 * logs in through VCenterConnection. Editing the copied inventory.xml changes what the service
 * reports, whether the edit comes before connecting or, as in the first test, between login and
 * the calls that follow. Connections are disposed inside the StandInVCenter using block, because
 * disposing StandInVCenter restores the previous variable and deletes the folder. The Ovf constant
 * is the description that the import test parses and imports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.VSphere;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.HostsSecurity;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;
using VimApi;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>
    /// The program's vCenter code against the stand-in vCenter (stubs/VimApi), each test on its own
    /// copy of a sample inventory (stubs/vcenter).
    /// </summary>
    public class VCenterStandInTests
    {
        /// <summary>
        /// Built as class, key and instance of the OVF ProductSection property: vami, ip0 and the
        /// section's instance, so it names the ip0 property in Ovf.
        /// </summary>
        private const string IpKey = "vami.ip0.Daldario_Security_for_Virtualization";
        /// <summary>
        /// 1048576 bytes, the ovf:size of disk-0.vmdk in Ovf; it must match both the parsed
        /// download size and the recorded upload size.
        /// </summary>
        private const long DiskFileSize = 1048576;

        [Fact]
        public void CollectorTraversalsFindTheInventorysHostsAndTheirSurroundings()
        {
            using (var vcenter = new StandInVCenter("inventory-empty.xml"))
            using (var connection = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword))
            {
                // A vApp product without its optional name and full version, on web-01.
                var file = Path.Combine(vcenter.Directory, "inventory.xml");
                var inventory = XDocument.Load(file);
                // A product element with only a vendor; the hosts must still be listed and no host
                // counted as protected.
                inventory.Descendants("vm").Single(v => (string)v.Attribute("name") == "web-01").Add(new XElement("product", new XAttribute("vendor", "Web")));
                inventory.Save(file);

                var security = new SecurityInfoRetrival().GetSecurityInfo(connection.Service, connection.ServiceContent);
                // Sorted by name so the check does not depend on the order the collector returns
                // hosts in.
                Assert.Equal(new[] { "127.0.0.11", "127.0.0.12", "127.0.0.13", "127.0.0.14" }, security.GetAllHosts().Select(h => h.Name).OrderBy(n => n));
                Assert.Empty(security.GetEpSecProtectedHosts());

                var host = security.FindHostByName("127.0.0.13").ServerObjectReference;
                var navigator = new InventoryNavigator(connection.Service, connection.ServiceContent);
                Assert.Equal("Datacenter", navigator.FindParentByType(host, "Datacenter").Name);
                Assert.Equal("host", navigator.FindParentByType(host, "Folder").Name);

                var traversal = new HostObjectTraversal(host, connection.Service, connection.ServiceContent);
                Assert.Equal(new[] { "VM Network", "vmservice-vshield-pg" }, traversal.GetHostNetworks().Select(n => n.Name).OrderBy(n => n));
                // Single fails the test if the host sees more or fewer than one datastore.
                Assert.Equal("datastore1 (2)", traversal.GetDatastores().Single().Name);
                Assert.NotNull(traversal.FindMachine("web-01"));
                // An unknown machine name gives null rather than an exception.
                Assert.Null(traversal.FindMachine("no-such-vm"));
            }
        }

        [Fact]
        public void ResourcePoolInsideAnotherLeadsToItsDatacentersVmFolder()
        {
            using (var vcenter = new StandInVCenter("inventory-empty.xml"))
            {
                var inventory = Path.Combine(vcenter.Directory, "inventory.xml");
                // Replace needs the element's exact text; if the sample writes it differently
                // nothing changes, resgroup-90 does not exist and the assertion below fails.
                File.WriteAllText(inventory, File.ReadAllText(inventory).Replace(
                    "<resourcePool id=\"resgroup-8\" name=\"Resources\" />",
                    "<resourcePool id=\"resgroup-8\" name=\"Resources\"><resourcePool id=\"resgroup-90\" name=\"Child\" /></resourcePool>"));
                // Connecting after the edit so the nested pool is in the inventory from the start.
                using (var connection = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword))
                {
                    var pool = new ManagedObjectReference { type = "ResourcePool", Value = "resgroup-90" };
                    // The nested pool has no VM folder of its own; group-v3, the datacenter's VM
                    // folder, is reached through its parent pool.
                    Assert.Equal("group-v3", new ResourcePoolInteraction(pool, connection.Service, connection.ServiceContent).GetVmFolder().Value);
                }
            }
        }

        [Fact]
        public void RolePrivilegesDecideWhetherTheAccountMayDeploy()
        {
            using (var vcenter = new StandInVCenter("inventory-empty.xml"))
            {
                using (var connection = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword))
                {
                    var checker = new PrivilegeChecker(connection.Service, connection.ServiceContent);
                    // The administrator account holds every privilege the update needs.
                    Assert.True(checker.CheckPrivileges(connection.ServiceContent.rootFolder, Privileges.ForUpdate).IsMinimal);
                }
                using (var connection = vcenter.Connect(StandInVCenter.Reader, StandInVCenter.ReaderPassword))
                {
                    var checker = new PrivilegeChecker(connection.Service, connection.ServiceContent);
                    // The reader lacks at least VApp.Import for installing, yet holds all it needs
                    // to list the appliances.
                    Assert.Contains("VApp.Import", checker.CheckPrivileges(connection.ServiceContent.rootFolder, Privileges.ForInstallation).Missing);
                    // Together these show the checker judges each privilege set separately for the
                    // same account and object.
                    Assert.True(checker.CheckPrivileges(connection.ServiceContent.rootFolder, Privileges.ForSvmListView).IsMinimal);
                }
            }
        }

        [Fact]
        public void ImportedVmIsSeenByALaterConnection()
        {
            using (var vcenter = new StandInVCenter("inventory-empty.xml"))
            {
                using (var connection = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword))
                {
                    var host = new SecurityInfoRetrival().GetSecurityInfo(connection.Service, connection.ServiceContent).FindHostByName("127.0.0.11");
                    var traversal = new HostObjectTraversal(host.ServerObjectReference, connection.Service, connection.ServiceContent);
                    var networks = traversal.GetHostNetworks();

                    // The importer works from the Ovf text below, not from a file.
                    var importer = new VmImporter(connection.Service, connection.ServiceContent, Ovf, connection.Locale);
                    var parsed = importer.ParseDescription();
                    // Ovf's product section is recognized as the protected product, which is what
                    // later makes the host count as protected.
                    Assert.True(ProductSecurityChecker.IsEpSecProductInfo(parsed.productInfo));
                    // Two networks, User Network and VMware vShield Network, as declared in Ovf's
                    // NetworkSection.
                    Assert.Equal(2, parsed.network.Length);
                    Assert.Equal(DiskFileSize, parsed.approximateDownloadSize);

                    // Each mapping name must equal an ovf:name in Ovf and each custom property key
                    // a property the description defines.
                    var lease = importer.Import(new UserInputParams
                    {
                        Host = host,
                        Provisioning = "thin",
                        SvmName = "svm-test",
                        Datastore = traversal.GetDatastores().First(d => d.Name == "datastore1").ServerObject,
                        NetworkMaping = new List<OvfNetworkMapping>
                        {
                            new OvfNetworkMapping { name = "User Network", network = networks.First(n => n.Name == "VM Network").ServerObject },
                            new OvfNetworkMapping { name = "VMware vShield Network", network = networks.First(n => n.Name == "vmservice-vshield-pg").ServerObject },
                        },
                        CustomProperties = new Dictionary<string, string> { { IpKey, "127.0.0.22" }, { "vamitimezone", "UTC" } },
                    });
                    // The device URL holds * in place of a host, the lease's id and the disk file
                    // name from Ovf's References.
                    Assert.Equal("https://*:443/nfc/" + lease.lease.Value + "/disk-0.vmdk", lease.deviceUrl[0].url);

                    // The disk upload, as the HTTPS stand-in records it.
                    Directory.CreateDirectory(Path.Combine(vcenter.Directory, "uploads"));
                    // The size file stands for the uploaded bytes; it holds DiskFileSize so that
                    // completing the lease sees the whole disk.
                    File.WriteAllText(Path.Combine(vcenter.Directory, "uploads", lease.lease.Value + ".size"), DiskFileSize.ToString());
                    connection.Service.HttpNfcLeaseComplete(lease.lease);
                }

                // A second connection proves the imported VM was written to the inventory and not
                // only held by the first session.
                using (var connection = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword))
                {
                    var security = new SecurityInfoRetrival().GetSecurityInfo(connection.Service, connection.ServiceContent);
                    var host = security.FindHostByName("127.0.0.11");
                    Assert.True(security.IsEpSecSvmInstalled(host));
                    // The VM is found under the name given in SvmName, not the name in the
                    // description.
                    Assert.Equal("svm-test", security.GetEpSecSvm(host).Name);
                }
            }
        }

        [Fact]
        public void PowerTasksFollowTheVmStateAndThePoweredOnGuestReportsItsAddress()
        {
            // The full sample, which already has the appliance powered on at 127.0.0.11.
            using (var vcenter = new StandInVCenter("inventory.xml"))
            using (var connection = vcenter.Connect(StandInVCenter.Admin, StandInVCenter.AdminPassword))
            {
                var security = new SecurityInfoRetrival().GetSecurityInfo(connection.Service, connection.ServiceContent);
                var vm = security.GetEpSecSvm(security.FindHostByName("127.0.0.11")).ServerObject;
                var tasks = new VmTasks(connection.Service, connection.ServiceContent);
                var interaction = new VmInteraction(connection.Service, connection.ServiceContent, vm);

                // Powering on a VM that is already on fails the task, and WaitTaskFinished raises
                // it as LocalizedFaultException.
                var error = Assert.Throws<LocalizedFaultException>(() => tasks.WaitTaskFinished(tasks.StartPowerOn(vm)));
                Assert.Contains("Powered on", error.Message);

                tasks.WaitTaskFinished(tasks.StartPowerOff(vm));
                Assert.Equal(VmState.PoweredOff, new VmStateChecker(interaction.GetRuntimeInfo()).GetState());
                // A powered-off VM reports no management address.
                Assert.Null(interaction.GetManagementIp());

                tasks.WaitTaskFinished(tasks.StartPowerOn(vm));
                Assert.Equal("127.0.0.21", interaction.WaitIP(1));
            }
        }

        /// <summary>
        /// The disk href and size, the two network names and the product section's instance must
        /// stay in step with the asserts and constants above.
        /// </summary>
        private const string Ovf = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Envelope xmlns=""http://schemas.dmtf.org/ovf/envelope/1"" xmlns:ovf=""http://schemas.dmtf.org/ovf/envelope/1""
          xmlns:rasd=""http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_ResourceAllocationSettingData"">
  <References><File ovf:id=""file1"" ovf:href=""disk-0.vmdk"" ovf:size=""1048576"" /></References>
  <DiskSection><Info>Disks</Info><Disk ovf:diskId=""vmdisk1"" ovf:fileRef=""file1"" ovf:capacity=""8"" ovf:capacityAllocationUnits=""byte * 2^30"" /></DiskSection>
  <NetworkSection>
    <Info>Networks</Info>
    <Network ovf:name=""User Network""><Description>Management</Description></Network>
    <Network ovf:name=""VMware vShield Network""><Description>vShield</Description></Network>
  </NetworkSection>
  <VirtualSystem ovf:id=""svm"">
    <Info>Appliance</Info>
    <Name>svm</Name>
    <ProductSection ovf:class=""vami"" ovf:instance=""Daldario_Security_for_Virtualization"">
      <Info>Product</Info>
      <Product>Daldario Security for Virtualization</Product>
      <Vendor>Norvevel</Vendor>
      <Version>3.1</Version>
      <FullVersion>3.1.0.415</FullVersion>
      <Property ovf:key=""ip0"" ovf:type=""string"" ovf:value="""" ovf:userConfigurable=""true"" />
      <Property ovf:key=""netmask0"" ovf:type=""string"" ovf:value="""" ovf:userConfigurable=""true"" />
    </ProductSection>
    <ProductSection><Info>Time zone</Info><Property ovf:key=""vamitimezone"" ovf:type=""string"" ovf:value=""UTC"" ovf:userConfigurable=""true"" /></ProductSection>
    <VirtualHardwareSection>
      <Info>Hardware</Info>
      <Item><rasd:Connection>User Network</rasd:Connection><rasd:ElementName>eth0</rasd:ElementName><rasd:InstanceID>1</rasd:InstanceID><rasd:ResourceSubType>VmxNet3</rasd:ResourceSubType><rasd:ResourceType>10</rasd:ResourceType></Item>
      <Item><rasd:Connection>VMware vShield Network</rasd:Connection><rasd:ElementName>eth1</rasd:ElementName><rasd:InstanceID>2</rasd:InstanceID><rasd:ResourceSubType>VmxNet3</rasd:ResourceSubType><rasd:ResourceType>10</rasd:ResourceType></Item>
      <Item><rasd:ElementName>disk</rasd:ElementName><rasd:HostResource>ovf:/disk/vmdisk1</rasd:HostResource><rasd:InstanceID>3</rasd:InstanceID><rasd:ResourceType>17</rasd:ResourceType></Item>
    </VirtualHardwareSection>
  </VirtualSystem>
</Envelope>";
    }
}
