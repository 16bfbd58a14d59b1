/*
 * Reads guest and runtime state of one virtual machine and waits for it to report an IP address.
 * GetGuestInfo and GetRuntimeInfo each run a one-shot PropertyLoader query for a single property.
 * WaitIP instead registers a StateChangeTracer on the guest property and loops on its updates
 * until an address appears or the time limit passes. GetManagementIp chooses the address by
 * position.
 */
using System;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Инкапсулирует операции, связанные с ВМ на ESX
    /// </summary>
    public class VmInteraction
    {
        private const string ObjectType = "VirtualMachine";
        private const string GuestInfoProperty = "guest";
        private const string RuntimeInfoProperty = "runtime";
        /// <summary>
        /// Converts the minute-based timeout into the seconds that WaitOptions expects.
        /// </summary>
        private const int MinuteSeconds = 60;
        private readonly VimApi.ManagedObjectReference _serverObject;
        private readonly VimApi.VimService _service;
        private readonly VimApi.ServiceContent _serviceContent;

        public VmInteraction(VimApi.VimService service, VimApi.ServiceContent serviceContent, VimApi.ManagedObjectReference serverObject)
        {
            _service = service;
            _serviceContent = serviceContent;
            _serverObject = serverObject;
        }

        /// <summary>
        /// Таймуат через указанное количество минут
        /// </summary>
        /// <param name="timeoutMinutes">время ожидания в минутах</param>
        /// <returns>IP-адрес ВМ</returns>
        public string WaitIP(int timeoutMinutes)
        {
            // The deadline is measured from this local clock reading, taken before the filter is
            // set up.
            DateTime startTime = DateTime.Now;
            var ps = new VimApi.PropertySpec()
            {
                type = ObjectType,
                pathSet = new[] { GuestInfoProperty }
            };

            // The using block destroys the server filter on every return path, including both
            // timeouts.
            using(var stc = new StateChangeTracer(_service, _serviceContent, _serverObject, ps))
            {
                stc.InitializeFilter();
                string ip;
                do
                {
                    // The elapsed time is checked only before each wait, so the total can exceed
                    // the limit. Example: with timeoutMinutes 5, each wait may block up to 300
                    // seconds, so a wait begun at 4.5 minutes can end near 9.5.
                    if((DateTime.Now - startTime).TotalMinutes > timeoutMinutes)
                    {
                        return String.Empty;
                    }

                    // False means the tracer received no update within the wait window.
                    if(!stc.WaitNextChange(timeoutMinutes * MinuteSeconds))
                    {
                        return String.Empty;
                    }

                    VimApi.GuestInfo guestInfo = stc.GetProperty<VimApi.GuestInfo>(GuestInfoProperty);

                    // Guest info can arrive before any address is reported, or with no value at
                    // all, so a null or empty address means wait for the next change.
                    ip = guestInfo != null ? GetManagementIp(guestInfo) : null;
                }
                while(String.IsNullOrEmpty(ip));
                
                return ip;
            }
        }

        /// <summary>
        /// Выдает информацию о систему внутри ВМ
        /// </summary>
        public VimApi.GuestInfo GetGuestInfo()
        {
            var os = new VimApi.ObjectSpec
            { 
                obj = _serverObject, 
                skip = false,
                selectSet = new VimApi.SelectionSpec[0]
            };

            var ps = new VimApi.PropertySpec
            {
                type = ObjectType, 
                pathSet = new[] { GuestInfoProperty }
            };

            var pfs = new VimApi.PropertyFilterSpec
            {
                objectSet = new[] { os }, 
                propSet = new[] { ps }
            };

            // GetObject throws VCenterException if the VM was not returned, and GetProperty throws
            // PropertyLoaderException if the server reported the guest property as missing.
            var pl = new PropertyLoader(_service, _serviceContent,  pfs);
            pl.LoadAll();

            return pl.GetObject(_serverObject).GetProperty<VimApi.GuestInfo>(GuestInfoProperty);
        }

        public VimApi.VirtualMachineRuntimeInfo GetRuntimeInfo()
        {
            var os = new VimApi.ObjectSpec
            { 
                obj = _serverObject, 
                skip = false,
                selectSet = new VimApi.SelectionSpec[0]
            };
            var ps = new VimApi.PropertySpec
            {
                type = ObjectType,
                pathSet = new[] { RuntimeInfoProperty }
            };
            var pfs = new VimApi.PropertyFilterSpec
            {
                objectSet = new[] { os },
                propSet = new[] { ps }
            };

            var pl = new PropertyLoader(_service, _serviceContent, pfs);
            pl.LoadAll();

            // Has the same failure cases as GetGuestInfo, here for the runtime property.
            return pl.GetObject(_serverObject).GetProperty<VimApi.VirtualMachineRuntimeInfo>(RuntimeInfoProperty);
        }

        /// <summary>
        /// Takes the first address of the first NIC. Example: with NICs [n0 {a, b}, n1 {c}] it
        /// returns a. With no NICs, or a first NIC without addresses, it returns null even if later
        /// NICs have addresses.
        /// </summary>
        public string GetManagementIp(VimApi.GuestInfo guestInfo)
        {
            if (guestInfo == null)
                throw new ArgumentNullException("guestInfo");

            if (guestInfo.net == null || guestInfo.net.Length < 1)
            {
                return null;
            }

            VimApi.GuestNicInfo nic = guestInfo.net[0];
            if (nic.ipAddress == null || nic.ipAddress.Length < 1)
            {
                return null;
            }

            return nic.ipAddress[0];
        }

        /// <summary>
        /// Makes one guest query and then picks an address, so it can return null when the guest
        /// has not reported one.
        /// </summary>
        public string GetManagementIp()
        {
            VimApi.GuestInfo guestInfo = GetGuestInfo();
            return GetManagementIp(guestInfo);
        }
    }
}
