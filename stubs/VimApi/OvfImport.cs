// Stand-in for the vCenter server behind the proxy: the OVF manager and the NFC import lease.
// The descriptor is parsed with System.Xml (DMTF OVF envelope); the import creates the virtual
// machine in the inventory, and the lease completes once the disk upload has arrived: the HTTPS
// stand-in writes the bytes it received to <inventory dir>/uploads/<leaseId>.size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace VimApi
{
    /// <summary>Carries the virtual machine prepared by CreateImportSpec to ImportVApp.</summary>
    public partial class ImportSpec
    {
        internal XElement vm;
    }

    public partial class VimService
    {
        private static readonly XNamespace OvfNs = "http://schemas.dmtf.org/ovf/envelope/1";
        private static readonly XNamespace RasdNs = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/CIM_ResourceAllocationSettingData";

        private sealed class OvfDescriptor
        {
            public LocalizedMethodFault Error;
            public string Name;
            public VAppProductInfo Product;
            public string Annotation;
            public string[] Eula;
            public List<OvfNetworkInfo> Networks = new List<OvfNetworkInfo>();
            public List<VAppPropertyInfo> Properties = new List<VAppPropertyInfo>();
            /// <summary>Ethernet adapters: network name, adapter subtype.</summary>
            public List<KeyValuePair<string, string>> Nics = new List<KeyValuePair<string, string>>();
            public int Disks;
            public long Download, Flat, Sparse;
            /// <summary>Size of the file behind the first disk, -1 when the descriptor does not say.</summary>
            public long FirstDiskFile = -1;
        }

        private static OvfDescriptor ParseOvf(string xml)
        {
            var ovf = new OvfDescriptor();
            try
            {
                var envelope = XDocument.Parse(xml ?? "").Root;
                if (envelope.Name != OvfNs + "Envelope")
                    throw new FormatException("The descriptor is not an OVF envelope: its root element is '" + envelope.Name.LocalName + "'.");
                var system = envelope.Element(OvfNs + "VirtualSystem");
                if (system == null)
                    throw new FormatException("The OVF descriptor has no VirtualSystem.");
                ovf.Name = (string)system.Element(OvfNs + "Name") ?? (string)system.Attribute(OvfNs + "id");

                var files = envelope.Elements(OvfNs + "References").Elements(OvfNs + "File")
                    .ToDictionary(f => (string)f.Attribute(OvfNs + "id"), f => (long?)f.Attribute(OvfNs + "size"));
                ovf.Download = files.Values.Sum(s => s ?? 0);
                foreach (var disk in envelope.Elements(OvfNs + "DiskSection").Elements(OvfNs + "Disk"))
                {
                    var capacity = (long?)disk.Attribute(OvfNs + "capacity");
                    if (capacity == null)
                        throw new FormatException("Disk '" + (string)disk.Attribute(OvfNs + "diskId") + "' has no capacity.");
                    var units = Regex.Match((string)disk.Attribute(OvfNs + "capacityAllocationUnits") ?? "byte", @"^byte(\s*\*\s*2\^(\d+))?$");
                    if (!units.Success)
                        throw new FormatException("Unsupported capacityAllocationUnits '" + (string)disk.Attribute(OvfNs + "capacityAllocationUnits") + "'.");
                    var bytes = capacity.Value << (units.Groups[2].Success ? int.Parse(units.Groups[2].Value) : 0);
                    long? fileSize = null;
                    var fileRef = (string)disk.Attribute(OvfNs + "fileRef");
                    if (fileRef != null && !files.TryGetValue(fileRef, out fileSize))
                        throw new FormatException("Disk '" + (string)disk.Attribute(OvfNs + "diskId") + "' refers to the unknown file '" + fileRef + "'.");
                    if (ovf.Disks++ == 0)
                        ovf.FirstDiskFile = fileSize ?? -1;
                    ovf.Flat += bytes;
                    ovf.Sparse += (long?)disk.Attribute(OvfNs + "populatedSize") ?? fileSize ?? bytes;
                }

                foreach (var network in envelope.Elements(OvfNs + "NetworkSection").Elements(OvfNs + "Network"))
                    ovf.Networks.Add(new OvfNetworkInfo { name = (string)network.Attribute(OvfNs + "name"), description = (string)network.Element(OvfNs + "Description") });

                foreach (var section in system.Elements(OvfNs + "ProductSection"))
                {
                    if (ovf.Product == null)
                        ovf.Product = new VAppProductInfo
                        {
                            name = (string)section.Element(OvfNs + "Product"), vendor = (string)section.Element(OvfNs + "Vendor"),
                            version = (string)section.Element(OvfNs + "Version"), fullVersion = (string)section.Element(OvfNs + "FullVersion"),
                            productUrl = (string)section.Element(OvfNs + "ProductUrl"), vendorUrl = (string)section.Element(OvfNs + "VendorUrl"),
                        };
                    var cls = (string)section.Attribute(OvfNs + "class");
                    var instance = (string)section.Attribute(OvfNs + "instance");
                    string category = null;
                    foreach (var item in section.Elements())
                    {
                        if (item.Name == OvfNs + "Category")
                            category = item.Value;
                        if (item.Name != OvfNs + "Property")
                            continue;
                        var key = (string)item.Attribute(OvfNs + "key");
                        if (string.IsNullOrEmpty(key))
                            throw new FormatException("A Property has no key.");
                        ovf.Properties.Add(new VAppPropertyInfo
                        {
                            key = ovf.Properties.Count, id = (cls == null ? "" : cls + ".") + key + (instance == null ? "" : "." + instance),
                            category = category, label = (string)item.Element(OvfNs + "Label"), type = (string)item.Attribute(OvfNs + "type"),
                            defaultValue = (string)item.Attribute(OvfNs + "value") ?? "",
                            userConfigurable = (bool?)item.Attribute(OvfNs + "userConfigurable") ?? false,
                        });
                    }
                }

                ovf.Annotation = (string)system.Elements(OvfNs + "AnnotationSection").Elements(OvfNs + "Annotation").FirstOrDefault();
                var eula = system.Elements(OvfNs + "EulaSection").Select(s => (string)s.Element(OvfNs + "License")).Where(l => l != null).ToArray();
                ovf.Eula = eula.Length == 0 ? null : eula;

                foreach (var item in system.Elements(OvfNs + "VirtualHardwareSection").Elements(OvfNs + "Item")
                    .Where(i => (string)i.Element(RasdNs + "ResourceType") == "10"))
                {
                    var connection = (string)item.Element(RasdNs + "Connection");
                    if (!ovf.Networks.Any(n => n.name == connection))
                        throw new FormatException("The network '" + connection + "' of an ethernet adapter is not declared in the NetworkSection.");
                    ovf.Nics.Add(new KeyValuePair<string, string>(connection, (string)item.Element(RasdNs + "ResourceSubType")));
                }
            }
            catch (Exception e) when (e is XmlException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                ovf.Error = Lmf(new OvfFault(), "Failed to parse the OVF descriptor: " + e.Message);
            }
            return ovf;
        }

        private OvfParseDescriptorResult ParseDescriptor(string descriptor)
        {
            var ovf = ParseOvf(descriptor);
            if (ovf.Error != null)
                return new OvfParseDescriptorResult { error = new[] { ovf.Error } };
            return new OvfParseDescriptorResult
            {
                productInfo = ovf.Product, annotation = ovf.Annotation, eula = ovf.Eula,
                network = ovf.Networks.ToArray(), property = ovf.Properties.Count == 0 ? null : ovf.Properties.ToArray(),
                approximateDownloadSize = ovf.Download, approximateFlatDeploymentSize = ovf.Flat, approximateSparseDeploymentSize = ovf.Sparse,
            };
        }

        /// <summary>
        /// The stub accepts only these three disk provisioning values; vCenter also takes further
        /// ones, such as flat, sparse or seSparse, for the diskProvisioning of
        /// OvfCreateImportSpecParams.
        /// </summary>
        private static readonly string[] Provisionings = { "thin", "thick", "eagerZeroedThick" };

        private OvfCreateImportSpecResult CreateImportSpec(string descriptor, ManagedObjectReference resourcePool, ManagedObjectReference datastore, OvfCreateImportSpecParams cisp)
        {
            var ovf = ParseOvf(descriptor);
            if (ovf.Error != null)
                return new OvfCreateImportSpecResult { error = new[] { ovf.Error } };
            var pool = Get(resourcePool, "ResourcePool").El;
            var store = Get(datastore, "Datastore").El;
            var host = cisp.hostSystem != null ? Get(cisp.hostSystem, "HostSystem").El : pool.Parent.Elements("host").FirstOrDefault();
            var errors = new List<string>();
            var warnings = new List<string>();
            if (host == null || host.Parent != pool.Parent)
                errors.Add("The host is not part of the resource pool's compute resource.");
            else if (!host.Elements("datastore").Any(r => (string)r.Attribute("ref") == Id(store)))
                errors.Add("Datastore '" + Name(store) + "' is not accessible from host '" + Name(host) + "'.");
            var provisioning = string.IsNullOrEmpty(cisp.diskProvisioning) ? "thick" : cisp.diskProvisioning;
            if (!Provisionings.Contains(provisioning))
                errors.Add("Invalid disk provisioning type '" + provisioning + "'.");

            var networks = new Dictionary<string, XElement>();
            foreach (var map in cisp.networkMapping ?? new OvfNetworkMapping[0])
            {
                var target = map.network == null ? null : Entity(map.network.Value);
                if (!ovf.Networks.Any(n => n.name == map.name))
                    errors.Add("The OVF descriptor has no network named '" + map.name + "'.");
                else if (!IsA(TypeOf(target), "Network"))
                    errors.Add("The network mapped to '" + map.name + "' does not exist.");
                else if (host != null && !host.Elements("network").Any(r => (string)r.Attribute("ref") == Id(target)))
                    errors.Add("Network '" + Name(target) + "' is not accessible from host '" + Name(host) + "'.");
                else
                    networks[map.name] = target;
            }
            foreach (var nic in ovf.Nics.Where(n => !networks.ContainsKey(n.Key) && !errors.Any(e => e.Contains("'" + n.Key + "'"))).Select(n => n.Key).Distinct())
                errors.Add("No network is mapped to the OVF network '" + nic + "'.");

            var values = ovf.Properties.ToDictionary(p => p.id, p => p.defaultValue);
            foreach (var kv in cisp.propertyMapping ?? new KeyValue[0])
            {
                if (values.ContainsKey(kv.key))
                    values[kv.key] = kv.value ?? "";
                else
                    warnings.Add("The OVF descriptor has no property '" + kv.key + "'; its value is ignored.");
            }

            var result = new OvfCreateImportSpecResult
            {
                warning = warnings.Count == 0 ? null : warnings.Select(w => Lmf(new OvfFault(), w)).ToArray(),
            };
            if (errors.Count > 0)
            {
                result.error = errors.Select(e => Lmf(new OvfFault(), e)).ToArray();
                return result;
            }
            var name = string.IsNullOrEmpty(cisp.entityName) ? ovf.Name : cisp.entityName;
            var p0 = ovf.Product;
            result.importSpec = new ImportSpec
            {
                vm = new XElement("vm",
                    new XAttribute("name", name ?? "vm"), new XAttribute("datastore", Id(store)), new XAttribute("provisioning", provisioning),
                    new XAttribute("used", provisioning == "thin" ? ovf.Sparse : ovf.Flat), new XAttribute("disks", ovf.Disks),
                    new XAttribute("diskFileSize", ovf.FirstDiskFile),
                    p0 == null ? null : new XElement("product",
                        new XAttribute("name", p0.name ?? ""), new XAttribute("vendor", p0.vendor ?? ""), new XAttribute("version", p0.version ?? ""),
                        new XAttribute("fullVersion", p0.fullVersion ?? ""), new XAttribute("productUrl", p0.productUrl ?? ""), new XAttribute("vendorUrl", p0.vendorUrl ?? "")),
                    ovf.Properties.Select(p => new XElement("property", new XAttribute("key", p.id), new XAttribute("value", values[p.id]))),
                    ovf.Nics.Select((n, i) => new XElement("nic",
                        new XAttribute("key", 4000 + i), new XAttribute("type", NicType(n.Value)), new XAttribute("network", Id(networks[n.Key])),
                        new XAttribute("connected", false), new XAttribute("startConnected", true)))),
            };
            return result;
        }

        private static string NicType(string subtype)
        {
            // Only E1000e and VMXNET3 are told apart here, and any other subtype, such as PCNet32
            // or VMXNET2, gives an E1000, whereas vCenter creates the adapter type that the
            // subtype names.
            switch ((subtype ?? "").ToLowerInvariant())
            {
                case "e1000e": return "VirtualE1000e";
                case "vmxnet3": return "VirtualVmxnet3";
                default: return "VirtualE1000";
            }
        }

        /// <summary>Whether the folder lies in a datacenter's "vm" folder.</summary>
        private static bool IsVmFolder(XElement folder)
        {
            for (var f = folder; f != null && f.Name.LocalName == "folder"; f = f.Parent)
                if (f.Parent != null && f.Parent.Name.LocalName == "datacenter")
                    return (string)f.Attribute("name") == "vm";
            return false;
        }

        private static LocalizedMethodFault HostUnusable(XElement host)
        {
            var runtime = HostRuntime(host);
            return runtime.connectionState != HostSystemConnectionState.connected || runtime.inMaintenanceMode || runtime.powerState != HostSystemPowerState.poweredOn
                ? Lmf(new InvalidHostState(), "The operation is not allowed in the current state of the host " + Name(host) + ".")
                : null;
        }

        private ManagedObjectReference Import(ManagedObjectReference resourcePool, ImportSpec spec, ManagedObjectReference folder, ManagedObjectReference hostMor)
        {
            Require("VApp.Import", "Datastore.AllocateSpace", "Network.Assign");
            var pool = Get(resourcePool, "ResourcePool").El;
            var vmFolder = Get(folder, "Folder").El;
            var host = hostMor != null ? Get(hostMor, "HostSystem").El : pool.Parent.Elements("host").FirstOrDefault();
            if (host == null || host.Parent != pool.Parent)
                throw BadArgument("host");
            if (!IsVmFolder(vmFolder))
                throw BadArgument("folder");
            if (spec == null || spec.vm == null)
                throw BadArgument("spec");
            var unusable = HostUnusable(host);
            if (unusable != null)
                throw Fault("InvalidHostState", unusable.localizedMessage);
            var name = (string)spec.vm.Attribute("name");
            if (vmFolder.Elements("vm").Any(v => Name(v) == name))
                throw Fault("DuplicateName", "The name '" + name + "' already exists.");
            var store = Entity((string)spec.vm.Attribute("datastore"));
            if (store == null)
                throw NotFound(Mor("Datastore", (string)spec.vm.Attribute("datastore")));

            // The lease is created directly as ready or error in this stub; a lease from vCenter's
            // ImportVApp first passes through the initializing state before it becomes ready.
            var lease = new Lease { Id = "lease-" + Guid.NewGuid().ToString("N"), Disks = (int)spec.vm.Attribute("disks") };
            long used = (long)spec.vm.Attribute("used"), free = (long)store.Attribute("freeSpace");
            if (used > free)
            {
                lease.State = "error";
                lease.Error = Lmf(new InsufficientDiskSpace(), string.Format("Insufficient disk space on datastore '{0}': {1} bytes needed, {2} free.", Name(store), used, free));
            }
            else
            {
                var vm = new XElement("vm", new XAttribute("id", NextId("vm")), new XAttribute("name", name),
                    new XAttribute("host", Id(host)), new XAttribute("pool", Id(pool)), new XAttribute("powerState", "poweredOff"),
                    new XAttribute("connectionState", "connected"), new XAttribute("lease", lease.Id),
                    spec.vm.Attributes().Where(a => a.Name != "name"), spec.vm.Elements());
                vmFolder.Add(vm);
                store.SetAttributeValue("freeSpace", free - used);
                Save();
                lease.Vm = Id(vm);
                lease.State = "ready";
            }
            _objects[lease.Id] = lease;
            _changes++;
            return Mor("HttpNfcLease", lease.Id);
        }

        private Lease ReadyLease(ManagedObjectReference mor)
        {
            var lease = (Lease)Get(mor, "HttpNfcLease").Obj;
            if (lease.State != "ready")
                throw Fault("InvalidState", "The operation is not allowed in the current state of the lease (" + lease.State + ").");
            return lease;
        }

        private string UploadFile(Lease lease)
        {
            return Path.Combine(Path.GetDirectoryName(_file.Path), "uploads", lease.Id + ".size");
        }

        private void LeaseProgress(ManagedObjectReference mor, int percent)
        {
            var lease = ReadyLease(mor);
            if (percent < 0 || percent > 100)
                throw BadArgument("percent");
            lease.Progress = percent;
        }

        /// <summary>The disk must have arrived, whole when the descriptor gave its size; the VM then holds it.</summary>
        private void LeaseComplete(ManagedObjectReference mor)
        {
            var lease = ReadyLease(mor);
            var vm = Entity(lease.Vm);
            if (vm == null)
                throw NotFound(Mor("VirtualMachine", lease.Vm));
            var upload = UploadFile(lease);
            // The host records what arrived a moment after the client has sent the last byte.
            for (int i = 0; i < 50 && !File.Exists(upload); i++)
                System.Threading.Thread.Sleep(100);
            long received;
            if (!File.Exists(upload) || !long.TryParse(File.ReadAllText(upload).Trim(), out received) || received <= 0)
                throw Fault("FileNotFound", "The disk of '" + Name(vm) + "' was not uploaded: no data arrived for disk-0.vmdk of lease " + lease.Id + ".");
            var expected = (long?)vm.Attribute("diskFileSize") ?? -1;
            if (expected >= 0 && received != expected)
                throw Fault("FileFault", string.Format("The disk upload of '{0}' is incomplete: {1} of {2} bytes arrived.", Name(vm), received, expected));
            vm.SetAttributeValue("lease", null);
            vm.SetAttributeValue("diskUploaded", received);
            Save();
            File.Delete(upload);
            lease.State = "done";
            _changes++;
        }

        /// <summary>Ends the lease in error and removes the half-imported VM.</summary>
        private void LeaseAbort(ManagedObjectReference mor, LocalizedMethodFault fault)
        {
            var lease = ReadyLease(mor);
            var vm = Entity(lease.Vm);
            if (vm != null)
            {
                RemoveVm(vm);
                Save();
            }
            if (File.Exists(UploadFile(lease)))
                File.Delete(UploadFile(lease));
            lease.State = "error";
            lease.Error = fault ?? Lmf(new RequestCanceled(), "The operation was canceled by the user.");
            _changes++;
        }

        /// <summary>Takes the VM out of the inventory with everything that refers to it, giving back its datastore space.</summary>
        private void RemoveVm(XElement vm)
        {
            var id = Id(vm);
            R.Descendants().Where(e => (e.Name.LocalName == "powerInfo" || e.Name.LocalName == "drsVmConfig" || e.Name.LocalName == "dasVmConfig")
                && (string)e.Attribute("vm") == id).Remove();
            var store = Entity((string)vm.Attribute("datastore"));
            if (store != null)
                store.SetAttributeValue("freeSpace", (long)store.Attribute("freeSpace") + ((long?)vm.Attribute("used") ?? 0));
            vm.Remove();
        }
    }
}
