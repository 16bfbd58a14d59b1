/*
 * Helpers for a server that lists vCenter infrastructures. They parse a free-form address into
 * scheme, host and port, and rebuild it as host[:port] or as an https URI with a default port.
 * They also check over HTTP that the server answers and lists a given vCenter. Every failure of
 * that check surfaces as a VimsConnectException, with a message that separates connection
 * failures, unexpected replies, rejected credentials and an unknown vCenter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;
using EVVIVO.ObleTro.Gui.WizardSteps.Removal;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;
using EVVIVO.ObleTro.HostsSecurity;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    /// <summary>
    /// The single exception type thrown by CheckVimsConnection; the inner exception, when present,
    /// holds the original error.
    /// </summary>
    public class VimsConnectException : Exception
    {
        public VimsConnectException(string message)
            : base(message)
        {
        }

        public VimsConnectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
    
    /// <summary>
    /// Предоставляет некоторые полезные методы работы с vCenter.
    /// </summary>
    public static class VimsUtils
    {

        /// <summary>
        /// Port used by AddressToHttpsUri when the address gives none.
        /// </summary>
        public static int defaultVimsPort = 7271;

        private static void ParseAddress(
            string inputAddress,
            ref string schema, ref string host, ref int? port)
        {
            var regex =
                new System.Text.RegularExpressions.Regex(
                    @"^(?<address>(?:(?<schema>(?:[\w]+))://)?" +
                    @"(?<host>(?:[\w\.-]+))" +
                    @"(?::(?<port>\d+))?.*)$",
                    System.Text.RegularExpressions.RegexOptions.Compiled);
            // Surrounding whitespace is trimmed first. A null address throws here, and input with
            // no host at the start, such as "/x" or empty text, fails the match.
            var m = regex.Match(inputAddress.Trim());
            if (!m.Success)
                throw new UriFormatException("Wrong address: " + inputAddress);
            var schemaGrp = m.Groups["schema"];
            if (schemaGrp != null && schemaGrp.Length > 0)
                schema = schemaGrp.Value;
            var hostGrp = m.Groups["host"];
            if (hostGrp != null && hostGrp.Length > 0) 
                host = hostGrp.Value;
            var portGrp = m.Groups["port"];
            if (portGrp != null && portGrp.Length > 0)
                port = int.Parse(portGrp.Value);
        }

        public static string ConstructAddressString(string address)
        {
            string schema = string.Empty, host = string.Empty;
            int? port = null;
            ParseAddress(address, ref schema, ref host, ref port);
            return port.HasValue ? 
                host + ":" + port.Value 
                : host;
        }

        public static Uri AddressToHttpsUri(string address)
        {
            string schema = string.Empty, host = string.Empty;
            int? port = null;
            ParseAddress(address, ref schema, ref host, ref port);
            return new UriBuilder(
                string.IsNullOrEmpty(schema) ? Uri.UriSchemeHttps : schema,
                host,
                port ?? defaultVimsPort
                ).Uri;
        }

        /// <summary>
        /// Проверяет соединение с VIMS и наличие данного vCenter
        /// в списке vCenter'ов, зарегистрированных в VIMS.
        /// </summary>
        /// <param name="vc"> vCenter. </param>
        /// <exception cref="VimsConnectException">
        /// Не удалось проверить соединение с VIMS или Администратор защиты 
        /// для данной инфраструктуры VMWare не установлен.
        /// </exception>
        public static void CheckVimsConnection(Deploy.SvmConfiguration.VCenterConfig vc)
        {
            // The leading slash makes the path absolute, so any path already in vc.Uri is
            // replaced, not extended.
            var uriManagedVcenters = new Uri(vc.Uri, "/api/1.0/im/vsphere");

            string credentials = null;
            // The loop runs at most twice. The first request has no Authorization header, and only
            // a 401 reply leads to a second request with Basic credentials. A second 401 ends with
            // InvalidVimsCredentials.
            while (true)
            {
                var request = System.Net.WebRequest.Create(uriManagedVcenters);
                if (credentials != null)
                    request.Headers["Authorization"] = credentials;
                try
                {
                    using (var response = request.GetResponse())
                    {
                        var managedVCenters = new System.Xml.XmlDocument();
                        managedVCenters.Load(response.GetResponseStream());
                        var xpath = String.Format(
                            "infrastructure[serverId='{0}']",
                            vc.UUID
                            );
                        // Looks for an infrastructure child of the root element whose serverId
                        // equals the vCenter UUID. Finding none is signalled with
                        // KeyNotFoundException so the catch below can give it its own message.
                        var xpathResultNodes = managedVCenters.DocumentElement.SelectNodes(xpath);
                        if (xpathResultNodes.Count == 0)
                            throw new KeyNotFoundException(vc.UUID);
                    }
                    break;
                }
                catch (Exception eVCenterInfo)
                {
                    if (eVCenterInfo is System.Xml.XmlException)
                        throw new VimsConnectException(
                            Messages.VimsNotDetectedOrVersionMismatch,
                            eVCenterInfo);
                    if (eVCenterInfo is KeyNotFoundException)
                        throw new VimsConnectException(
                            Messages.CurrentVCenterNotFoundInVims,
                            eVCenterInfo);
                    // The order of checks sets the message. XML parse errors and an unknown
                    // vCenter come first. Any non-web error, or a web error that is not a protocol
                    // error, counts as a connection failure. Any HTTP status other than 401 gets
                    // the not-detected-or-version-mismatch message.
                    var http = eVCenterInfo as System.Net.WebException;
                    if (!(eVCenterInfo is System.Net.WebException))
                        throw new VimsConnectException(Messages.VimsConnectFailed, eVCenterInfo);
                    if (http.Status != System.Net.WebExceptionStatus.ProtocolError)
                        throw new VimsConnectException(Messages.VimsConnectFailed, eVCenterInfo);
                    if ((http.Response as System.Net.HttpWebResponse).StatusCode != 
                        System.Net.HttpStatusCode.Unauthorized)
                        throw new VimsConnectException(
                            Messages.VimsNotDetectedOrVersionMismatch,
                            eVCenterInfo);
                    if (credentials != null)
                        throw new VimsConnectException(Messages.InvalidVimsCredentials);
                    // The 401 response is closed before the retry. The credentials are "Basic "
                    // followed by base64 of UTF-8 "login:password".
                    http.Response.Close();
                    credentials = "Basic " + Convert.ToBase64String(
                        System.Text.Encoding.UTF8.GetBytes(vc.Login + ":" + vc.Password));
                }
            }
        }

    }
}
