// Stand-in for the vSphere SDK proxy assembly (VimApi.dll), written from this program's callers:
// the service proxy. It keeps the SoapHttpClientProtocol base, whose Url, Timeout,
// CookieContainer, RequestEncoding and Dispose the program uses, and has exactly the operations
// the program calls. The first parameter of each is the managed object the operation runs on.
// Instead of sending SOAP, each operation runs in process against a stand-in vCenter (the other
// VimService files): the inventory file of the vCenter at Url, whose changes every later
// connection sees. Another address fails as an unreachable server.
using System;
using System.Web.Services.Protocols;

namespace VimApi
{
    /// <summary>The binding attribute Mono's SoapHttpClientProtocol requires of a proxy class.</summary>
    [System.Web.Services.WebServiceBinding(Name = "VimBinding", Namespace = "urn:obletro-vcenter-standin")]
    public partial class VimService : SoapHttpClientProtocol
    {
        public VimService()
        {
        }

        // ---- Service instance, sessions, options ----

        public ServiceContent RetrieveServiceContent(ManagedObjectReference _this)
        {
            return Run(() => { Get(_this, "ServiceInstance"); return ServiceContent(); }, false);
        }

        public UserSession Login(ManagedObjectReference _this, string userName, string password, string locale)
        {
            return Run(() => { Get(_this, "SessionManager"); return Login(userName, password); }, false);
        }

        public void Logout(ManagedObjectReference _this)
        {
            Run(() => EndSession());
        }

        public OptionValue[] QueryOptions(ManagedObjectReference _this, string name)
        {
            return Run(() => Options(_this, name));
        }

        // ---- Property collector and views ----

        /// <summary>Null means nothing matched.</summary>
        public RetrieveResult RetrievePropertiesEx(ManagedObjectReference _this, PropertyFilterSpec[] specSet, RetrieveOptions options)
        {
            return Run(() => { Get(_this, "PropertyCollector"); return Retrieve(specSet); });
        }

        public RetrieveResult ContinueRetrievePropertiesEx(ManagedObjectReference _this, string token)
        {
            return Run(() => { Get(_this, "PropertyCollector"); return Continue(token); });
        }

        public ManagedObjectReference CreateFilter(ManagedObjectReference _this, PropertyFilterSpec spec, bool partialUpdates)
        {
            return Run(() => { Get(_this, "PropertyCollector"); return NewFilter(spec); });
        }

        /// <summary>Null means the wait timed out.</summary>
        public UpdateSet WaitForUpdatesEx(ManagedObjectReference _this, string version, WaitOptions options)
        {
            Run(() => Get(_this, "PropertyCollector"));
            return WaitForUpdates();
        }

        public void DestroyPropertyFilter(ManagedObjectReference _this)
        {
            Run(() => DestroyFilter(_this));
        }

        public ManagedObjectReference CreateContainerView(ManagedObjectReference _this, ManagedObjectReference container, string[] type, bool recursive)
        {
            return Run(() => { Get(_this, "ViewManager"); return NewView(container, type, recursive); });
        }

        public void DestroyView(ManagedObjectReference _this)
        {
            Run(() => { Get(_this, "View"); _objects.Remove(_this.Value); });
        }

        // ---- Search index ----

        /// <summary>Null when there is no child of that name.</summary>
        public ManagedObjectReference FindChild(ManagedObjectReference _this, ManagedObjectReference entity, string name)
        {
            return Run(() => { Get(_this, "SearchIndex"); return FindChild(entity, name); });
        }

        /// <summary>Null when nothing has that address.</summary>
        public ManagedObjectReference[] FindAllByIp(ManagedObjectReference _this, ManagedObjectReference datacenter, string ip, bool vmSearch)
        {
            return Run(() => { Get(_this, "SearchIndex"); return FindAllByIp(datacenter, ip, vmSearch); });
        }

        // ---- OVF import and NFC lease ----

        public OvfParseDescriptorResult ParseDescriptor(ManagedObjectReference _this, string ovfDescriptor, OvfParseDescriptorParams pdp)
        {
            return Run(() => { Get(_this, "OvfManager"); return ParseDescriptor(ovfDescriptor); });
        }

        public OvfValidateHostResult ValidateHost(ManagedObjectReference _this, string ovfDescriptor, ManagedObjectReference host, OvfValidateHostParams vhp)
        {
            return Run(() =>
            {
                Get(_this, "OvfManager");
                Get(host, "HostSystem");
                var ovf = ParseOvf(ovfDescriptor);
                if (ovf.Error != null)
                    throw Fault("OvfFault", ovf.Error.localizedMessage);
                return new OvfValidateHostResult();
            });
        }

        public OvfCreateImportSpecResult CreateImportSpec(ManagedObjectReference _this, string ovfDescriptor, ManagedObjectReference resourcePool, ManagedObjectReference datastore, OvfCreateImportSpecParams cisp)
        {
            return Run(() => { Get(_this, "OvfManager"); return CreateImportSpec(ovfDescriptor, resourcePool, datastore, cisp); });
        }

        /// <summary>Returns the HttpNfcLease.</summary>
        public ManagedObjectReference ImportVApp(ManagedObjectReference _this, ImportSpec spec, ManagedObjectReference folder, ManagedObjectReference host)
        {
            return Run(() => Import(_this, spec, folder, host));
        }

        public void HttpNfcLeaseProgress(ManagedObjectReference _this, int percent)
        {
            Run(() => LeaseProgress(_this, percent));
        }

        public void HttpNfcLeaseComplete(ManagedObjectReference _this)
        {
            Run(() => LeaseComplete(_this));
        }

        public void HttpNfcLeaseAbort(ManagedObjectReference _this, LocalizedMethodFault fault)
        {
            Run(() => LeaseAbort(_this, fault));
        }

        // ---- Virtual machine and host configuration (the *_Task methods return the Task) ----

        public ManagedObjectReference PowerOnVM_Task(ManagedObjectReference _this, ManagedObjectReference host)
        {
            return Run(() => PowerOn(_this));
        }

        public ManagedObjectReference PowerOffVM_Task(ManagedObjectReference _this)
        {
            return Run(() => PowerOff(_this));
        }

        public ManagedObjectReference Destroy_Task(ManagedObjectReference _this)
        {
            return Run(() => Destroy(_this));
        }

        public ManagedObjectReference Rename_Task(ManagedObjectReference _this, string newName)
        {
            return Run(() => Rename(_this, newName));
        }

        public ManagedObjectReference ReconfigVM_Task(ManagedObjectReference _this, VirtualMachineConfigSpec spec)
        {
            return Run(() => Reconfigure(_this, spec));
        }

        public ManagedObjectReference ReconfigureComputeResource_Task(ManagedObjectReference _this, ComputeResourceConfigSpec spec, bool modify)
        {
            return Run(() => ReconfigureCluster(_this, spec, modify));
        }

        public void ReconfigureAutostart(ManagedObjectReference _this, HostAutoStartManagerConfig spec)
        {
            Run(() => SetAutostart(_this, spec));
        }
    }
}
