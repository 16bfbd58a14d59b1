using System.Xml;
using System.Xml.Serialization;

using System;
using System.IO;
using System.Text;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model;
using EVVIVO.ObleTro.Gui.VShieldApi;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    /// <summary>
    /// Простенький клиент к REST API продукта VMware vShield Edge с поддержкой Partner Service API
    /// </summary>
    public sealed class NetExtClient
    {
        /// <summary>
        /// Fixed endpoints of the Service Insertion API, given relative to the server root.
        /// Per-object URIs are built by the Build* methods below.
        /// </summary>
        const string GetVersionsUri = "/api/versions";
        const string CreateServiceManagerUri = "/api/2.0/si/servicemanager";
        const string CreateServiceUri = "/api/2.0/si/service";
        const string CreateServiceProfileUri = "/api/2.0/si/serviceprofile";

        const string ServicesUri = "/api/2.0/si/services";
        const string ServiceManagersUri = "/api/2.0/si/servicemanagers";
        const string ServiceProfilesUri = "/api/2.0/si/serviceprofiles";

        /// <summary>
        /// Every call goes through this one client, so the credentials given to the constructor
        /// apply to all requests.
        /// </summary>
        readonly SimpleRestClient _restClient;

        /// <summary>
        /// Конструктор, в котором конструируется клиент
        /// </summary>
        /// <param name="host">
        /// Адрес сервера, на котором запущен VShield Manager
        /// </param>
        /// <param name="port">
        /// Порт сервера, на котором запущен VShield Manager
        /// </param>
        /// <param name="userName">
        /// Имя пользователя на сервере
        /// </param>
        /// <param name="password">
        /// Пароль пользователя на сервере
        /// </param>
        public NetExtClient(string host, int port, string userName, string password)
        {
            Invariant.IsValidString(host, "host");
            // The port must fit 0..65535 (UInt16.MaxValue). Arguments are checked here, so a bad
            // value fails at construction and not on the first request.
            Invariant.IsTrue(port >= 0 && port <= UInt16.MaxValue, "port");
            Invariant.IsValidString(userName, "userName");
            Invariant.IsValidString(password, "password");

            _restClient = new SimpleRestClient(host, port, userName, password);
        }

        /// <summary>
        /// Метод, проверяющий поддотрживается ли NetWork Service Insertion
        /// </summary>
        public bool IsServiceInsertionSupported()
        {
            // The versions document lists the API modules the server exposes. Support depends only
            // on whether a matching module node is present.
            var xmlResponse = _restClient.ExecuteGetRequest(GetVersionsUri);
            var xmlDocument = new XmlDocument();
            // A null XmlResolver stops LoadXml from fetching external DTDs or entities that the
            // server response refers to.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xmlResponse);

            // The module must match name, baseUri and version exactly. A ServiceInsertion module
            // with any version other than 2.0 counts as unsupported.
            return xmlDocument.SelectSingleNode(GetServiceInsertionXPathQuery()) != null;
        }

        /// <summary>
        /// Метод, создающий ServiceManager
        /// </summary>
        /// <param name="serviceManager">
        /// Том самый ServiceManager
        /// </param>
        public string CreateServiceManager(ServiceManager serviceManager)
        {
            Invariant.IsNotNull(serviceManager, "serviceManager");
            // The response body is returned as text. PostRequestAndGetResponse fails on an empty
            // body even when the POST itself succeeded.
            return PostRequestAndGetResponse(CreateServiceManagerUri, serviceManager);
        }

        /// <summary>
        /// Метод, создающий Service
        /// </summary>
        /// <param name="service">
        /// Сервис, который будет создан
        /// </param>
        /// <returns>
        /// Возвращает id созданного сервиса
        /// </returns>
        public string CreateService(Service service)
        {
            Invariant.IsNotNull(service, "service");
            return PostRequestAndGetResponse(CreateServiceUri, service);
        }

        /// <summary>
        /// Метод, создающий VendorTemplate
        /// </summary>
        /// <param name="vendorTemplate">
        /// Сгенеренный VendorTemplate
        /// </param>
        /// <param name="serviceId">
        /// Id предварительно зарегистрированного сервиса
        /// </param>
        /// <returns>
        /// Возвращает id созданного Vendor Template
        /// </returns>
        public string CreateVendorTemplate(VendorTemplate vendorTemplate, string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            return PostRequestAndGetResponse(BuildVendorTemplateUri(serviceId), vendorTemplate);
        }

        /// <summary>
        /// Метод, создающий VersionedDeploymentSpec
        /// </summary>
        /// <param name="versionedDeploymentSpec">
        /// Сгенеренный VersionedDeploymentSpec
        /// </param>
        /// <param name="serviceId">
        /// Id предварительно зарегистрированного сервиса
        /// </param>
        /// <returns>
        /// Возвращает id созданного VersionedDeploymentSpec
        /// </returns>
        public string CreateVersionedDeploymentSpec(VersionedDeploymentSpec versionedDeploymentSpec, string serviceId)
        {
            Invariant.IsNotNull(versionedDeploymentSpec, "versionedDeploymentSpec");
            Invariant.IsValidString(serviceId, "serviceId");
            return PostRequestAndGetResponse(BuildVersionedDeploymentSpecUri(serviceId), versionedDeploymentSpec);
        }

        /// <summary>
        /// Метод, создающий Profile
        /// </summary>
        /// <param name="serviceProfile">
        /// Созданный Profile
        /// </param>
        /// <returns>
        /// Возвращает id созданного Profile
        /// </returns>
        public string CreateServiceProfile(ServiceProfile serviceProfile)
        {
            Invariant.IsNotNull(serviceProfile, "serviceProfile");
            return PostRequestAndGetResponse(CreateServiceProfileUri, serviceProfile);
        }

        /// <summary>
        /// Метод, устанавливающий Service
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void InstallService(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            // Action calls send a POST with no body, and the action goes in the query string. For
            // example, service "s-1" with "install" gives
            // /api/2.0/si/service/s-1/config?action=install.
            PostRequest(BuildServiceActionUri(serviceId, "install"), null);
        }

        /// <summary>
        /// Метод, удаляющий Service
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void UninstallService(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            PostRequest(BuildServiceActionUri(serviceId, "uninstall"), null);
        }

        /// <summary>
        /// Метод, включений Service
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void EnableService(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            PostRequest(BuildServiceActionUri(serviceId, "enable"), null);
        }

        /// <summary>
        /// Метод, выключающий Service
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void DisableService(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            PostRequest(BuildServiceActionUri(serviceId, "disable"), null);
        }

        /// <summary>
        /// Метод, обновляющий порядок в сервиса
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void UpdateService(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            PostRequest(BuildServiceActionUri(serviceId, "update"), null);
        }

        /// <summary>
        /// Метод, обновляющий порядок в профиле
        /// </summary>
        /// <param name="serviceProfileBinding">
        /// Сгенеренный ServiceProfileBinding, привязанный к сервису
        /// </param>
        /// <param name="serviceProfileId">
        /// Id созданного Profile
        /// </param>
        public void UpdateServiceProfileBinding(ServiceProfileBinding serviceProfileBinding, string serviceProfileId)
        {
            Invariant.IsNotNull(serviceProfileBinding, "serviceProfileBinding");
            Invariant.IsValidString(serviceProfileId, "serviceProfileId");
            // The binding is replaced with PUT at the profile's binding URI, not created with
            // POST.
            PutRequest(BuildServiceProfileBindingUri(serviceProfileId), serviceProfileBinding);
        }

        /// <summary>
        /// Метод, обновляющий DeplFoymentSpec из профиля
        /// </summary>
        /// <param name="versionedDeploymentSpec">
        /// Сгенеренный DeploymentSpec
        /// </param>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        /// <param name="versionedDeploymentSpecId">
        /// Id созданного VersionedDeploymentSpec
        /// </param>
        public void UpdateVersionedDeploymentSpec(VersionedDeploymentSpec versionedDeploymentSpec, string serviceId, string versionedDeploymentSpecId)
        {
            Invariant.IsNotNull(versionedDeploymentSpec, "versionedDeploymentSpec");
            Invariant.IsValidString(serviceId, "serviceId");
            // The PUT targets the spec's own URI, so the id names the object being replaced.
            PutRequest(BuildVersionedDeploymentSpecUri(serviceId, versionedDeploymentSpecId), versionedDeploymentSpec);
        }

        /// <summary>
        /// Метод, обновляющий DeploymentScope из профиля
        /// </summary>
        /// <param name="deploymentScope">
        /// Сгенеренный DeploymentScope
        /// </param>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void UpdateDeploymentScope(DeploymentScope deploymentScope, string serviceId)
        {
            Invariant.IsNotNull(deploymentScope, "deploymentScope");
            Invariant.IsValidString(serviceId, "serviceId");
            PutRequest(BuildDeploymentScopeUri(serviceId), deploymentScope);
        }

        /// <summary>
        /// Метод, получающий информацию обо всех ServinceManager 
        /// </summary>
        /// <returns>
        /// Все ServiceManager'ы в распарсенном виде
        /// </returns>
        public ServiceManagers GetAllServiceManagers()
        {
            // The GET reply is deserialized into the list type. Server errors surface as
            // NetExtException when they can be parsed.
            return GetRequest<ServiceManagers>(ServiceManagersUri);
        }

        /// <summary>
        /// Метод, получающий информацию обо всех Service 
        /// </summary>
        /// <returns>
        /// Все Service'ы в распарсенном виде
        /// </returns>
        public Services GetAllServices()
        {
            return GetRequest<Services>(ServicesUri);
        }

        /// <summary>
        /// Метод, получающий информацию обо всех Service Profile
        /// </summary>
        /// <returns>
        /// Все ServiceProfile'ы в распарсенном виде
        /// </returns>
        public ServiceProfiles GetAllServiceProfiles()
        {
            return GetRequest<ServiceProfiles>(ServiceProfilesUri);
        }

        /// <summary>
        /// Метод, получающий информацию об определенном сервисе 
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public ServiceDeploymentSpec GetServiceDeploymentSpec(string serviceId)
        {
            return GetRequest<ServiceDeploymentSpec>(BuildServiceDeploymentSpecUri(serviceId));
        }

        /// <summary>
        /// Метод, удаляющий VersionedDeploymentSpec
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        /// <param name="versionedDeploymentSpecId">
        /// Id созданного VersionedDeploymentSpec
        /// </param>
        public void DeleteVersionedDeploymentSpec(string serviceId, string versionedDeploymentSpecId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            Invariant.IsValidString(versionedDeploymentSpecId, "versionedDeploymentSpecId");
            DeleteRequest(BuildVersionedDeploymentSpecUri(serviceId, versionedDeploymentSpecId));
        }

        /// <summary>
        /// Метод, удаляющий Profile
        /// </summary>
        /// <param name="serviceProfileId">
        /// Id созданного Profile
        /// </param>
        public void DeleteServiceProfile(string serviceProfileId)
        {
            Invariant.IsValidString(serviceProfileId, "serviceProfileId");
            DeleteRequest(BuildServiceProfileUri(serviceProfileId));
        }

        /// <summary>
        /// Метод, удаляющий VendorTemplate
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        /// <param name="vendorTemplateId">
        /// Id созданного VendorTemplate
        /// </param>
        public void DeleteVendorTemplate(string serviceId, string vendorTemplateId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            Invariant.IsValidString(vendorTemplateId, "vendorTemplateId");
            DeleteRequest(BuildVendorTemplateUri(serviceId, vendorTemplateId));
        }

        /// <summary>
        /// Метод, удаляющий Service
        /// </summary>
        /// <param name="serviceId">
        /// Id созданного Service
        /// </param>
        public void DeleteService(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            DeleteRequest(BuildServiceUri(serviceId));
        }

        /// <summary>
        /// Метод, удаляющий ServiceManager
        /// </summary>
        /// <param name="serviceManagerId">
        /// Id созданного ServiceManager
        /// </param>
        public void DeleteServiceManager(string serviceManagerId)
        {
            Invariant.IsValidString(serviceManagerId, "serviceManagerId");
            DeleteRequest(BuildServiceManagerUri(serviceManagerId));
        }

        #region Common methods
        /// <summary>
        /// Used by the create calls, which need the server's reply. An empty reply fails the
        /// invariant rather than returning an empty id.
        /// </summary>
        string PostRequestAndGetResponse(string uri, object dataObject)
        {
            var response = PostRequestImpl(uri, dataObject);
            Invariant.IsValidString(response, "response");

            return response;
        }

        /// <summary>
        /// Turns a transport error into a NetExtException when it parses as one, so callers see the
        /// server's own error. Otherwise the original exception is thrown again.
        /// </summary>
        Exception ConvertRestException(SimpleRestException err)
        {
            NetExtException ex;
            if (NetExtException.TryParse(err, out ex))
            {
                return ex;
            }

            return err;
        }

        /// <summary>
        /// Used by the action calls, whose reply body is ignored.
        /// </summary>
        void PostRequest(string uri, object dataObject)
        {
            PostRequestImpl(uri, dataObject);
        }

        string PostRequestImpl(string uri, object dataObject)
        {
            try
            {
                // A null object sends no body at all, which the action URIs rely on.
                var xml = dataObject != null ? Serialize(dataObject) : null;
                return _restClient.ExecutePostRequest(uri, xml);
            }
            catch (SimpleRestException err)
            {
                throw ConvertRestException(err);
            }
        }

        void PutRequest(string uri, object dataObject)
        {
            try
            {
                var xml = dataObject != null ? Serialize(dataObject) : null;
                _restClient.ExecutePutRequest(uri, xml);
            }
            catch (SimpleRestException err)
            {
                throw ConvertRestException(err);
            }
        }

        /// <summary>
        /// Only SimpleRestException is converted. Failures from the emptiness check or from
        /// deserializing pass through as they are.
        /// </summary>
        T GetRequest <T>(string uri)
        {
            try
            {
                var xmlResponse = _restClient.ExecuteGetRequest(uri);
                // An empty body fails here as an invariant instead of inside XmlSerializer.
                Invariant.IsValidString(xmlResponse, "xmlResponse");
                return Deserialize<T>(xmlResponse);
            }
            catch (SimpleRestException err)
            {
                throw ConvertRestException(err);
            }
        }

        void DeleteRequest(string uri)
        {
            try
            {
                _restClient.ExecuteDeleteRequest(uri);
            }
            catch (SimpleRestException err)
            {
                throw ConvertRestException(err);
            }
        }

        static String Serialize(object dataObject)
        {
            // The serializer is built from the runtime type, so the root element name and layout
            // come from the object's own XmlRoot and XmlElement attributes.
            var serializer = new XmlSerializer(dataObject.GetType());
            // An empty prefix and namespace stop the serializer from adding xsi and xsd namespace
            // declarations to the root element.
            var namespaces = new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, string.Empty) });

            var sb = new StringBuilder();
            // On a StringBuilder, the declaration would name utf-16 as the encoding. Omitting it
            // leaves the body encoding to the HTTP layer.
            using (XmlWriter xw = XmlWriter.Create(sb, new XmlWriterSettings {OmitXmlDeclaration = true}))
            {
                serializer.Serialize(xw, dataObject, namespaces);
            }

            return sb.ToString();
        }

        static T Deserialize<T>(String xml)
        {
            // T must carry an XmlRoot matching the response root, for example ServiceProfiles for
            // serviceProfiles. A mismatch makes Deserialize throw InvalidOperationException.
            var serializer = new XmlSerializer(typeof(T));

            using (var sr = new StringReader(xml))
            {
                using (XmlReader xr = XmlReader.Create(sr))
                {
                    return (T)serializer.Deserialize(xr);
                }
            }
        }
        #endregion

        #region Build Uri methods

        /// <summary>
        /// Ids are inserted as they are, so each must be a plain path segment.
        /// </summary>
        static string BuildVersionedDeploymentSpecUri(string serviceId)
        {
            return string.Format("/api/2.0/si/service/{0}/servicedeploymentspec/versioneddeploymentspec", serviceId);
        }

        static string BuildVersionedDeploymentSpecUri(string serviceId, string versionedDeploymentSpecId)
        {
            return string.Format("/api/2.0/si/service/{0}/servicedeploymentspec/versioneddeploymentspec/{1}", serviceId, versionedDeploymentSpecId);
        }

        static string BuildDeploymentScopeUri(string serviceId)
        {
            return string.Format("/api/2.0/si/service/{0}/servicedeploymentspec/deploymentscope", serviceId);
        }

        /// <summary>
        /// The action lands in the query string, after the config path segment.
        /// </summary>
        static string BuildServiceActionUri(string serviceId, string action)
        {
            return string.Format("/api/2.0/si/service/{0}/config?action={1}", serviceId, action);
        }

        static string BuildVendorTemplateUri(string serviceId)
        {
            return string.Format("/api/2.0/si/service/{0}/vendortemplate", serviceId);
        }

        static string BuildVendorTemplateUri(string serviceId, string vendorTemplateId)
        {
            return string.Format("/api/2.0/si/service/{0}/vendortemplate/{1}", serviceId, vendorTemplateId);
        }

        static string BuildServiceProfileBindingUri(string serviceProfileId)
        {
            return string.Format("/api/2.0/si/serviceprofile/{0}/binding", serviceProfileId);
        }

        static string BuildServiceDeploymentSpecUri(string serviceId)
        {
            return string.Format("/api/2.0/si/service/{0}/servicedeploymentspec", serviceId);
        }

        /// <summary>
        /// This and BuildServiceUri are the only builders that check their id themselves.
        /// </summary>
        static string BuildServiceProfileUri(string serviceProfileId)
        {
            Invariant.IsValidString(serviceProfileId, "serviceProfileId");
            return string.Format("/api/2.0/si/serviceprofile/{0}", serviceProfileId);
        }

        static string BuildServiceUri(string serviceId)
        {
            Invariant.IsValidString(serviceId, "serviceId");
            return string.Format("/api/2.0/si/service/{0}", serviceId);
        }

        static string BuildServiceManagerUri(string serviceManagerId)
        {
            return string.Format("/api/2.0/si/servicemanager/{0}", serviceManagerId);
        }

        static string GetServiceInsertionXPathQuery()
        {
            var moduleName = "ServiceInsertion";
            var xpathPattern = "//versions/version/module[@name='{0}' and @baseUri='{1}' and @version='{2}']";
            return string.Format(xpathPattern, moduleName, "/api/2.0/si", "2.0");
        }
        #endregion
    }
}
