using System;
using System.Net;
using System.Net.Sockets;
using VimApi;
using VimService = VimApi.VimService;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    ///  Helper class which represents entity for vCenter interaction 
    /// </summary>
    public class VmInteraction
    {
        /// <summary>
        /// Property specs built from this type only match objects of the vSphere "VirtualMachine"
        /// type, so the reference passed to the constructor must be a virtual machine.
        /// </summary>
        private const string ObjectType = "VirtualMachine";
        // guest property path
        private const string GuestInfoProperty = "guest";
        // runtime property path
        private const string RuntimeInfoProperty = "runtime";
        // vApp configuration properties path
        private const string AppConfigPropsProperty = "config.vAppConfig.property";
        /// <summary>
        /// Converts the minute timeout of WaitIP into the seconds that WaitForUpdatesEx expects.
        /// </summary>
        private const int MinuteSeconds = 60;
        private readonly ManagedObjectReference _serverObject;
        private readonly VimService _service;
        private readonly ServiceContent _serviceContent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">VimService object</param>
        /// <param name="serviceContent">Service context object</param>
        /// <param name="serverObject">ManagedObjectReference instance that 
        /// represents single VM in vSphere</param>
        public VmInteraction(VimService service, ServiceContent serviceContent, ManagedObjectReference serverObject)
        {
            _service = service;
            _serviceContent = serviceContent;
            _serverObject = serverObject;
        }

        /// <summary>
        /// Waits while management ip is selected by vCenter.
        /// </summary>
        /// <param name="timeoutMinutes">Timeout in minutes</param>
        /// <returns>IP adress or empty string when VM is not started yet</returns>
        public string WaitIP(int timeoutMinutes)
        {
            // Start of the overall deadline; each wait below may take up to the full timeout, so
            // the total time can exceed timeoutMinutes by about one wait.
            DateTime startTime = DateTime.Now;

            var guestPropSpec = new PropertySpec
            {
                type = ObjectType,
                pathSet = new[] { GuestInfoProperty }
            };

            // Disposing the tracer destroys the server-side property filter, including on the
            // early returns inside the loop.
            using (var tracer = new StateChangeTracer(_service, _serviceContent, _serverObject, guestPropSpec))
            {
                // The filter must exist before waiting, because WaitNextChange matches updates
                // against it.
                tracer.InitializeFilter();

                do
                {
                    // The guest property can change many times before an IPv4 address appears, so
                    // the loop checks the deadline on every pass.
                    if ((DateTime.Now - startTime).TotalMinutes > timeoutMinutes)
                    {
                        return string.Empty;
                    }

                    // Each wait gets the whole timeout in seconds, for example 5 minutes gives
                    // maxWaitSeconds = 300.
                    if (!tracer.WaitNextChange(timeoutMinutes * MinuteSeconds))
                    {
                        return string.Empty;
                    }

                    // Returns null when the last update carried no guest value; then there is no
                    // address yet either.
                    GuestInfo guestInfo = tracer.GetProperty<GuestInfo>(GuestInfoProperty);
                    string ip = guestInfo != null ? GetManagementIp(guestInfo) : null;

                    // No address yet, for example only IPv6 is reported so far, so wait for the
                    // next change.
                    if (!string.IsNullOrEmpty(ip))
                    {
                        return ip;
                    }
                } while (true);
            }
        }

        /// <summary>
        /// Evaluates to guest configuration information
        /// </summary>
        /// <returns>Host info</returns>
        public GuestInfo GetGuestInfo()
        {
            return GetProperty<GuestInfo>(GuestInfoProperty);
        }

        /// <summary>
        /// Retrieves guest info.
        /// </summary>
        /// <returns>Virtual machine runtime info</returns>
        public VirtualMachineRuntimeInfo GetRuntimeInfo()
        {
            return GetProperty<VirtualMachineRuntimeInfo>(RuntimeInfoProperty);
        }

        /// <summary>
        /// Returns VM IP address for management network.
        /// </summary>
        /// <param name="guestInfo">GuestInfo object with network information.</param>
        /// <returns>Management IP adress or null when VM is not started yet</returns>
        public string GetManagementIp(GuestInfo guestInfo)
        {
            if (guestInfo == null)
            {
                throw new ArgumentNullException("guestInfo");
            }

            // No NICs are reported until guest tools report network state, so null here means "not
            // ready" rather than an error.
            if (guestInfo.net == null || guestInfo.net.Length < 1)
            {
                return null;
            }

            // The first reported NIC is taken as the management NIC; the order of guestInfo.net
            // decides which network is used.
            GuestNicInfo mgmtNic = guestInfo.net[0];
            if (mgmtNic.ipAddress == null || mgmtNic.ipAddress.Length < 1)
            {
                return null;
            }

            string firstIPv4 = null;
            IPAddress ipAddressInstance;

            foreach (string ipAddr in mgmtNic.ipAddress)
            {
                if (IPAddress.TryParse(ipAddr, out ipAddressInstance)
                    && ipAddressInstance.AddressFamily == AddressFamily.InterNetwork)
                {
                    firstIPv4 = ipAddr;
                    break;
                }
            }

            return firstIPv4;
        }

        /// <summary>
        /// Returns VM IP address for management network.
        /// </summary>
        /// <returns>Management IP adress or null when VM is not started yet</returns>
        public string GetManagementIp()
        {
            GuestInfo guestInfo = GetGuestInfo();
            return GetManagementIp(guestInfo);
        }

        /// <summary>
        /// Retrieves vApp configuration properties.
        /// </summary>
        /// <returns>Application configuration properties</returns>
        public VAppPropertyInfo[] GetAppConfigProperties()
        {
            return GetProperty<VAppPropertyInfo[]>(AppConfigPropsProperty);
        }

        /// <summary>
        /// Each call makes a fresh one-shot retrieval of a single property path of this virtual
        /// machine, with no traversal.
        /// </summary>
        private T GetProperty<T>(string propertyName)
        {
            var objectSpec = new ObjectSpec
            {
                obj = _serverObject,
                skip = false,
                selectSet = new SelectionSpec[] { }
            };

            var propSpec = new PropertySpec
            {
                type = ObjectType,
                pathSet = new[] { propertyName }
            };

            var filterSpec = new PropertyFilterSpec
            {
                objectSet = new[] { objectSpec },
                propSet = new[] { propSpec }
            };

            var loader = new PropertyLoader(_service, _serviceContent, filterSpec);
            loader.LoadAll();

            return loader.GetObject(_serverObject).GetProperty<T>(propertyName);
        }
    }
}
