// Stand-in for the vCenter server behind the proxy: its inventory, sessions and faults. The
// inventory is an XML file (OBLETRO_VCENTER_INVENTORY, or inventory.xml beside VimApi.dll) that is
// read when the program connects, re-read whenever another process has changed it, and written
// back after every change, so a later run of the program sees what an earlier run did.
// Entities are the elements with an "id" (their moid); the element name gives the managed object
// type and the enclosing entity element is the parent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;

namespace VimApi
{
    public partial class VimService
    {
        private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>One lock for every inventory and session: the program's stages share a service across threads.</summary>
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, InventoryFile> Files = new Dictionary<string, InventoryFile>();
        private static long _changes;
        private static int _sequence;

        private static readonly Dictionary<string, string> EntityTypes = new Dictionary<string, string>
        {
            { "folder", "Folder" }, { "datacenter", "Datacenter" }, { "cluster", "ClusterComputeResource" },
            { "computeResource", "ComputeResource" }, { "resourcePool", "ResourcePool" }, { "host", "HostSystem" },
            { "vm", "VirtualMachine" }, { "network", "Network" }, { "dvPortgroup", "DistributedVirtualPortgroup" },
            { "dvSwitch", "DistributedVirtualSwitch" }, { "datastore", "Datastore" },
        };

        private static readonly Dictionary<string, string> BaseTypes = new Dictionary<string, string>
        {
            { "Folder", "ManagedEntity" }, { "Datacenter", "ManagedEntity" }, { "ComputeResource", "ManagedEntity" },
            { "ClusterComputeResource", "ComputeResource" }, { "ResourcePool", "ManagedEntity" },
            { "HostSystem", "ManagedEntity" }, { "VirtualMachine", "ManagedEntity" }, { "Network", "ManagedEntity" },
            { "DistributedVirtualPortgroup", "Network" }, { "DistributedVirtualSwitch", "ManagedEntity" },
            { "Datastore", "ManagedEntity" }, { "ContainerView", "View" },
        };

        /// <summary>The service's singletons: moid to type.</summary>
        private static readonly Dictionary<string, string> Singletons = new Dictionary<string, string>
        {
            { "ServiceInstance", "ServiceInstance" }, { "propertyCollector", "PropertyCollector" },
            { "ViewManager", "ViewManager" }, { "SearchIndex", "SearchIndex" }, { "SessionManager", "SessionManager" },
            { "AuthorizationManager", "AuthorizationManager" }, { "LicenseManager", "LicenseManager" },
            { "OvfManager", "OvfManager" }, { "VpxSettings", "OptionManager" },
        };

        private const string AutoStartPrefix = "autostart-";

        private readonly InventoryFile _file = InventoryFile.Open(InventoryPath());
        /// <summary>The inventory's root element, refreshed at the start of every call.</summary>
        private XElement R;
        /// <summary>The logged-in account; null outside a session.</summary>
        private XElement _account;
        /// <summary>Session objects by moid: TaskInfo, Lease, View, PropertyFilterSpec.</summary>
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        private readonly List<string> _filters = new List<string>();
        private readonly Dictionary<string, List<ObjectContent>> _pages = new Dictionary<string, List<ObjectContent>>();
        private long _seen = -1;

        private static string InventoryPath()
        {
            var path = Environment.GetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY");
            if (!string.IsNullOrEmpty(path))
                return path;
            var assembly = typeof(VimService).Assembly;
            var location = Uri.IsWellFormedUriString(assembly.CodeBase, UriKind.Absolute) ? new Uri(assembly.CodeBase).LocalPath : assembly.Location;
            return Path.Combine(Path.GetDirectoryName(location), "inventory.xml");
        }

        private sealed class InventoryFile
        {
            public readonly string Path;
            private XDocument _doc;
            private DateTime _stamp;
            private long _length;

            private InventoryFile(string path) { Path = path; }

            public static InventoryFile Open(string path)
            {
                path = System.IO.Path.GetFullPath(path);
                lock (Sync)
                {
                    InventoryFile file;
                    if (!Files.TryGetValue(path, out file))
                        Files[path] = file = new InventoryFile(path);
                    return file;
                }
            }

            /// <summary>The root element, read again when the file changed since this process last read or wrote it.</summary>
            public XElement Load()
            {
                var info = new FileInfo(Path);
                if (!info.Exists)
                    throw new WebException("Unable to connect to the remote server (no vCenter inventory at " + Path + ")", WebExceptionStatus.ConnectFailure);
                if (_doc != null && info.LastWriteTimeUtc == _stamp && info.Length == _length)
                    return _doc.Root;
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        _doc = XDocument.Load(Path);
                        break;
                    }
                    catch (Exception e) when (attempt < 10 && (e is XmlException || e is IOException))
                    {
                        Thread.Sleep(100); // another process is writing it
                    }
                }
                _stamp = info.LastWriteTimeUtc;
                _length = info.Length;
                _changes++;
                return _doc.Root;
            }

            public void Save()
            {
                var temp = Path + ".tmp" + System.Diagnostics.Process.GetCurrentProcess().Id;
                _doc.Save(temp);
                File.Replace(temp, Path, null);
                var info = new FileInfo(Path);
                _stamp = info.LastWriteTimeUtc;
                _length = info.Length;
                _changes++;
            }
        }

        /// <summary>
        /// Unlike the real proxy, which sends each call over HTTP to Url, this stub only checks
        /// Url's host and port against the inventory root's address and port (443 when the root
        /// names none). On a mismatch it throws the same ConnectFailure WebException, and calls
        /// from every instance run one after another under Sync.
        /// </summary>
        private T Run<T>(Func<T> body, bool loggedIn = true)
        {
            lock (Sync)
            {
                R = _file.Load();
                Uri uri;
                if (Url == null || !Uri.TryCreate(Url, UriKind.Absolute, out uri)
                    || !string.Equals(uri.Host, (string)R.Attribute("address"), StringComparison.OrdinalIgnoreCase)
                    || uri.Port != ((int?)R.Attribute("port") ?? 443))
                    throw new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure);
                if (loggedIn && _account == null)
                    throw Fault("NotAuthenticated", "The session is not authenticated.");
                return body();
            }
        }

        private void Run(Action body)
        {
            Run(() => { body(); return 0; });
        }

        private void Save()
        {
            _file.Save();
        }

        // ---- Faults ----

        /// <summary>A SOAP fault as vCenter sends it: code ServerFaultCode, detail element typed with xsi:type.</summary>
        private static SoapException Fault(string type, string message)
        {
            var doc = new XmlDocument();
            var detail = doc.CreateElement(SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            var fault = doc.CreateElement(type + "Fault");
            var xsiType = doc.CreateAttribute("xsi", "type", XsiNs);
            xsiType.Value = type;
            fault.Attributes.Append(xsiType);
            detail.AppendChild(fault);
            return new SoapException(message, new XmlQualifiedName("ServerFaultCode"), null, detail);
        }

        private static LocalizedMethodFault Lmf(MethodFault fault, string message)
        {
            return new LocalizedMethodFault { fault = fault, localizedMessage = message };
        }

        private static SoapException NotFound(ManagedObjectReference mor)
        {
            return Fault("ManagedObjectNotFound", string.Format("The object '{0}:{1}' has already been deleted or has not been completely created",
                mor == null ? null : mor.type, mor == null ? null : mor.Value));
        }

        private static SoapException BadArgument(string name)
        {
            return Fault("InvalidArgument", "A specified parameter was not correct: " + name);
        }

        // ---- Accounts and privileges ----

        private XElement Role
        {
            get { return R.Elements("role").FirstOrDefault(r => (string)r.Attribute("id") == (string)_account.Attribute("role")); }
        }

        private HashSet<string> Privileges
        {
            get
            {
                var role = Role;
                return new HashSet<string>((role == null ? "" : (string)role.Attribute("privileges") ?? "")
                    .Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        /// <summary>
        /// Privileges come from the one role named on the account and apply to the whole inventory.
        /// vCenter instead checks the permissions set on each entity and its ancestors, so here a
        /// privilege is either held for every object or for none.
        /// </summary>
        private void Require(params string[] privileges)
        {
            var have = Privileges;
            var missing = privileges.FirstOrDefault(p => !have.Contains(p));
            if (missing != null)
                throw Fault("NoPermission", "Permission to perform this operation was denied. (" + missing + ")");
        }

        // ---- Managed objects ----

        /// <summary>One managed object: an inventory entity (El), a session object (Obj) or a singleton.</summary>
        private sealed class Mo
        {
            public string Type;
            public string Id;
            public XElement El;
            public object Obj;
        }

        private sealed class Lease
        {
            public string Id;
            public string State;
            public string Vm;
            public int Disks;
            public int Progress;
            public LocalizedMethodFault Error;
        }

        private sealed class View
        {
            public string Container;
            public string[] Types;
            public bool Recursive;
        }

        private static bool IsA(string type, string wanted)
        {
            for (var t = type; t != null; t = BaseTypes.TryGetValue(t, out t) ? t : null)
                if (t == wanted)
                    return true;
            return false;
        }

        private static string TypeOf(XElement e)
        {
            string type;
            return e != null && e.Attribute("id") != null && EntityTypes.TryGetValue(e.Name.LocalName, out type) ? type : null;
        }

        private static string SessionType(object o)
        {
            return o is TaskInfo ? "Task" : o is Lease ? "HttpNfcLease" : o is View ? "ContainerView" : o is PropertyFilterSpec ? "PropertyFilter" : null;
        }

        private static bool IsEntity(XElement e)
        {
            return TypeOf(e) != null;
        }

        private static string Id(XElement e)
        {
            return (string)e.Attribute("id");
        }

        private static string Name(XElement e)
        {
            return (string)e.Attribute("name") ?? (e.Name.LocalName == "resourcePool" ? "Resources" : Id(e));
        }

        private static ManagedObjectReference Mor(string type, string id)
        {
            return new ManagedObjectReference { type = type, Value = id };
        }

        private static ManagedObjectReference Mor(XElement e)
        {
            return e == null ? null : Mor(TypeOf(e), Id(e));
        }

        private static ManagedObjectReference[] Mors(IEnumerable<XElement> elements)
        {
            return elements.Where(e => e != null).Select(Mor).ToArray();
        }

        private static ManagedObjectReference Mor(Mo o)
        {
            return Mor(o.Type, o.Id);
        }

        private IEnumerable<XElement> Entities(XElement under)
        {
            return under.Descendants().Where(IsEntity);
        }

        private IEnumerable<XElement> All(string element)
        {
            return R.Descendants(element).Where(IsEntity);
        }

        private XElement Entity(string id)
        {
            return id == null ? null : Entities(R).FirstOrDefault(e => Id(e) == id);
        }

        private XElement RootFolder
        {
            get { return R.Elements("folder").First(); }
        }

        private Mo Find(ManagedObjectReference mor)
        {
            if (mor == null || mor.Value == null)
                return null;
            var e = Entity(mor.Value);
            if (e != null)
                return TypeOf(e) == mor.type ? new Mo { Type = mor.type, Id = mor.Value, El = e } : null;
            object o;
            if (_objects.TryGetValue(mor.Value, out o))
                return SessionType(o) == mor.type ? new Mo { Type = mor.type, Id = mor.Value, Obj = o } : null;
            string type;
            if (Singletons.TryGetValue(mor.Value, out type))
                return type == mor.type ? new Mo { Type = type, Id = mor.Value } : null;
            if (mor.type == "HostAutoStartManager" && mor.Value.StartsWith(AutoStartPrefix))
            {
                var host = Entity(mor.Value.Substring(AutoStartPrefix.Length));
                if (TypeOf(host) == "HostSystem")
                    return new Mo { Type = mor.type, Id = mor.Value, Obj = host };
            }
            return null;
        }

        /// <summary>The object, which must exist (ManagedObjectNotFound) and be of the type (InvalidArgument).</summary>
        private Mo Get(ManagedObjectReference mor, string type = null)
        {
            var o = Find(mor);
            if (o == null)
                throw NotFound(mor);
            if (type != null && !IsA(o.Type, type))
                throw BadArgument(mor.type + ":" + mor.Value + " is not a " + type);
            return o;
        }

        /// <summary>A new "prefix-N" moid; numbers are never reused (the root's lastId keeps the highest given).</summary>
        private string NextId(string prefix)
        {
            var max = R.DescendantsAndSelf().Select(e => (string)e.Attribute("id")).Where(i => i != null && i.StartsWith(prefix + "-"))
                .Select(i => { int n; return int.TryParse(i.Substring(prefix.Length + 1), out n) ? n : 0; })
                .Concat(new[] { (int?)R.Attribute("lastId") ?? 0 }).Max() + 1;
            R.SetAttributeValue("lastId", max);
            return prefix + "-" + max;
        }

        private static string NextSessionId(string prefix)
        {
            return prefix + "-" + Interlocked.Increment(ref _sequence);
        }

        private static T EnumOf<T>(XElement e, string attribute, T otherwise) where T : struct
        {
            T value;
            return System.Enum.TryParse((string)e.Attribute(attribute), out value) ? value : otherwise;
        }

        // ---- Tasks ----

        /// <summary>Runs the work at once; the task ends in success, or in error with the fault the work returns.</summary>
        private ManagedObjectReference NewTask(Func<LocalizedMethodFault> work)
        {
            var error = work();
            var id = NextSessionId("task");
            // The TaskInfo holds only state and error. vCenter also fills fields such as the task
            // key, the entity and the start and completion times, and callers of this stub find
            // those unset.
            _objects[id] = new TaskInfo { state = error == null ? TaskInfoState.success : TaskInfoState.error, error = error };
            _changes++;
            return Mor("Task", id);
        }
    }
}
