// Stand-in for the vSphere SDK proxy assembly (VimApi.dll), written from this program's callers:
// the data objects, in the generated-proxy style (public partial classes with public lower-camel
// fields, plain T[] arrays, a ...Specified flag only where the callers set one). Only the members
// the program uses are present, and the few the stand-in vCenter fills in besides (fault types,
// network adapter types, OVF networks and properties). Property-collector values (DynamicProperty.val,
// PropertyChange.val, OptionValue.value) are plain objects: boxed enums, strings, these classes
// and plain arrays of them, which the callers cast directly.
namespace VimApi
{
    // ---- Service instance and references ----

    public partial class ManagedObjectReference
    {
        public string type;
        public string Value;
    }

    public partial class ServiceContent
    {
        public AboutInfo about;
        public ManagedObjectReference rootFolder;
        public ManagedObjectReference propertyCollector;
        public ManagedObjectReference viewManager;
        public ManagedObjectReference setting;
        public ManagedObjectReference sessionManager;
        public ManagedObjectReference authorizationManager;
        public ManagedObjectReference searchIndex;
        public ManagedObjectReference licenseManager;
        public ManagedObjectReference ovfManager;
    }

    public partial class AboutInfo
    {
        public string fullName;
        public string apiType;
        public string version;
        public string instanceUuid;
    }

    /// <summary>Returned by Login; the program ignores it.</summary>
    public partial class UserSession
    {
    }

    public partial class OptionValue
    {
        public string key;
        public object value;
    }

    // ---- Property collector ----

    public partial class PropertyFilterSpec
    {
        public PropertySpec[] propSet;
        public ObjectSpec[] objectSet;
    }

    public partial class PropertySpec
    {
        public string type;
        public bool all;
        public string[] pathSet;
    }

    public partial class ObjectSpec
    {
        public ManagedObjectReference obj;
        public bool skip;
        public bool skipSpecified;
        public SelectionSpec[] selectSet;
    }

    public partial class SelectionSpec
    {
        public string name;
    }

    public partial class TraversalSpec : SelectionSpec
    {
        public string type;
        public string path;
        public bool skip;
        public bool skipSpecified;
        public SelectionSpec[] selectSet;
    }

    public partial class RetrieveOptions
    {
    }

    public partial class RetrieveResult
    {
        public string token;
        public ObjectContent[] objects;
    }

    public partial class ObjectContent
    {
        public ManagedObjectReference obj;
        public DynamicProperty[] propSet;
        public MissingProperty[] missingSet;
    }

    public partial class DynamicProperty
    {
        public string name;
        public object val;
    }

    public partial class MissingProperty
    {
        public string path;
        public LocalizedMethodFault fault;
    }

    public partial class WaitOptions
    {
        /// <summary>
        /// This stub's WaitForUpdatesEx does not pass its WaitOptions on, so maxWaitSeconds is
        /// never read there, whereas vCenter bounds the wait by it and returns null once it lapses.
        /// </summary>
        public int maxWaitSeconds;
    }

    public partial class UpdateSet
    {
        /// <summary>
        /// This stub's WaitForUpdatesEx also ignores its version argument, whereas vCenter uses the
        /// version of the previous UpdateSet to report only the changes made since then.
        /// </summary>
        public string version;
        public PropertyFilterUpdate[] filterSet;
    }

    public partial class PropertyFilterUpdate
    {
        public ManagedObjectReference filter;
        public ObjectUpdate[] objectSet;
    }

    public partial class ObjectUpdate
    {
        public ObjectUpdateKind kind;
        public ManagedObjectReference obj;
        public PropertyChange[] changeSet;
    }

    public partial class PropertyChange
    {
        public string name;
        public object val;
    }

    // ---- Faults ----

    public partial class MethodFault
    {
    }

    public partial class SecurityError : MethodFault
    {
    }

    public partial class NoPermission : SecurityError
    {
    }

    // Faults the stand-in vCenter reports in tasks, leases, OVF results and missing properties.
    public partial class InvalidArgument : MethodFault { }
    public partial class InvalidState : MethodFault { }
    public partial class InvalidPowerState : InvalidState { }
    public partial class InvalidHostState : InvalidState { }
    public partial class DuplicateName : MethodFault { }
    public partial class ManagedObjectNotFound : MethodFault { }
    public partial class FileFault : MethodFault { }
    public partial class FileNotFound : FileFault { }
    public partial class InsufficientDiskSpace : MethodFault { }
    public partial class OvfFault : MethodFault { }
    public partial class RequestCanceled : MethodFault { }

    public partial class LocalizedMethodFault
    {
        public MethodFault fault;
        public string localizedMessage;
    }

    // ---- Tasks ----

    public partial class TaskInfo
    {
        public TaskInfoState state;
        public LocalizedMethodFault error;
    }

    // ---- Authorization and licensing ----

    public partial class AuthorizationRole
    {
        public int roleId;
        public string[] privilege;
    }

    public partial class LicenseManagerLicenseInfo
    {
        public string editionKey;
        public string name;
    }

    // ---- Host ----

    public partial class HostRuntimeInfo
    {
        public HostSystemConnectionState connectionState;
        public HostSystemPowerState powerState;
        public bool inMaintenanceMode;
    }

    public partial class HostConfigManager
    {
        public ManagedObjectReference autoStartManager;
    }

    /// <summary>HostSystem "config"; read only through a caller-less helper.</summary>
    public partial class HostConfigInfo
    {
        public AboutInfo product;
    }

    /// <summary>HostSystem "summary"; read only through a caller-less helper.</summary>
    public partial class HostListSummary
    {
    }

    public partial class HostAutoStartManagerConfig
    {
        public AutoStartPowerInfo[] powerInfo;
    }

    public partial class AutoStartPowerInfo
    {
        public ManagedObjectReference key;
        public int startOrder;
        public int startDelay;
        public AutoStartWaitHeartbeatSetting waitForHeartbeat;
        public string startAction;
        public int stopDelay;
        public string stopAction;
    }

    // ---- Cluster (DRS / HA) ----

    public partial class ComputeResourceConfigSpec
    {
    }

    public partial class ClusterConfigSpecEx : ComputeResourceConfigSpec
    {
        public ClusterDrsVmConfigSpec[] drsVmConfigSpec;
        public ClusterDasVmConfigSpec[] dasVmConfigSpec;
    }

    public partial class ArrayUpdateSpec
    {
    }

    public partial class ClusterDrsVmConfigSpec : ArrayUpdateSpec
    {
        public ClusterDrsVmConfigInfo info;
    }

    public partial class ClusterDrsVmConfigInfo
    {
        public ManagedObjectReference key;
        public bool enabled;
        public DrsBehavior behavior;
    }

    public partial class ClusterDasVmConfigSpec : ArrayUpdateSpec
    {
        public ClusterDasVmConfigInfo info;
    }

    public partial class ClusterDasVmConfigInfo
    {
        public ManagedObjectReference key;
        public ClusterDasVmSettings dasSettings;
    }

    public partial class ClusterDasVmSettings
    {
        public string restartPriority;
        public string isolationResponse;
    }

    // ---- Virtual machine ----

    public partial class VirtualMachineRuntimeInfo
    {
        public ManagedObjectReference host;
        public VirtualMachineConnectionState connectionState;
        public VirtualMachinePowerState powerState;
    }

    public partial class GuestInfo
    {
        public string toolsRunningStatus;
        public GuestNicInfo[] net;
    }

    public partial class GuestNicInfo
    {
        public string[] ipAddress;
    }

    public partial class VAppProductInfo
    {
        public string name;
        public string vendor;
        public string version;
        public string fullVersion;
        public string productUrl;
        public string vendorUrl;
    }

    /// <summary>VirtualMachine "config.vAppConfig.property"; read only through a caller-less helper.</summary>
    public partial class VAppPropertyInfo
    {
        public int key;
        public string id;
        public string category;
        public string label;
        public string type;
        public string defaultValue;
        public string value;
        public bool userConfigurable;
    }

    public partial class VirtualMachineConfigSpec
    {
        public VirtualDeviceConfigSpec[] deviceChange;
    }

    public partial class VirtualDeviceConfigSpec
    {
        public VirtualDeviceConfigSpecOperation operation;
        public bool operationSpecified;
        public VirtualDevice device;
    }

    /// <summary>
    /// Devices are returned as their concrete classes; the program re-creates one through the
    /// public parameterless constructor of its runtime type.
    /// </summary>
    public partial class VirtualDevice
    {
        public int key;
        public VirtualDeviceConnectInfo connectable;
    }

    public partial class VirtualEthernetCard : VirtualDevice
    {
    }

    public partial class VirtualE1000 : VirtualEthernetCard
    {
    }

    public partial class VirtualE1000e : VirtualEthernetCard
    {
    }

    public partial class VirtualVmxnet : VirtualEthernetCard
    {
    }

    public partial class VirtualVmxnet3 : VirtualVmxnet
    {
    }

    public partial class VirtualDeviceConnectInfo
    {
        public bool startConnected;
        public bool connected;
    }

    // ---- OVF import and NFC lease ----

    public partial class OvfManagerCommonParams
    {
        /// <summary>
        /// This stub's ParseDescriptor and ValidateHost drop their params argument, so locale and
        /// deploymentOption set on OvfParseDescriptorParams or OvfValidateHostParams have no effect
        /// there, unlike vCenter, which takes both into account.
        /// </summary>
        public string locale;
        public string deploymentOption;
    }

    public partial class OvfParseDescriptorParams : OvfManagerCommonParams
    {
    }

    public partial class OvfValidateHostParams : OvfManagerCommonParams
    {
    }

    public partial class OvfCreateImportSpecParams : OvfManagerCommonParams
    {
        public string entityName;
        public ManagedObjectReference hostSystem;
        public OvfNetworkMapping[] networkMapping;
        public string diskProvisioning;
        public KeyValue[] propertyMapping;
    }

    public partial class OvfParseDescriptorResult
    {
        public string[] eula;
        public OvfNetworkInfo[] network;
        public string annotation;
        public VAppProductInfo productInfo;
        public VAppPropertyInfo[] property;
        public long approximateDownloadSize;
        public long approximateFlatDeploymentSize;
        public long approximateSparseDeploymentSize;
        public LocalizedMethodFault[] error;
        public LocalizedMethodFault[] warning;
    }

    /// <summary>Only counted by the program (at least two networks are expected).</summary>
    public partial class OvfNetworkInfo
    {
        public string name;
        public string description;
    }

    /// <summary>Returned by ValidateHost; no caller reads it.</summary>
    public partial class OvfValidateHostResult
    {
    }

    public partial class OvfCreateImportSpecResult
    {
        public ImportSpec importSpec;
        public LocalizedMethodFault[] error;
        public LocalizedMethodFault[] warning;
    }

    /// <summary>Passed through from CreateImportSpec to ImportVApp unread.</summary>
    public partial class ImportSpec
    {
    }

    public partial class OvfNetworkMapping
    {
        public string name;
        public ManagedObjectReference network;
    }

    public partial class KeyValue
    {
        public string key;
        public string value;
    }

    public partial class HttpNfcLeaseInfo
    {
        public ManagedObjectReference lease;
        public ManagedObjectReference entity;
        public HttpNfcLeaseDeviceUrl[] deviceUrl;
    }

    public partial class HttpNfcLeaseDeviceUrl
    {
        public string url;
    }
}
