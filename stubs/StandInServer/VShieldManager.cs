// Stands in for the vShield Manager: its Endpoint partner API (vendor, solution and location
// registration, SVM activation, the hosts' Endpoint status) and its Service Insertion API (service
// managers, services, vendor templates, deployment specs, profiles and the service's config
// actions), for the one account of its settings (Basic on every request). Its state is vshield.xml
// beside the inventory, read for every request and written after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandInServer
{
    sealed class VShieldManager
    {
        /// <summary>
        /// The versions answer lists only the Service Insertion and Endpoint modules, while a real
        /// vShield Manager also lists its other API modules.
        /// </summary>
        private const string Versions = "<versions><version value=\"2.0\"><module name=\"ServiceInsertion\" baseUri=\"/api/2.0/si\" version=\"2.0\"/>"
            + "<module name=\"Endpoint\" baseUri=\"/api/2.0/endpointsecurity\" version=\"2.0\"/></version></versions>";
        private const string Ep = "/api/2.0/endpointsecurity/";
        private const string Si = "/api/2.0/si/";
        private readonly object _lock = new object();
        private readonly string _inventory;
        private readonly string _stateFile;
        private readonly string _login;
        private readonly string _password;
        private readonly string[] _hostVersions;

        /// <param name="hostVersions">The host versions a deployment spec may name; empty: any.</param>
        public VShieldManager(string inventory, string login, string password, string[] hostVersions)
        {
            _inventory = inventory;
            _stateFile = Path.Combine(Path.GetDirectoryName(inventory), "vshield.xml");
            _login = login;
            _password = password;
            _hostVersions = hostVersions.Select(v => v.Trim()).ToArray();
        }

        public HttpResponse Handle(HttpRequest request)
        {
            if (request.Path == "/")
            {
                return new HttpResponse(200, "text/plain", "vShield Manager stand-in\n");
            }
            // The only credentials accepted are the single login and password from the settings,
            // which must come as Basic on every request; a real vShield Manager checks them
            // against its own user accounts.
            if (!request.Authorized(_login, _password))
            {
                return new HttpResponse(401, "text/plain", "Unauthorized\n");
            }
            var call = new Call { Method = request.Method, Path = Regex.Replace(request.Path, "^//", "/"), Query = request.Query, Body = request.ReadText() };
            lock (_lock)
            {
                var state = File.Exists(_stateFile) ? XDocument.Load(_stateFile).Root : new XElement("vshield");
                var before = state.ToString();
                var response = Endpoint(call, state) ?? ServiceInsertion(call, state) ?? new HttpResponse(404, "text/plain", "Not found\n");
                if (state.ToString() != before || !File.Exists(_stateFile))
                {
                    // Replaced whole, so that a reader never sees half a file.
                    var temp = _stateFile + ".tmp";
                    state.Save(temp);
                    if (File.Exists(_stateFile))
                    {
                        File.Replace(temp, _stateFile, null);
                    }
                    else
                    {
                        File.Move(temp, _stateFile);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// The Endpoint API. State: VendorInfo, SolutionInfo, LocationInfo and ActivationInfo elements
        /// as the API shows them, keyed by the attributes vendor and solution.
        /// </summary>
        private HttpResponse Endpoint(Call c, XElement s)
        {
            if (c.Is("GET", "/api/versions"))
            {
                return Xml(Versions);
            }
            if (c.Is("GET", "/api/1.0/vshield/{}"))
            {
                // A host id found in the inventory always gets EpsecInstalled true, and any other
                // id gets 404. A real vShield Manager reports whether the Endpoint module is
                // actually installed on that host.
                return XDocument.Load(_inventory).Descendants("host").Any(h => (string)h.Attribute("id") == c.Args[0])
                    ? Xml(new XElement("vshieldConfiguration", new XElement("hostId", c.Args[0]), new XElement("EpsecInstalled", "true")))
                    : new HttpResponse(404, "text/plain", "No host " + c.Args[0] + "\n");
            }
            if (c.Is("POST", Ep + "registration"))
            {
                var id = c.Field("id");
                if (Of(s, "VendorInfo", id).Any())
                {
                    return EpError(601, "Vendor " + id + " is already registered");
                }
                s.Add(Keyed("VendorInfo", id, null, c.Fields("id", "title", "description")));
                return Ok();
            }
            if (!c.Is(c.Method, Ep + "(?:registration|activation)/{}(?:/.*)?"))
            {
                return null;
            }
            var vendor = c.Args[0];
            if (!Of(s, "VendorInfo", vendor).Any())
            {
                return EpError(600, "Vendor " + vendor + " is not registered");
            }
            if (c.Is("GET", Ep + "registration/{}"))
            {
                return Xml(Of(s, "VendorInfo", vendor).First());
            }
            if (c.Is("DELETE", Ep + "registration/{}"))
            {
                if (Of(s, "SolutionInfo", vendor).Any())
                {
                    return EpError(612, "Vendor " + vendor + " still has solutions");
                }
                Of(s, "VendorInfo", vendor).Remove();
                return Ok();
            }
            if (c.Is("POST", Ep + "registration/{}"))
            {
                var id = c.Field("altitude");
                if (Of(s, "SolutionInfo", vendor, id).Any())
                {
                    return EpError(603, "Solution " + id + " is already registered");
                }
                s.Add(Keyed("SolutionInfo", vendor, id, c.Fields("altitude", "title", "description")));
                return Ok();
            }
            if (!c.Is(c.Method, Ep + "\\w+/{}/{}(?:/.*)?"))
            {
                return null;
            }
            var solution = c.Args[1];
            // The program names the solution of its activations by two ids (the Deploy and Update steps
            // by a redacted placeholder, the removal step by VShieldConfig.Altitude), so an activation
            // call takes any solution of the vendor.
            var key = c.Path.StartsWith(Ep + "activation/") ? null : solution;
            var solutionInfo = Of(s, "SolutionInfo", vendor, key);
            if (!solutionInfo.Any())
            {
                return EpError(602, "Solution " + solution + " is not registered");
            }
            var location = Of(s, "LocationInfo", vendor, solution);
            var activations = Of(s, "ActivationInfo", vendor, key);
            if (c.Is("GET", Ep + "registration/{}/{}"))
            {
                return Xml(solutionInfo.First());
            }
            if (c.Is("DELETE", Ep + "registration/{}/{}"))
            {
                if (activations.Any())
                {
                    return EpError(614, "Solution " + solution + " is still activated on SVMs");
                }
                if (location.Any())
                {
                    return EpError(613, "Solution " + solution + " still has its location");
                }
                solutionInfo.Remove();
                return Ok();
            }
            if (c.Is("GET", Ep + "registration/{}/{}/location"))
            {
                return location.Any() ? Xml(location.First()) : EpError(609, "No location for solution " + solution);
            }
            if (c.Is("POST", Ep + "registration/{}/{}/location"))
            {
                var ip = c.Field("ip");
                var port = c.Field("port");
                if (location.Any())
                {
                    return EpError(608, "Solution " + solution + " already has its location");
                }
                if (s.Elements("LocationInfo").Any(l => (string)l.Element("ip") == ip && (string)l.Element("port") == port))
                {
                    return EpError(617, ip + ":" + port + " is used by another solution");
                }
                s.Add(Keyed("LocationInfo", vendor, solution, c.Fields("ip", "port")));
                return Ok();
            }
            if (c.Is("DELETE", Ep + "registration/{}/{}/location"))
            {
                if (!location.Any())
                {
                    return EpError(609, "No location for solution " + solution);
                }
                location.Remove();
                return Ok();
            }
            if (c.Is("POST", Ep + "activation/{}/{}"))
            {
                var moid = c.Field("moid");
                if (!XDocument.Load(_inventory).Descendants("vm").Any(vm => (string)vm.Attribute("id") == moid))
                {
                    return EpError(607, "No virtual machine " + moid);
                }
                if (activations.Any(a => (string)a.Element("moid") == moid))
                {
                    return EpError(616, "Solution " + solution + " is already activated on " + moid);
                }
                s.Add(Keyed("ActivationInfo", vendor, solution, c.Fields("moid")));
                return Ok();
            }
            if (c.Is("GET", Ep + "activation/{}/{}/{}"))
            {
                return Xml(new XElement("boolean", activations.Any(a => (string)a.Element("moid") == c.Args[2]) ? "true" : "false"));
            }
            if (c.Is("DELETE", Ep + "activation/{}/{}/{}"))
            {
                var activation = activations.Where(a => (string)a.Element("moid") == c.Args[2]);
                if (!activation.Any())
                {
                    return EpError(615, "Solution " + solution + " is not activated on " + c.Args[2]);
                }
                activation.Remove();
                return Ok();
            }
            return null;
        }

        /// <summary>
        /// The Service Insertion API. State: serviceManagers, services (with the attributes installed
        /// and enabled), serviceProfiles, and a serviceDeploymentSpec per service (attribute service),
        /// in the shapes the API shows; every object gets the id "kind-N".
        /// </summary>
        private HttpResponse ServiceInsertion(Call c, XElement s)
        {
            if (!c.Path.StartsWith(Si))
            {
                return null;
            }
            var managers = Section(s, "serviceManagers");
            var services = Section(s, "services");
            var profiles = Section(s, "serviceProfiles");
            var specs = Section(s, "serviceDeploymentSpecs");
            if (c.Is("GET", Si + "servicemanagers"))
            {
                return Xml(managers);
            }
            if (c.Is("GET", Si + "services"))
            {
                return Xml(services);
            }
            if (c.Is("GET", Si + "serviceprofiles"))
            {
                return Xml(profiles);
            }
            if (c.Is("POST", Si + "servicemanager"))
            {
                return Create(s, managers, c.Xml(), "objectId", "servicemanager");
            }
            if (c.Is("DELETE", Si + "servicemanager/{}"))
            {
                return Delete(ById(managers, "objectId", c.Args[0]), "service manager");
            }
            if (c.Is("POST", Si + "service"))
            {
                var service = c.Xml();
                var manager = (string)service.Element("serviceManager")?.Element("objectId");
                if (ById(managers, "objectId", manager) == null)
                {
                    return SiError(404, "No service manager " + manager);
                }
                service.SetElementValue("vendorTemplates", "");
                service.SetAttributeValue("installed", false);
                service.SetAttributeValue("enabled", false);
                var response = Create(s, services, service, "objectId", "service");
                specs.Add(new XElement("serviceDeploymentSpec", new XAttribute("service", (string)service.Element("objectId")),
                    new XElement("deploymentScope"), new XElement("versionedSpecs")));
                return response;
            }
            if (c.Is("POST", Si + "serviceprofile"))
            {
                var profile = c.Xml();
                var service = (string)profile.Element("service")?.Element("objectId");
                if (ById(services, "objectId", service) == null)
                {
                    return SiError(404, "No service " + service);
                }
                if (profile.Element("serviceProfileBinding") == null)
                {
                    profile.Add(new XElement("serviceProfileBinding", new XElement("distributedVirtualPortGroups")));
                }
                return Create(s, profiles, profile, "objectId", "serviceprofile");
            }
            if (c.Is(c.Method, Si + "serviceprofile/{}(?:/.*)?"))
            {
                var profile = ById(profiles, "objectId", c.Args[0]);
                if (profile == null)
                {
                    return SiError(404, "No service profile " + c.Args[0]);
                }
                if (c.Is("PUT", Si + "serviceprofile/{}/binding"))
                {
                    profile.SetElementValue("serviceProfileBinding", null);
                    profile.Add(c.Xml());
                    return Ok();
                }
                if (c.Is("DELETE", Si + "serviceprofile/{}"))
                {
                    profile.Remove();
                    return Ok();
                }
                return null;
            }
            if (!c.Is(c.Method, Si + "service/{}(?:/.*)?"))
            {
                return null;
            }
            var id = c.Args[0];
            var svc = ById(services, "objectId", id);
            if (svc == null)
            {
                return SiError(404, "No service " + id);
            }
            var spec = specs.Elements().First(e => (string)e.Attribute("service") == id);
            var versioned = spec.Element("versionedSpecs");
            if (c.Is("DELETE", Si + "service/{}"))
            {
                svc.Remove();
                spec.Remove();
                return Ok();
            }
            if (c.Is("POST", Si + "service/{}/vendortemplate"))
            {
                return Create(s, svc.Element("vendorTemplates"), c.Xml(), "id", "vendortemplate");
            }
            if (c.Is("DELETE", Si + "service/{}/vendortemplate/{}"))
            {
                return Delete(ById(svc.Element("vendorTemplates"), "id", c.Args[1]), "vendor template");
            }
            if (c.Is("GET", Si + "service/{}/servicedeploymentspec"))
            {
                return Xml(spec);
            }
            if (c.Is("PUT", Si + "service/{}/servicedeploymentspec/deploymentscope"))
            {
                spec.Element("deploymentScope").ReplaceNodes(c.Xml().Elements("string"));
                return Ok();
            }
            if (c.Is("POST", Si + "service/{}/servicedeploymentspec/versioneddeploymentspec"))
            {
                return Create(s, versioned, c.Xml(), "id", "versioneddeploymentspec");
            }
            if (c.Is("PUT", Si + "service/{}/servicedeploymentspec/versioneddeploymentspec/{}"))
            {
                var old = ById(versioned, "id", c.Args[1]);
                if (old == null)
                {
                    return SiError(404, "No versioned deployment spec " + c.Args[1]);
                }
                var updated = c.Xml();
                updated.SetElementValue("id", c.Args[1]);
                old.ReplaceWith(updated);
                return Ok();
            }
            if (c.Is("DELETE", Si + "service/{}/servicedeploymentspec/versioneddeploymentspec/{}"))
            {
                return Delete(ById(versioned, "id", c.Args[1]), "versioned deployment spec");
            }
            if (c.Is("POST", Si + "service/{}/config"))
            {
                var action = Regex.Match(c.Query, "(?:^|&)action=([^&]*)").Groups[1].Value;
                if (action == "install" || action == "update")
                {
                    var unsupported = versioned.Elements().Select(v => (string)v.Element("hostVersion"))
                        .Where(v => _hostVersions.Length > 0 && !_hostVersions.Contains(v)).ToArray();
                    if (unsupported.Any())
                    {
                        return SiError(400, "Host version " + string.Join(", ", unsupported) + " is not supported", 1802);
                    }
                }
                switch (action)
                {
                    case "install":
                    case "uninstall":
                        svc.SetAttributeValue("installed", action == "install");
                        svc.SetAttributeValue("enabled", action == "install");
                        return Ok();
                    case "enable":
                    case "disable":
                        svc.SetAttributeValue("enabled", action == "enable");
                        return Ok();
                    case "update":
                        svc.SetAttributeValue("updates", (int?)svc.Attribute("updates") + 1 ?? 1);
                        return Ok();
                }
                return SiError(400, "Unknown action " + action);
            }
            return null;
        }

        private static XElement Section(XElement state, string name)
        {
            var section = state.Element(name);
            if (section == null)
            {
                state.Add(section = new XElement(name));
            }
            return section;
        }

        private static XElement ById(XElement list, string idElement, string id)
        {
            return list.Elements().FirstOrDefault(e => (string)e.Element(idElement) == id);
        }

        /// <summary>Gives the item the next id, adds it to the list and answers the id.</summary>
        private static HttpResponse Create(XElement state, XElement list, XElement item, string idElement, string kind)
        {
            var next = ((int?)state.Attribute("lastId") ?? 0) + 1;
            state.SetAttributeValue("lastId", next);
            item.SetElementValue(idElement, kind + "-" + next);
            list.Add(item);
            return new HttpResponse(201, "text/plain; charset=utf-8", kind + "-" + next);
        }

        private static HttpResponse Delete(XElement item, string kind)
        {
            if (item == null)
            {
                return SiError(404, "No such " + kind);
            }
            item.Remove();
            return Ok();
        }

        private static IEnumerable<XElement> Of(XElement state, string name, string vendor, string solution = null)
        {
            return state.Elements(name).Where(e => (string)e.Attribute("vendor") == vendor && (solution == null || (string)e.Attribute("solution") == solution));
        }

        private static XElement Keyed(string name, string vendor, string solution, object[] fields)
        {
            return new XElement(name, new XAttribute("vendor", vendor), solution == null ? null : new XAttribute("solution", solution), fields);
        }

        /// <summary>
        /// A success with a body: the Endpoint client never closes a response it does not read, and
        /// under Mono the third request after two such responses waits for ever for a connection.
        /// </summary>
        private static HttpResponse Ok()
        {
            return new HttpResponse(200, "text/plain", "OK\n");
        }

        /// <summary>The element as the API shows it: without the stand-in's own attributes.</summary>
        private static HttpResponse Xml(XElement element)
        {
            var shown = new XElement(element);
            shown.DescendantsAndSelf().Attributes().Remove();
            return Xml(shown.ToString(SaveOptions.DisableFormatting));
        }

        private static HttpResponse Xml(string xml)
        {
            return new HttpResponse(200, "application/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + xml);
        }

        private static HttpResponse EpError(int code, string details)
        {
            return new HttpResponse(400, "application/xml; charset=utf-8",
                new XElement("error", new XElement("errorCode", code), new XElement("details", details)).ToString(SaveOptions.DisableFormatting));
        }

        private static HttpResponse SiError(int status, string details, int code = 100)
        {
            return new HttpResponse(status, "application/xml; charset=utf-8", new XElement("error", new XElement("errorCode", code),
                new XElement("details", details), new XElement("moduleName", "vShield Service Insertion")).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>One request: method, path (with the Endpoint client's leading "//" made "/"), query and body.</summary>
        private sealed class Call
        {
            public string Method;
            public string Path;
            public string Query;
            public string Body;
            /// <summary>The path segments of the last pattern that matched.</summary>
            public string[] Args;

            /// <summary>Whether the request has this method and a path that matches the pattern, where {} is one segment.</summary>
            public bool Is(string method, string pattern)
            {
                var match = Regex.Match(Path, "^" + pattern.Replace("{}", "([^/]+)") + "$");
                if (match.Success)
                {
                    Args = match.Groups.Cast<Group>().Skip(1).Select(g => Uri.UnescapeDataString(g.Value)).ToArray();
                }
                return Method == method && match.Success;
            }

            /// <summary>The text of an element of the Endpoint client's body, which it builds without escaping.</summary>
            public string Field(string name)
            {
                return Regex.Match(Body, "<" + name + ">(.*?)</" + name + ">", RegexOptions.Singleline).Groups[1].Value;
            }

            public object[] Fields(params string[] names)
            {
                return names.Select(n => new XElement(n, Field(n))).ToArray<object>();
            }

            /// <summary>The Service Insertion client's body.</summary>
            public XElement Xml()
            {
                return XElement.Parse(Body);
            }
        }
    }
}
