// Stand-in for the vCenter server behind the proxy: the property collector. Values are computed
// from the inventory for each call and returned as the runtime types the callers cast to (boxed
// enums, data objects, plain arrays; a lease state as the XmlNode[] an untyped enum becomes).
// Traversal follows TraversalSpecs by type and path and named SelectionSpecs; a skip flag counts
// only with its ...Specified companion, as on the wire.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;

namespace VimApi
{
    public partial class VimService
    {
        /// <summary>
        /// The stub pages results at a fixed 100 objects, while vCenter's RetrievePropertiesEx
        /// takes the page limit from RetrieveOptions.maxObjects when the caller gives it.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>Returned by Prop for a path the type does not have.</summary>
        private static readonly object Invalid = new object();

        /// <summary>Returned by Prop for a value the session may not read (a missingSet entry).</summary>
        private sealed class Denied
        {
            public LocalizedMethodFault Fault;
        }

        /// <summary>The value of a property path; null when unset.</summary>
        private object Prop(Mo o, string path)
        {
            for (var t = o.Type; t != null; t = BaseTypes.TryGetValue(t, out t) ? t : null)
            {
                var v = PropOf(t, o, path);
                if (v != Invalid)
                    return v;
            }
            return Invalid;
        }

        private object PropOf(string type, Mo o, string path)
        {
            var e = o.El;
            switch (type + "/" + path)
            {
                case "ManagedEntity/name": return Name(e);
                case "ManagedEntity/parent": return Mor(IsEntity(e.Parent) ? e.Parent : null);
                case "ManagedEntity/effectiveRole": return new[] { (int)Role.Attribute("id") };
                case "Folder/childEntity": return Mors(e.Elements().Where(IsEntity));
                case "Datacenter/hostFolder": return Mor(SubFolder(e, "host"));
                case "Datacenter/vmFolder": return Mor(SubFolder(e, "vm"));
                case "Datacenter/networkFolder": return Mor(SubFolder(e, "network"));
                case "Datacenter/datastoreFolder": return Mor(SubFolder(e, "datastore"));
                case "ComputeResource/resourcePool": return Mor(e.Element("resourcePool"));
                case "ComputeResource/host": return Mors(e.Elements("host"));
                case "ResourcePool/owner": return Mor(e.Parent);
                case "ResourcePool/vm": return Mors(All("vm").Where(v => (string)v.Attribute("pool") == Id(e)));
                case "HostSystem/runtime": return HostRuntime(e);
                case "HostSystem/runtime.connectionState": return HostRuntime(e).connectionState;
                case "HostSystem/runtime.powerState": return HostRuntime(e).powerState;
                case "HostSystem/runtime.inMaintenanceMode": return HostRuntime(e).inMaintenanceMode;
                // Only autoStartManager is set in this stub's HostConfigManager; vCenter fills in
                // the host's other managers as well.
                case "HostSystem/configManager": return new HostConfigManager { autoStartManager = Mor("HostAutoStartManager", AutoStartPrefix + Id(e)) };
                case "HostSystem/configManager.autoStartManager": return Mor("HostAutoStartManager", AutoStartPrefix + Id(e));
                // The stub's HostConfigInfo carries only product, whereas vCenter returns the
                // host's full configuration here.
                case "HostSystem/config": return new HostConfigInfo { product = HostProduct(e) };
                case "HostSystem/config.product": return HostProduct(e);
                case "HostSystem/config.product.fullName": return HostProduct(e).fullName;
                case "HostSystem/config.product.version": return HostProduct(e).version;
                // The summary comes back empty in this stub, whereas vCenter fills it with the
                // host's hardware, runtime and configuration summaries.
                case "HostSystem/summary": return new HostListSummary();
                case "HostSystem/network": return Mors(e.Elements("network").Select(r => Entity((string)r.Attribute("ref"))));
                case "HostSystem/datastore": return Mors(e.Elements("datastore").Select(r => Entity((string)r.Attribute("ref"))));
                case "HostSystem/vm": return Mors(All("vm").Where(v => (string)v.Attribute("host") == Id(e)));
                case "VirtualMachine/runtime": return VmRuntime(e);
                case "VirtualMachine/runtime.host": return VmRuntime(e).host;
                case "VirtualMachine/runtime.powerState": return VmRuntime(e).powerState;
                case "VirtualMachine/runtime.connectionState": return VmRuntime(e).connectionState;
                case "VirtualMachine/guest": return Guest(e);
                case "VirtualMachine/guest.net": return Guest(e).net;
                case "VirtualMachine/config.vAppConfig.product": return Products(e);
                case "VirtualMachine/config.vAppConfig.property": return VmProperties(e);
                case "VirtualMachine/config.hardware.device": return Devices(e);
                case "VirtualMachine/resourcePool": return Mor(Entity((string)e.Attribute("pool")));
                case "VirtualMachine/datastore": return Mors(new[] { Entity((string)e.Attribute("datastore")) });
                case "VirtualMachine/network": return Mors(e.Elements("nic").Select(n => (string)n.Attribute("network")).Distinct().Select(Entity));
                case "Network/host": return Mors(All("host").Where(h => h.Elements("network").Any(r => (string)r.Attribute("ref") == Id(e))));
                case "Network/vm": return Mors(All("vm").Where(v => v.Elements("nic").Any(n => (string)n.Attribute("network") == Id(e))));
                case "DistributedVirtualPortgroup/config.distributedVirtualSwitch": return Mor(Entity((string)e.Attribute("switch")));
                case "DistributedVirtualSwitch/config.uplinkPortgroup":
                    return Mors(All("dvPortgroup").Where(p => (string)p.Attribute("switch") == Id(e) && ((bool?)p.Attribute("uplink") ?? false)));
                case "DistributedVirtualSwitch/portgroup": return Mors(All("dvPortgroup").Where(p => (string)p.Attribute("switch") == Id(e)));
                case "Datastore/summary.capacity": return (long)e.Attribute("capacity");
                case "Datastore/summary.freeSpace": return (long)e.Attribute("freeSpace");
                case "Datastore/host": return Mors(All("host").Where(h => h.Elements("datastore").Any(r => (string)r.Attribute("ref") == Id(e))));
                case "Datastore/vm": return Mors(All("vm").Where(v => (string)v.Attribute("datastore") == Id(e)));
                case "AuthorizationManager/roleList":
                    return R.Elements("role").Select(r => new AuthorizationRole
                    {
                        roleId = (int)r.Attribute("id"),
                        privilege = ((string)r.Attribute("privileges") ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries),
                    }).ToArray();
                case "LicenseManager/licenses":
                    if (!Privileges.Contains("Global.Licenses"))
                        return new Denied { Fault = Lmf(new NoPermission(), "Permission to perform this operation was denied. (Global.Licenses)") };
                    return R.Elements("licence").Select(l => new LicenseManagerLicenseInfo { name = (string)l.Attribute("name"), editionKey = (string)l.Attribute("editionKey") }).ToArray();
                case "HostAutoStartManager/config": return AutoStartConfig((XElement)o.Obj);
                case "Task/info":
                    var task = (TaskInfo)o.Obj;
                    // Only state and error are copied into the returned TaskInfo; vCenter also
                    // fills fields such as key, entity, progress and result.
                    return new TaskInfo { state = task.state, error = task.error };
                case "HttpNfcLease/state": return LeaseState(((Lease)o.Obj).State);
                case "HttpNfcLease/info": return LeaseInfo((Lease)o.Obj);
                case "HttpNfcLease/error": return ((Lease)o.Obj).Error;
                // The value is fixed at 100 because this stub's leases never pass through
                // initializing, whereas a vCenter lease reports its real progress while it
                // initializes.
                case "HttpNfcLease/initializeProgress": return 100;
                case "ContainerView/view": return ViewContents((View)o.Obj);
                case "ContainerView/container": return Mor(Entity(((View)o.Obj).Container));
                case "ContainerView/type": return ((View)o.Obj).Types;
            }
            return Invalid;
        }

        private static XElement SubFolder(XElement datacenter, string name)
        {
            return datacenter.Elements("folder").FirstOrDefault(f => (string)f.Attribute("name") == name);
        }

        private static HostRuntimeInfo HostRuntime(XElement host)
        {
            return new HostRuntimeInfo
            {
                connectionState = EnumOf(host, "connectionState", HostSystemConnectionState.connected),
                powerState = EnumOf(host, "powerState", HostSystemPowerState.poweredOn),
                inMaintenanceMode = (bool?)host.Attribute("inMaintenanceMode") ?? false,
            };
        }

        private static AboutInfo HostProduct(XElement host)
        {
            return new AboutInfo { fullName = (string)host.Attribute("fullName"), version = (string)host.Attribute("version"), apiType = "HostAgent" };
        }

        private VirtualMachineRuntimeInfo VmRuntime(XElement vm)
        {
            return new VirtualMachineRuntimeInfo
            {
                host = Mor(Entity((string)vm.Attribute("host"))),
                connectionState = EnumOf(vm, "connectionState", VirtualMachineConnectionState.connected),
                powerState = EnumOf(vm, "powerState", VirtualMachinePowerState.poweredOff),
            };
        }

        /// <summary>Guest tools run while the VM is powered on; they report the VM's guest IP on its first NIC.</summary>
        private static GuestInfo Guest(XElement vm)
        {
            var on = EnumOf(vm, "powerState", VirtualMachinePowerState.poweredOff) == VirtualMachinePowerState.poweredOn;
            var ip = (string)vm.Attribute("guestIp");
            return new GuestInfo
            {
                toolsRunningStatus = on ? "guestToolsRunning" : "guestToolsNotRunning",
                net = on && !string.IsNullOrEmpty(ip) ? new[] { new GuestNicInfo { ipAddress = new[] { ip } } } : null,
            };
        }

        private static VAppProductInfo[] Products(XElement vm)
        {
            var products = vm.Elements("product").Select(p => new VAppProductInfo
            {
                name = (string)p.Attribute("name"), vendor = (string)p.Attribute("vendor"), version = (string)p.Attribute("version"),
                fullVersion = (string)p.Attribute("fullVersion"), productUrl = (string)p.Attribute("productUrl"), vendorUrl = (string)p.Attribute("vendorUrl"),
            }).ToArray();
            return products.Length == 0 ? null : products;
        }

        private static VAppPropertyInfo[] VmProperties(XElement vm)
        {
            // Every property reads back as user-configurable, with no label or category and typed
            // string unless a type is stored, whereas vCenter keeps these settings from the
            // imported descriptor.
            var properties = vm.Elements("property").Select((p, i) => new VAppPropertyInfo
            {
                key = i, id = (string)p.Attribute("key"), value = (string)p.Attribute("value"), type = (string)p.Attribute("type") ?? "string",
                userConfigurable = true,
            }).ToArray();
            return properties.Length == 0 ? null : properties;
        }

        private static VirtualDevice[] Devices(XElement vm)
        {
            return vm.Elements("nic").Select(n =>
            {
                VirtualEthernetCard card;
                switch ((string)n.Attribute("type"))
                {
                    case "VirtualE1000e": card = new VirtualE1000e(); break;
                    case "VirtualVmxnet3": card = new VirtualVmxnet3(); break;
                    default: card = new VirtualE1000(); break;
                }
                card.key = (int)n.Attribute("key");
                card.connectable = new VirtualDeviceConnectInfo
                {
                    connected = (bool?)n.Attribute("connected") ?? false,
                    startConnected = (bool?)n.Attribute("startConnected") ?? false,
                };
                return (VirtualDevice)card;
            }).ToArray();
        }

        private static HostAutoStartManagerConfig AutoStartConfig(XElement host)
        {
            var powerInfo = host.Elements("autostart").Elements("powerInfo").Select(p => new AutoStartPowerInfo
            {
                key = Mor("VirtualMachine", (string)p.Attribute("vm")),
                startOrder = (int)p.Attribute("startOrder"),
                startDelay = (int?)p.Attribute("startDelay") ?? -1,
                startAction = (string)p.Attribute("startAction"),
                stopDelay = (int?)p.Attribute("stopDelay") ?? -1,
                stopAction = (string)p.Attribute("stopAction"),
                waitForHeartbeat = EnumOf(p, "waitForHeartbeat", AutoStartWaitHeartbeatSetting.systemDefault),
            }).ToArray();
            return new HostAutoStartManagerConfig { powerInfo = powerInfo.Length == 0 ? null : powerInfo };
        }

        /// <summary>As an untyped proxy member receives an enum: [0] its xsi:type attribute, [1] its text.</summary>
        private static XmlNode[] LeaseState(string state)
        {
            var doc = new XmlDocument();
            var xsiType = doc.CreateAttribute("xsi", "type", XsiNs);
            xsiType.Value = "HttpNfcLeaseState";
            return new XmlNode[] { xsiType, doc.CreateTextNode(state) };
        }

        private HttpNfcLeaseInfo LeaseInfo(Lease lease)
        {
            if (lease.Vm == null)
                return null;
            var nfcPort = (int?)R.Attribute("nfcPort") ?? 443;
            return new HttpNfcLeaseInfo
            {
                lease = Mor("HttpNfcLease", lease.Id),
                entity = Mor("VirtualMachine", lease.Vm),
                deviceUrl = Enumerable.Range(0, lease.Disks)
                    .Select(i => new HttpNfcLeaseDeviceUrl { url = string.Format("https://*:{0}/nfc/{1}/disk-{2}.vmdk", nfcPort, lease.Id, i) }).ToArray(),
            };
        }

        private ManagedObjectReference[] ViewContents(View view)
        {
            var container = Entity(view.Container);
            if (container == null)
                return new ManagedObjectReference[0];
            var members = view.Recursive ? Entities(container) : container.Elements().Where(IsEntity);
            return Mors(members.Where(m => view.Types == null || view.Types.Length == 0 || view.Types.Any(t => IsA(TypeOf(m), t))));
        }

        // ---- Selection ----

        /// <summary>
        /// The objects a filter selects, in the order its traversal reaches them (each object once),
        /// with the paths its PropertySpecs ask of each; objects no PropertySpec matches are left out.
        /// </summary>
        private List<KeyValuePair<Mo, string[]>> Select(PropertyFilterSpec spec)
        {
            var named = new Dictionary<string, TraversalSpec>();
            Action<SelectionSpec[]> gather = null;
            gather = set =>
            {
                foreach (var ts in (set ?? new SelectionSpec[0]).OfType<TraversalSpec>())
                {
                    if (ts.name != null && named.ContainsKey(ts.name))
                        continue;
                    if (ts.name != null)
                        named[ts.name] = ts;
                    gather(ts.selectSet);
                }
            };
            foreach (var os in spec.objectSet ?? new ObjectSpec[0])
                gather(os.selectSet);

            var found = new List<Mo>();
            var ids = new HashSet<string>();
            var walked = new HashSet<string>();
            Action<Mo, SelectionSpec[]> walk = null;
            walk = (o, set) =>
            {
                foreach (var s in set ?? new SelectionSpec[0])
                {
                    var ts = s as TraversalSpec;
                    if (ts == null && (s.name == null || !named.TryGetValue(s.name, out ts)))
                        throw BadArgument("selectSet " + s.name);
                    if (!IsA(o.Type, ts.type) || !walked.Add(o.Id + "|" + RuntimeHelpers.GetHashCode(ts)))
                        continue;
                    var value = Prop(o, ts.path);
                    if (value == Invalid)
                        throw Fault("InvalidProperty", "A specified parameter was not correct: path " + ts.type + "." + ts.path);
                    var targets = value as ManagedObjectReference[] ?? (value is ManagedObjectReference ? new[] { (ManagedObjectReference)value } : new ManagedObjectReference[0]);
                    foreach (var next in targets.Select(Find).Where(n => n != null))
                    {
                        if (!(ts.skip && ts.skipSpecified) && ids.Add(next.Id))
                            found.Add(next);
                        walk(next, ts.selectSet);
                    }
                }
            };
            foreach (var os in spec.objectSet ?? new ObjectSpec[0])
            {
                var start = Get(os.obj);
                if (!(os.skip && os.skipSpecified) && ids.Add(start.Id))
                    found.Add(start);
                walk(start, os.selectSet);
            }

            var selected = new List<KeyValuePair<Mo, string[]>>();
            foreach (var o in found)
            {
                var specs = (spec.propSet ?? new PropertySpec[0]).Where(p => IsA(o.Type, p.type)).ToList();
                if (specs.Count > 0)
                    selected.Add(new KeyValuePair<Mo, string[]>(o, specs.SelectMany(p => p.pathSet ?? new string[0]).Distinct().ToArray()));
            }
            return selected;
        }

        /// <summary>The value of a requested path; a path the type lacks fails the whole call.</summary>
        private object Value(Mo o, string path)
        {
            var value = Prop(o, path);
            if (value == Invalid)
                throw Fault("InvalidProperty", "A specified parameter was not correct: path " + o.Type + "." + path);
            return value;
        }

        private ObjectContent Content(Mo o, string[] paths)
        {
            var props = new List<DynamicProperty>();
            var missing = new List<MissingProperty>();
            foreach (var path in paths)
            {
                var value = Value(o, path);
                var denied = value as Denied;
                if (denied != null)
                    missing.Add(new MissingProperty { path = path, fault = denied.Fault });
                else if (value != null)
                    props.Add(new DynamicProperty { name = path, val = value });
            }
            return new ObjectContent
            {
                obj = Mor(o),
                propSet = props.Count == 0 ? null : props.ToArray(),
                missingSet = missing.Count == 0 ? null : missing.ToArray(),
            };
        }

        private RetrieveResult Page(List<ObjectContent> contents)
        {
            if (contents.Count == 0)
                return null;
            string token = null;
            if (contents.Count > PageSize)
            {
                token = NextSessionId("token");
                _pages[token] = contents.Skip(PageSize).ToList();
            }
            return new RetrieveResult { objects = contents.Take(PageSize).ToArray(), token = token };
        }

        private RetrieveResult Retrieve(PropertyFilterSpec[] specSet)
        {
            var merged = new List<KeyValuePair<Mo, List<string>>>();
            foreach (var spec in specSet ?? new PropertyFilterSpec[0])
            {
                foreach (var s in Select(spec))
                {
                    var entry = merged.FirstOrDefault(m => m.Key.Id == s.Key.Id);
                    if (entry.Key == null)
                        merged.Add(new KeyValuePair<Mo, List<string>>(s.Key, s.Value.ToList()));
                    else
                        entry.Value.AddRange(s.Value.Except(entry.Value));
                }
            }
            return Page(merged.Select(m => Content(m.Key, m.Value.ToArray())).ToList());
        }

        private RetrieveResult Continue(string token)
        {
            List<ObjectContent> rest;
            if (token == null || !_pages.TryGetValue(token, out rest))
                throw BadArgument("token");
            _pages.Remove(token);
            return Page(rest);
        }

        // ---- Filters and updates ----

        private ManagedObjectReference NewFilter(PropertyFilterSpec spec)
        {
            Select(spec); // the objects must exist and the paths be valid
            var id = NextSessionId("session-filter");
            _objects[id] = spec;
            _filters.Add(id);
            _changes++;
            return Mor("PropertyFilter", id);
        }

        private void DestroyFilter(ManagedObjectReference filter)
        {
            Get(filter, "PropertyFilter");
            _objects.Remove(filter.Value);
            _filters.Remove(filter.Value);
        }

        /// <summary>
        /// Every call reports the whole current state of every filter of the session (the program
        /// always waits from version ""). When nothing changed since this session's last wait, it
        /// first pauses a second so that pollers do not spin.
        /// </summary>
        private UpdateSet WaitForUpdates()
        {
            if (Run(() => _seen == _changes))
                Thread.Sleep(1000);
            return Run(() =>
            {
                _seen = _changes;
                var updates = _filters.Select(id =>
                {
                    var spec = (PropertyFilterSpec)_objects[id];
                    List<KeyValuePair<Mo, string[]>> selected;
                    try
                    {
                        selected = Select(spec);
                    }
                    catch (SoapException)
                    {
                        selected = null; // the watched object is gone
                    }
                    var objects = selected == null
                        ? spec.objectSet.Select(os => new ObjectUpdate { kind = ObjectUpdateKind.leave, obj = os.obj })
                        : selected.Select(s => new ObjectUpdate
                        {
                            kind = ObjectUpdateKind.enter,
                            obj = Mor(s.Key),
                            changeSet = s.Value.Select(p =>
                            {
                                var v = Value(s.Key, p);
                                return new PropertyChange { name = p, val = v is Denied ? null : v };
                            }).ToArray(),
                        });
                    return new PropertyFilterUpdate { filter = Mor("PropertyFilter", id), objectSet = objects.ToArray() };
                }).ToArray();
                return new UpdateSet { version = _changes.ToString(), filterSet = updates };
            });
        }
    }
}
