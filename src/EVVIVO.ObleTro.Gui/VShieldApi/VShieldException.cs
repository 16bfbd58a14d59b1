/*
 * Client for the vShield Manager endpoint-security REST API, plus the exceptions it throws. The
 * constructor asks the server for its API versions and stops unless the Endpoint module reports
 * version 2.0. Each public operation takes its ids and texts from the Vendor and Solution fields
 * and sends a request built by a Do* method. It then hands the response to CheckResult, which
 * throws VShieldRestException for any non-2xx code. Every request passes through Execute, which
 * replaces a 400 reply with the server's own error code and a readable message.
 */
namespace EVVIVO.ObleTro.Gui.VShieldApi
{
    using System;

    public class VShieldException : Exception
    {
        public VShieldException(string msg)
            : base(msg)
        {
        }

        public VShieldException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }

    public class VShieldUnsupportedVersionException : VShieldException
    {
        /// <summary>
        /// This is the version text the server reported for the Endpoint module, kept so that
        /// callers can show it.
        /// </summary>
        public readonly string Version;

        public VShieldUnsupportedVersionException(string version)
            : base("Unspported vShield API version: " + version)
        {
            Version = version;
        }
    }

    public class VShieldInteractionException : VShieldException
    {
        /// <summary>
        /// This is the full reply whose body lacked the expected module or version data.
        /// </summary>
        public readonly RestResponse Response;

        public VShieldInteractionException(string msg, RestResponse response)
            : base(msg)
        {
            Response = response;
        }
    }

    public class VShieldRestException : VShieldException
    {
        public readonly RestResponse Response;

        /// <summary>
        /// For example, a reply that Execute rewrote to code 604 gives the message "[604]
        /// InvalidIpv4Address (details)".
        /// </summary>
        public VShieldRestException(RestResponse res)
            : base(string.Format("[{0}] {1}", res.resultCode, res.resultMessage))
        {
            Response = res;
        }
    }

    // http://pubs.vmware.com/vsm_50/topic/com.vmware.ICbase/PDF/vsm_50_administration_guide.pdf
    // p.57
    public class EndpointResult
    {
        /// <summary>
        /// The 6xx values come from the errorCode element that Execute reads from a 400 reply body.
        /// They are not HTTP statuses here.
        /// </summary>
        public enum Code
        {
            OK                                              = 200,
            CreatedSuccessfully                             = 201,

            BadRequest                                      = 400,
            Unauthorized                                    = 401,
            Forbidden                                       = 403,
            NotFound                                        = 404,

            UnrecognizedVendorId                            = 600,
            VendorIsAlreadyRegistered                       = 601,

            UnrecognizedSolutionId                          = 602,
            SolutionIsAlreadyRegistered                     = 603,

            InvalidIpv4Address                              = 604,
            InvalidPort                                     = 605,
            PortOutOfRange                                  = 606,

            UnrecognizedMoid                                = 607,
            LocationInformationIsAlreadySet                 = 608,
            LocationNotSet                                  = 609,

            SolutionStillRegistered                         = 612,
            SolutionInformationStillSet                     = 613,
            SolutionStillActivated                          = 614,

            SolutionNotActivated                            = 615,
            SolutionIsAlreadyActivated                      = 616,

            IpAndPortAlreadyInUse                           = 617,

            InternalError                                   = 620,
        }

        public static bool IsOk(int code)
        {
            // Integer division keeps the hundreds digit. 200 and 201 give 2 and count as ok. 404
            // gives 4 and 604 gives 6, so both are errors, and so are 199 and 300.
            return code / 100 == 2;
        }

        public static bool IsError(int code)
        {
            return !IsOk(code);
        }

        public static string ToString(int code)
        {
            // An int with no matching Code member still casts. Enum.ToString then returns the
            // number as text, so 611 gives "611".
            return ((Code)code).ToString();
        }
    }

    public class VShieldManagerClient
    {
        /// <summary>
        /// Vendor and Solution supply every id, title, description and location that the high-level
        /// methods send, so set them before calling those methods.
        /// </summary>
        public VendorInfo Vendor;
        public SolutionInfo Solution;

        /// <summary>
        /// Holds the host, port, credentials and timeout, and every request goes out through it in
        /// Execute.
        /// </summary>
        private RestClient client;

        public VShieldManagerClient(string host, ushort port, string login, string password)
        {
            // The credentials are set before the first request, which is the version query below.
            client = RestClient.CreateHttpsClient(host, port);
            client.Login = login;
            client.Password = password;

            Vendor = new VendorInfo();
            Solution = new SolutionInfo();

            // The constructor does network I/O. It throws VShieldRestException on a non-2xx reply
            // and VShieldInteractionException when the reply lacks the Endpoint module or its
            // version. It throws VShieldUnsupportedVersionException for any version other than
            // 2.0.
            var ver = Execute(RestRequest.Get("/api/versions"));

            if (EndpointResult.IsError(ver.resultCode))
            {
                throw new VShieldRestException(ver);
            }

            // Captures the attributes of the self-closing module element whose name starts with
            // Endpoint. For <module name="Endpoint" version="2.0"/>, group 1 is ' name="Endpoint"
            // version="2.0"', and the version may come before or after the name.
            var match = System.Text.RegularExpressions.Regex.Match(ver.data, "<module([^>]+?name=\"Endpoint[^>]+?)/>");

            if (!match.Success)
            {
                throw new VShieldInteractionException("Invalid vShield response", ver);
            }

            var epinfo = match.Groups[1].Value;

            match = System.Text.RegularExpressions.Regex.Match(epinfo, "version=\"([^\"]+)\"");

            if (!match.Success)
            {
                throw new VShieldInteractionException("Invalid vShield response", ver);
            }

            // This is an exact string comparison, so "2" or "2.0.1" are rejected too.
            if (match.Groups[1].Value != "2.0")
            {
                throw new VShieldUnsupportedVersionException(match.Groups[1].Value);
            }
        }

        /// <summary>
        /// Clone uses this constructor. It opens a separate RestClient with the same host, port and
        /// credentials and takes Vendor and Solution from the prototype. It does not repeat the
        /// version check, and Timeout is not copied.
        /// </summary>
        private VShieldManagerClient(VShieldManagerClient prototype)
        {
            if (prototype == null)
                throw new ArgumentNullException();

            client = RestClient.CreateHttpsClient(prototype.client.Host, prototype.client.Port);
            client.Login = prototype.client.Login;
            client.Password = prototype.client.Password;

            Vendor = prototype.Vendor;
            Solution = prototype.Solution;
        }

        public int Timeout
        {
            get { return client.Timeout; }
            set { client.Timeout = value; }
        }

        public string Login
        {
            get { return client.Login; }
            set { client.Login = value; }
        }

        public string Password
        {
            get { return client.Password; }
            set { client.Password = value; }
        }

        public string Host
        {
            get { return client.Host; }
        }

        public uint Port
        {
            get { return client.Port; }
        }

        public VShieldManagerClient Clone()
        {
            return new VShieldManagerClient(this);
        }

        public bool IsEndpointInstalled(string esxHostMoid)
        {
            RestResponse res = DoRequestEndpointStatus(esxHostMoid);

            // This check runs before CheckResult so that a 404 means "not installed" rather than
            // an exception. Any other error code still throws.
            if (res.resultCode == (int)EndpointResult.Code.NotFound)
            {
                // at least one host is not in vShield cluster
                return false;
            }

            CheckResult(res);

            // This is a plain substring search for the exact element text in the reply body, not
            // XML parsing.
            return res.data.IndexOf("<EpsecInstalled>true</EpsecInstalled>") > 0;
        }

        public bool IsVendorRegistered()
        {
            // Nothing is thrown here. A non-2xx reply, or a body without this vendor's id element,
            // both read as not registered.
            var res = DoRequestVendorRegistration(Vendor.Id);
            return             
                EndpointResult.IsOk(res.resultCode) &&
                res.data.IndexOf("<id>" + Vendor.Id + "</id>") > 0;
        }

        public void RegisterVendor()
        {
            var res = DoRegisterVendor(Vendor.Id, Vendor.Title, Vendor.Description);
            CheckResult(res);
        }

        public void UnregisterVendor()
        {
            var res = DoUnregisterVendor(Vendor.Id);
            CheckResult(res);
        }

        public bool IsSolutionRegistered()
        {
            // DoRegisterSolution sends Solution.Id as the altitude element, so that element is
            // what this searches the reply for.
            var res = DoRequestSolutionRegistration(Vendor.Id, Solution.Id);
            return 
                EndpointResult.IsOk(res.resultCode) &&
                res.data.IndexOf("<altitude>" + Solution.Id + "</altitude>") > 0;
        }

        public void RegisterSolution()
        {
            // Two requests run in order: first the solution, then its location from
            // Solution.Location. If the second one fails, the solution stays registered without a
            // location and the exception propagates.
            var res = DoRegisterSolution(Vendor.Id, Solution.Id, Solution.Title, Solution.Description);
            CheckResult(res);

            res = DoRegisterSolutionLocation(Vendor.Id, Solution.Id, Solution.Location.Address.ToString(), (ushort)Solution.Location.Port);
            CheckResult(res);
        }

        public void UnregisterSolution()
        {
            var res = DoUnregisterSolution(Vendor.Id, Solution.Id);
            CheckResult(res);
        }

        public System.Net.IPEndPoint GetRegisteredSolutionLocation()
        {
            var res = DoRequestSolutionLocation(Vendor.Id, Solution.Id);

            if (res.resultCode == (int)EndpointResult.Code.NotFound ||
                res.resultCode == (int)EndpointResult.Code.BadRequest)
            {
                // no info available
                return null;
            }

            // Callers must handle the null returned above; any other error code throws here.
            CheckResult(res);

            try
            {
                // A missing element leaves an empty group. Parse then throws, and the catch turns
                // that into the VShieldException below.
                var ip = System.Text.RegularExpressions.Regex.Match(res.data, "<ip>([^)]+?)</ip>").Groups[1].Value;
                var port = System.Text.RegularExpressions.Regex.Match(res.data, "<port>([0-9]+?)</port>").Groups[1].Value;

                return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), int.Parse(port));
            }
            catch (Exception)
            {
                // The parse exception itself is dropped, so only this message reaches the caller.
                throw new VShieldException("Invalid solution location");
            }
        }

        public void RegisterSolutionLocation()
        {
            // This sends the same location request as the second half of RegisterSolution, for a
            // solution that is already registered.
            var res = DoRegisterSolutionLocation(Vendor.Id, Solution.Id, Solution.Location.Address.ToString(), (ushort)Solution.Location.Port);
            CheckResult(res);
        }

        public void UnregisterSolutionLocation()
        {
            var res = DoUnregisterSolutionLocation(Vendor.Id, Solution.Id);
            CheckResult(res);
        }

        public bool IsSvmActivated(string svm_moid)
        {
            var act = DoRequestSvmActivation(Vendor.Id, Solution.Id, svm_moid);
            // As with the other Is* queries, an error reply reads as false instead of throwing.
            return EndpointResult.IsOk(act.resultCode) && act.data.IndexOf("<boolean>true</boolean>") > 0;
        }

        public void ActivateSvm(string moid)
        {
            var act = DoActivateSvm(Vendor.Id, Solution.Id, moid);
            // The reply body is logged before CheckResult, so it is recorded even when activation
            // fails.
            Program.Log.WriteMessage("Activate SVM answer: " + act.data, EVVIVO.ObleTro.Gui.Logging.TraceLevel.Debug);
            CheckResult(act);
        }

        public void DeactivateSvm(string moid)
        {
            var act = DoDeactivateSvm(Vendor.Id, Solution.Id, moid);
            CheckResult(act);
        }

        /// <summary>
        /// Each Do* method sends one request through Execute and returns the response unchecked.
        /// The caller decides how to treat its code.
        /// </summary>
        public RestResponse DoRequestEndpointStatus(string esxHostMoid)
        {
            // This call uses the 1.0 API path, unlike the 2.0 endpoint-security calls that follow.
            var req = RestRequest.Get("/api/1.0/vshield/" + esxHostMoid);
            return Execute(req);
        }

        public RestResponse DoRequestVendorRegistration(string vendor_id)
        {
            var req = RestRequest.Get("/api/2.0/endpointsecurity/registration/" + vendor_id);
            return Execute(req);
        }

        public RestResponse DoRegisterVendor(string vendor_id, string vendor_title, string vendor_description)
        {
            var req = RestRequest.Post("/api/2.0/endpointsecurity/registration");
            req.data =
                "<VendorInfo>" +
                "<id>" + vendor_id + "</id>" +
                "<title>" + vendor_title + "</title>" +
                "<description>" + vendor_description + "</description>" +
                "</VendorInfo>";
            return Execute(req);
        }

        public RestResponse DoUnregisterVendor(string vendor_id)
        {
            var req = RestRequest.Delete("/api/2.0/endpointsecurity/registration/" + vendor_id);
            return Execute(req);
        }

        public RestResponse DoRequestSolutionRegistration(string vendor_id, string solution_id)
        {
            var req = RestRequest.Get(
                "/api/2.0/endpointsecurity/registration/" + vendor_id +
                "/" + solution_id);
            return Execute(req);
        }

        public RestResponse DoRegisterSolution(string vendor_id, string solution_id, string solution_title, string solution_description)
        {
            var req = RestRequest.Post("/api/2.0/endpointsecurity/registration/" + vendor_id);
            req.data =
                "<SolutionInfo>" +
                "<altitude>" + solution_id + "</altitude>" +
                "<title>" + solution_title + "</title>" +
                "<description>" + solution_description + "</description>" +
                "</SolutionInfo>";
            return Execute(req);
        }

        public RestResponse DoUnregisterSolution(string vendor_id, string solution_id)
        {
            var req = RestRequest.Delete("/api/2.0/endpointsecurity/registration/" + vendor_id + "/" + solution_id);
            return Execute(req);
        }

        public RestResponse DoRequestSolutionLocation(string vendor_id, string solution_id)
        {
            var req = RestRequest.Get("/api/2.0/endpointsecurity/registration/" + vendor_id + "/" + solution_id + "/location");
            return Execute(req);
        }

        public RestResponse DoRegisterSolutionLocation(string vendor_id, string solution_id, string ip, ushort port)
        {
            var req = RestRequest.Post("/api/2.0/endpointsecurity/registration/" + vendor_id + "/" + solution_id + "/location");
            req.data =
                "<LocationInfo>" +
                "<ip>" + ip + "</ip>" +
                "<port>" + port + "</port>" +
                "</LocationInfo>";
            return Execute(req);
        }

        public RestResponse DoUnregisterSolutionLocation(string vendor_id, string solution_id)
        {
            var req = RestRequest.Delete("/api/2.0/endpointsecurity/registration/" + vendor_id + "/" + solution_id + "/location");
            return Execute(req);
        }

        public RestResponse DoRequestSvmActivation(string vendor_id, string solution_id, string svm_moid)
        {
            var req = RestRequest.Get(
                "/api/2.0/endpointsecurity/activation/" +
                vendor_id + "/" + solution_id +
                "/" + svm_moid);
            return Execute(req);
        }

        public RestResponse DoActivateSvm(string vendor_id, string solution_id, string svm_moid)
        {
            var req = RestRequest.Post("/api/2.0/endpointsecurity/activation/" + vendor_id + "/" + solution_id);
            req.data = "<ActivationInfo><moid>" + svm_moid + "</moid></ActivationInfo>";
            return Execute(req);
        }

        public RestResponse DoDeactivateSvm(string vendor_id, string solution_id, string svm_moid)
        {
            var req = RestRequest.Delete(
                "/api/2.0/endpointsecurity/activation/" +
                vendor_id + "/" + solution_id + "/" + svm_moid);
            return Execute(req);
        }

        private void CheckResult(RestResponse res)
        {
            // Any code whose hundreds digit is not 2 throws, and the whole response is kept on the
            // exception.
            if (EndpointResult.IsError(res.resultCode))
            {
                throw new VShieldRestException(res);
            }
        }

        private RestResponse Execute(RestRequest req)
        {
            var res = client.Execute(req);

            // Only a 400 is rewritten. Its errorCode and details elements become the new code and
            // message, and the original body is kept. For example, errorCode 601 with details X
            // gives code 601 and "VendorIsAlreadyRegistered (X)". A 400 body with no numeric
            // errorCode makes int.Parse throw out of Execute.
            if (res.resultCode == (int)EndpointResult.Code.BadRequest)
            {
                // interpret vShield EP API 2.0 error message

                var errorCode = int.Parse(System.Text.RegularExpressions.Regex.Match(res.data, "<errorCode>([0-9]+)</errorCode>").Groups[1].Value);
                // Without a details element the parentheses stay empty, giving for example
                // "InvalidPort ()".
                var result = EndpointResult.ToString(errorCode) + " (" + System.Text.RegularExpressions.Regex.Match(res.data, "<details>([^<]+)</details>").Groups[1].Value + ")";

                return new RestResponse(req, errorCode, result, res.data);
            }
            else
            {
                return res;
            }
        }
    }
}
