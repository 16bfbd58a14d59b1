// Stand-in for the vSphere SDK proxy assembly (VimApi.dll), written from this program's callers:
// the service proxy. It keeps the SoapHttpClientProtocol base, whose Url, Timeout,
// CookieContainer, RequestEncoding and Dispose the program uses, and has exactly the operations
// the program calls. The first parameter of each is the managed object the operation runs on.
using System;
using System.Web.Services.Protocols;

namespace VimApi
{
    public partial class VimService : SoapHttpClientProtocol
    {
        public VimService()
        {
        }

        // ---- Service instance, sessions, options ----

        public ServiceContent RetrieveServiceContent(ManagedObjectReference _this)
        {
            throw new NotImplementedException();
        }

        public UserSession Login(ManagedObjectReference _this, string userName, string password, string locale)
        {
            throw new NotImplementedException();
        }

        public void Logout(ManagedObjectReference _this)
        {
            throw new NotImplementedException();
        }

        public OptionValue[] QueryOptions(ManagedObjectReference _this, string name)
        {
            throw new NotImplementedException();
        }

        // ---- Property collector and views ----

        /// <summary>Null means nothing matched.</summary>
        public RetrieveResult RetrievePropertiesEx(ManagedObjectReference _this, PropertyFilterSpec[] specSet, RetrieveOptions options)
        {
            throw new NotImplementedException();
        }

        public RetrieveResult ContinueRetrievePropertiesEx(ManagedObjectReference _this, string token)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference CreateFilter(ManagedObjectReference _this, PropertyFilterSpec spec, bool partialUpdates)
        {
            throw new NotImplementedException();
        }

        /// <summary>Null means the wait timed out.</summary>
        public UpdateSet WaitForUpdatesEx(ManagedObjectReference _this, string version, WaitOptions options)
        {
            throw new NotImplementedException();
        }

        public void DestroyPropertyFilter(ManagedObjectReference _this)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference CreateContainerView(ManagedObjectReference _this, ManagedObjectReference container, string[] type, bool recursive)
        {
            throw new NotImplementedException();
        }

        // ---- Search index ----

        /// <summary>Null when there is no child of that name.</summary>
        public ManagedObjectReference FindChild(ManagedObjectReference _this, ManagedObjectReference entity, string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>Null when nothing has that address.</summary>
        public ManagedObjectReference[] FindAllByIp(ManagedObjectReference _this, ManagedObjectReference datacenter, string ip, bool vmSearch)
        {
            throw new NotImplementedException();
        }

        // ---- OVF import and NFC lease ----

        public OvfParseDescriptorResult ParseDescriptor(ManagedObjectReference _this, string ovfDescriptor, OvfParseDescriptorParams pdp)
        {
            throw new NotImplementedException();
        }

        public OvfValidateHostResult ValidateHost(ManagedObjectReference _this, string ovfDescriptor, ManagedObjectReference host, OvfValidateHostParams vhp)
        {
            throw new NotImplementedException();
        }

        public OvfCreateImportSpecResult CreateImportSpec(ManagedObjectReference _this, string ovfDescriptor, ManagedObjectReference resourcePool, ManagedObjectReference datastore, OvfCreateImportSpecParams cisp)
        {
            throw new NotImplementedException();
        }

        /// <summary>Returns the HttpNfcLease.</summary>
        public ManagedObjectReference ImportVApp(ManagedObjectReference _this, ImportSpec spec, ManagedObjectReference folder, ManagedObjectReference host)
        {
            throw new NotImplementedException();
        }

        public void HttpNfcLeaseProgress(ManagedObjectReference _this, int percent)
        {
            throw new NotImplementedException();
        }

        public void HttpNfcLeaseComplete(ManagedObjectReference _this)
        {
            throw new NotImplementedException();
        }

        public void HttpNfcLeaseAbort(ManagedObjectReference _this, LocalizedMethodFault fault)
        {
            throw new NotImplementedException();
        }

        // ---- Virtual machine and host configuration (the *_Task methods return the Task) ----

        public ManagedObjectReference PowerOnVM_Task(ManagedObjectReference _this, ManagedObjectReference host)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference PowerOffVM_Task(ManagedObjectReference _this)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference Destroy_Task(ManagedObjectReference _this)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference Rename_Task(ManagedObjectReference _this, string newName)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference ReconfigVM_Task(ManagedObjectReference _this, VirtualMachineConfigSpec spec)
        {
            throw new NotImplementedException();
        }

        public ManagedObjectReference ReconfigureComputeResource_Task(ManagedObjectReference _this, ComputeResourceConfigSpec spec, bool modify)
        {
            throw new NotImplementedException();
        }

        public void ReconfigureAutostart(ManagedObjectReference _this, HostAutoStartManagerConfig spec)
        {
            throw new NotImplementedException();
        }
    }
}
