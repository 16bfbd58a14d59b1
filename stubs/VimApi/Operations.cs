// Stand-in for the vCenter server behind the proxy: the service content, sessions, options, views,
// the search index and the operations on virtual machines, clusters and host autostart. Tasks
// run at once and end in success, or in error with the fault vCenter would give (for example
// powering on a VM that is already on).
using System;
using System.Linq;
using System.Xml.Linq;

namespace VimApi
{
    public partial class VimService
    {
        private ServiceContent ServiceContent()
        {
            var about = R.Element("about");
            return new ServiceContent
            {
                about = new AboutInfo
                {
                    fullName = (string)about.Attribute("fullName"), apiType = (string)about.Attribute("apiType"),
                    version = (string)about.Attribute("version"), instanceUuid = (string)about.Attribute("instanceUuid"),
                },
                rootFolder = Mor(RootFolder),
                propertyCollector = Mor("PropertyCollector", "propertyCollector"),
                viewManager = Mor("ViewManager", "ViewManager"),
                setting = Mor("OptionManager", "VpxSettings"),
                sessionManager = Mor("SessionManager", "SessionManager"),
                authorizationManager = Mor("AuthorizationManager", "AuthorizationManager"),
                searchIndex = Mor("SearchIndex", "SearchIndex"),
                licenseManager = Mor("LicenseManager", "LicenseManager"),
                ovfManager = Mor("OvfManager", "OvfManager"),
            };
        }

        /// <summary>
        /// Unlike vCenter, which fills in the session key, user name and login time, this returns
        /// an empty UserSession.
        /// </summary>
        private UserSession Login(string userName, string password)
        {
            var account = R.Elements("account").FirstOrDefault(a =>
                string.Equals((string)a.Attribute("user"), userName, StringComparison.OrdinalIgnoreCase) && (string)a.Attribute("password") == password);
            if (account == null)
                throw Fault("InvalidLogin", "Cannot complete login due to an incorrect user name or password.");
            EndSession();
            _account = account;
            return new UserSession();
        }

        /// <summary>Logging out ends the session with its filters, views, tasks and leases.</summary>
        private void EndSession()
        {
            _account = null;
            _objects.Clear();
            _filters.Clear();
            _pages.Clear();
        }

        /// <summary>A full key, or a prefix ending in "."; nothing matching is an InvalidName fault.</summary>
        private OptionValue[] Options(ManagedObjectReference setting, string name)
        {
            Get(setting, "OptionManager");
            var options = R.Elements("option")
                .Where(o => name == null || (name.EndsWith(".") ? ((string)o.Attribute("key")).StartsWith(name) : (string)o.Attribute("key") == name))
                .Select(o => new OptionValue { key = (string)o.Attribute("key"), value = (string)o.Attribute("value") }).ToArray();
            if (options.Length == 0)
                throw Fault("InvalidName", "The name '" + name + "' is not valid.");
            return options;
        }

        private ManagedObjectReference NewView(ManagedObjectReference container, string[] types, bool recursive)
        {
            var entity = Get(container, "ManagedEntity");
            var id = NextSessionId("session-view");
            _objects[id] = new View { Container = entity.Id, Types = types, Recursive = recursive };
            return Mor("ContainerView", id);
        }

        // ---- Search index ----

        private ManagedObjectReference FindChild(ManagedObjectReference entity, string name)
        {
            var parent = Get(entity, "ManagedEntity").El;
            var children = parent.Name.LocalName == "resourcePool"
                ? All("vm").Where(v => (string)v.Attribute("pool") == Id(parent)).Concat(parent.Elements("resourcePool"))
                : parent.Elements().Where(IsEntity);
            return Mor(children.FirstOrDefault(c => Name(c) == name));
        }

        /// <summary>VMs whose guest last reported the address, or hosts of that address, within the datacenter.</summary>
        private ManagedObjectReference[] FindAllByIp(ManagedObjectReference datacenter, string ip, bool vmSearch)
        {
            var scope = datacenter == null ? R : Get(datacenter, "Datacenter").El;
            var found = vmSearch
                ? scope.Descendants("vm").Where(v => IsEntity(v) && (string)v.Attribute("guestIp") == ip)
                : scope.Descendants("host").Where(h => IsEntity(h) && Name(h) == ip);
            var mors = Mors(found);
            return mors.Length == 0 ? null : mors;
        }

        // ---- Virtual machines ----

        private static VirtualMachinePowerState PowerOf(XElement vm)
        {
            return EnumOf(vm, "powerState", VirtualMachinePowerState.poweredOff);
        }

        private static LocalizedMethodFault WrongPowerState(XElement vm)
        {
            return Lmf(new InvalidPowerState(), "The attempted operation cannot be performed in the current state ("
                + (PowerOf(vm) == VirtualMachinePowerState.poweredOn ? "Powered on" : "Powered off") + ").");
        }

        /// <summary>
        /// The guest then reports its address: the vApp property vami.ip0.* of the VM (the address
        /// the user gave the appliance), else one of its network's dhcpPool; NICs that start
        /// connected connect.
        /// </summary>
        private ManagedObjectReference PowerOn(ManagedObjectReference mor)
        {
            Require("VirtualMachine.Interact.PowerOn");
            var vm = Get(mor, "VirtualMachine").El;
            return NewTask(() =>
            {
                if (PowerOf(vm) == VirtualMachinePowerState.poweredOn)
                    return WrongPowerState(vm);
                var host = Entity((string)vm.Attribute("host"));
                var unusable = host == null ? null : HostUnusable(host);
                if (unusable != null)
                    return unusable;
                if (vm.Attribute("lease") != null)
                    return Lmf(new FileNotFound(), "File [" + Name(Entity((string)vm.Attribute("datastore"))) + "] " + Name(vm) + "/" + Name(vm) + ".vmdk was not found");
                vm.SetAttributeValue("powerState", "poweredOn");
                var ip = vm.Elements("property").Where(p => ((string)p.Attribute("key")).StartsWith("vami.ip0.")).Select(p => (string)p.Attribute("value")).FirstOrDefault();
                var fresh = vm.Attribute("guestIp") == null;
                // The address is set as soon as the power-on task ends. In vCenter the guest
                // address appears only once the tools inside the booted guest report it.
                vm.SetAttributeValue("guestIp", string.IsNullOrEmpty(ip) ? DhcpAddress(vm) : ip);
                // A VM's first boot: the appliance stand-in at that address (beside the inventory,
                // see stubs/svm/ssh/klshell) starts from factory state.
                var state = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_file.Path), "appliances", (string)vm.Attribute("guestIp") ?? "-", "state");
                if (fresh && System.IO.File.Exists(state))
                    System.IO.File.Delete(state);
                foreach (var nic in vm.Elements("nic"))
                    nic.SetAttributeValue("connected", (bool?)nic.Attribute("startConnected") ?? false);
                Save();
                return null;
            });
        }

        /// <summary>
        /// The first address of the pool of the VM's first network (dhcpPool="first-last") that no
        /// other VM reports; null without a pool.
        /// </summary>
        private string DhcpAddress(XElement vm)
        {
            var nic = vm.Element("nic");
            var pool = ((string)Entity((string)nic?.Attribute("network"))?.Attribute("dhcpPool"))?.Split('-');
            if (pool == null)
                return null;
            var used = All("vm").Where(v => v != vm).Select(v => (string)v.Attribute("guestIp")).ToList();
            var prefix = pool[0].Substring(0, pool[0].LastIndexOf('.') + 1);
            int first = int.Parse(pool[0].Substring(prefix.Length)), last = int.Parse(pool[1].Substring(prefix.Length));
            return Enumerable.Range(first, last - first + 1).Select(n => prefix + n).FirstOrDefault(a => !used.Contains(a));
        }

        private ManagedObjectReference PowerOff(ManagedObjectReference mor)
        {
            Require("VirtualMachine.Interact.PowerOff");
            var vm = Get(mor, "VirtualMachine").El;
            return NewTask(() =>
            {
                if (PowerOf(vm) != VirtualMachinePowerState.poweredOn)
                    return WrongPowerState(vm);
                vm.SetAttributeValue("powerState", "poweredOff");
                foreach (var nic in vm.Elements("nic"))
                    nic.SetAttributeValue("connected", false);
                Save();
                return null;
            });
        }

        private ManagedObjectReference Destroy(ManagedObjectReference mor)
        {
            Require("VirtualMachine.Inventory.Delete");
            var vm = Get(mor, "VirtualMachine").El;
            return NewTask(() =>
            {
                if (PowerOf(vm) == VirtualMachinePowerState.poweredOn)
                    return WrongPowerState(vm);
                RemoveVm(vm);
                Save();
                return null;
            });
        }

        /// <summary>
        /// Only renaming a VM checks a privilege here. vCenter also requires a rename privilege for
        /// other entity types, such as folders and datacenters.
        /// </summary>
        private ManagedObjectReference Rename(ManagedObjectReference mor, string newName)
        {
            var entity = Get(mor, "ManagedEntity");
            if (entity.Type == "VirtualMachine")
                Require("VirtualMachine.Inventory.Rename");
            return NewTask(() =>
            {
                if (string.IsNullOrEmpty(newName))
                    return Lmf(new InvalidArgument(), "A specified parameter was not correct: newName");
                if (entity.El.Parent.Elements(entity.El.Name).Any(s => s != entity.El && Name(s) == newName))
                    return Lmf(new DuplicateName(), "The name '" + newName + "' already exists.");
                entity.El.SetAttributeValue("name", newName);
                Save();
                return null;
            });
        }

        /// <summary>Device edits of the VM's network adapters (connection state); a device connects only while the VM runs.</summary>
        private ManagedObjectReference Reconfigure(ManagedObjectReference mor, VirtualMachineConfigSpec spec)
        {
            Require("VirtualMachine.Interact.DeviceConnection");
            var vm = Get(mor, "VirtualMachine").El;
            return NewTask(() =>
            {
                // Only spec.deviceChange is read. vCenter also applies the spec's other fields,
                // such as the name or memory size, and this stub ignores those without a fault.
                var changes = spec == null || spec.deviceChange == null ? new VirtualDeviceConfigSpec[0] : spec.deviceChange;
                foreach (var change in changes)
                {
                    if (!change.operationSpecified || change.operation != VirtualDeviceConfigSpecOperation.edit || change.device == null)
                        return Lmf(new InvalidArgument(), "Invalid configuration for device: only edits of existing devices are supported.");
                    if (!vm.Elements("nic").Any(n => (int)n.Attribute("key") == change.device.key))
                        return Lmf(new InvalidArgument(), "Invalid configuration for device '" + change.device.key + "': no such device.");
                }
                foreach (var change in changes.Where(c => c.device.connectable != null))
                {
                    var nic = vm.Elements("nic").First(n => (int)n.Attribute("key") == change.device.key);
                    nic.SetAttributeValue("connected", change.device.connectable.connected && PowerOf(vm) == VirtualMachinePowerState.poweredOn);
                    nic.SetAttributeValue("startConnected", change.device.connectable.startConnected);
                }
                Save();
                return null;
            });
        }

        // ---- Clusters and hosts ----

        /// <summary>Per-VM DRS and HA settings; modify=false replaces all of them, modify=true merges.</summary>
        private ManagedObjectReference ReconfigureCluster(ManagedObjectReference mor, ComputeResourceConfigSpec spec, bool modify)
        {
            Require("Host.Inventory.EditCluster");
            var cluster = Get(mor, "ComputeResource").El;
            return NewTask(() =>
            {
                // Only the per-VM DRS and HA entries of a ClusterConfigSpecEx are applied. The
                // cluster-wide DRS and HA configuration and the rules in the spec are ignored,
                // which vCenter would apply.
                var ex = spec as ClusterConfigSpecEx;
                if (spec == null)
                    return Lmf(new InvalidArgument(), "A specified parameter was not correct: spec");
                var drs = ex == null || ex.drsVmConfigSpec == null ? new ClusterDrsVmConfigInfo[0] : ex.drsVmConfigSpec.Select(s => s.info).ToArray();
                var das = ex == null || ex.dasVmConfigSpec == null ? new ClusterDasVmConfigInfo[0] : ex.dasVmConfigSpec.Select(s => s.info).ToArray();
                var hosts = cluster.Elements("host").Select(Id).ToList();
                foreach (var key in drs.Select(i => i == null ? null : i.key).Concat(das.Select(i => i == null ? null : i.key)))
                {
                    var vm = key == null ? null : Entity(key.Value);
                    if (TypeOf(vm) != "VirtualMachine" || !hosts.Contains((string)vm.Attribute("host")))
                        return Lmf(new InvalidArgument(), "A specified parameter was not correct: the virtual machine " + (key == null ? null : key.Value) + " is not in " + Name(cluster) + ".");
                }
                if (!modify)
                {
                    cluster.Elements("drsVmConfig").Remove();
                    cluster.Elements("dasVmConfig").Remove();
                }
                foreach (var info in drs)
                {
                    cluster.Elements("drsVmConfig").Where(c => (string)c.Attribute("vm") == info.key.Value).Remove();
                    cluster.Add(new XElement("drsVmConfig", new XAttribute("vm", info.key.Value), new XAttribute("enabled", info.enabled), new XAttribute("behavior", info.behavior)));
                }
                foreach (var info in das)
                {
                    cluster.Elements("dasVmConfig").Where(c => (string)c.Attribute("vm") == info.key.Value).Remove();
                    var settings = info.dasSettings ?? new ClusterDasVmSettings();
                    cluster.Add(new XElement("dasVmConfig", new XAttribute("vm", info.key.Value),
                        new XAttribute("restartPriority", settings.restartPriority ?? ""), new XAttribute("isolationResponse", settings.isolationResponse ?? "")));
                }
                Save();
                return null;
            });
        }

        /// <summary>Replaces the host's autostart list; each entry must be a VM of that host.</summary>
        private void SetAutostart(ManagedObjectReference mor, HostAutoStartManagerConfig spec)
        {
            // spec.defaults is ignored here, while vCenter applies it to the host's autostart
            // defaults; only powerInfo is stored.
            Require("Host.Config.AutoStart");
            var host = (XElement)Get(mor, "HostAutoStartManager").Obj;
            // A VM listed twice keeps its first entry.
            var entries = (spec == null || spec.powerInfo == null ? new AutoStartPowerInfo[0] : spec.powerInfo)
                .GroupBy(i => i.key == null ? null : i.key.Value).Select(g => g.First()).ToArray();
            foreach (var info in entries)
            {
                var vm = info.key == null ? null : Entity(info.key.Value);
                if (TypeOf(vm) != "VirtualMachine" || (string)vm.Attribute("host") != Id(host))
                    throw BadArgument("powerInfo.key " + (info.key == null ? null : info.key.Value));
            }
            host.Elements("autostart").Remove();
            host.Add(new XElement("autostart", entries.Select(i => new XElement("powerInfo",
                new XAttribute("vm", i.key.Value), new XAttribute("startOrder", i.startOrder), new XAttribute("startDelay", i.startDelay),
                new XAttribute("startAction", i.startAction ?? ""), new XAttribute("stopDelay", i.stopDelay),
                new XAttribute("stopAction", i.stopAction ?? ""), new XAttribute("waitForHeartbeat", i.waitForHeartbeat)))));
            Save();
        }
    }
}
