/*
 * Sends XML requests over HTTPS with Basic authentication and returns the response body as a
 * string. All four public verb methods funnel into ExecuteRequest, which joins the stored host
 * with the request path, forces the HTTPS scheme and the configured port, sets headers, logs the
 * request at Debug level, writes any body, then reads and logs the response. A WebException is
 * either converted to a SimpleRestException or logged and rethrown unchanged. Any header whose
 * name contains "auth" is masked in traces.
 */
using System;
using System.Net;
using System.Text;

using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    /// <summary>
    /// Represents a simple REST client to access NetX VM data.
    /// </summary>
    public sealed class SimpleRestClient
    {
        private static readonly Encoding Utf8Encoding = Encoding.UTF8;
        /// <summary>
        /// Applied to each request as HttpWebRequest.Timeout in milliseconds: five minutes gives
        /// 300000.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(5);

        private readonly string _host;
        private readonly int _port;

        private readonly string _userName;
        private readonly string _password;

        /// <summary>
        /// Arguments are checked once here: port must lie in 0..65535, and host, user name and
        /// password must each pass Invariant.IsValidString.
        /// </summary>
        public SimpleRestClient(string host, int port, string userName, string password)
        {
            Invariant.IsValidString(host, "host");
            Invariant.IsTrue(port >= 0 && port <= ushort.MaxValue, "port");
            Invariant.IsValidString(userName, "userName");
            Invariant.IsValidString(password, "password");

            _host = host;
            _port = port;
            _userName = userName;
            _password = password;
        }

        /// <summary>
        /// Returns the body text, or null when the response reports a zero content length.
        /// </summary>
        public string ExecuteGetRequest(string requestUri)
        {
            return ExecuteRequest(RestRequestMethods.Get, requestUri);
        }

        public string ExecutePostRequest(string requestUri, string body)
        {
            return ExecuteRequest(RestRequestMethods.Post, requestUri, body);
        }

        public string ExecutePutRequest(string requestUri, string body)
        {
            return ExecuteRequest(RestRequestMethods.Put, requestUri, body);
        }

        /// <summary>
        /// The response body is still read and logged, then discarded.
        /// </summary>
        public void ExecuteDeleteRequest(string requestUri)
        {
            ExecuteRequest(RestRequestMethods.Delete, requestUri);
        }

        private string ExecuteRequest(string method, string requestUri, string body = null)
        {
            Invariant.IsValidString(method, "method");
            Invariant.IsValidString(requestUri, "requestUri");

            // Plain concatenation, so requestUri must start with a slash or it runs into the host
            // name. UriBuilder accepts a host with or without a scheme; either way, the scheme is
            // forced to https and the port replaced with _port.
            string uri = _host + requestUri;
            var targetUri = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps, Port = _port };

            var httpRequest = (HttpWebRequest) WebRequest.Create(targetUri.Uri);

            httpRequest.Method = method;
            // Disabling keep-alive closes the connection after each call, so connections are not
            // reused between requests.
            httpRequest.KeepAlive = false;
            httpRequest.ProtocolVersion = HttpVersion.Version11;
            httpRequest.Headers["Authorization"] = GetBasicAuthnHeaderValue();
            httpRequest.Timeout = (int) Timeout.TotalMilliseconds;
            // The XML content type is set even on GET and DELETE, which carry no body.
            httpRequest.ContentType = GetContentType();

            LogRequest(httpRequest, body);

            // Must follow every header assignment: once GetRequestStream has been called,
            // HttpWebRequest no longer allows headers to be changed.
            WriteContentBodyIfRequired(httpRequest, body);

            try
            {
                // GetResponse throws WebException for non-success status codes as well as for
                // transport failures, so error responses are handled in the catch block.
                using (var httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                {
                    string result = ReadResponse(httpResponse);

                    LogResponse(httpResponse, result);

                    return result;
                }
            }
            catch (WebException webException)
            {
                SimpleRestException restException;

                // If conversion succeeds, the new exception is logged from its captured response
                // body and thrown in place of the WebException; otherwise the raw response is read
                // from the WebException itself.
                if (SimpleRestException.TryConvert(webException, out restException))
                {
                    LogSimpleRestException(requestUri, method, body, restException);

                    throw restException;
                }

                LogWebException(requestUri, method, body, webException);

                // A bare throw keeps the original WebException and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Disposes the response stream but not the response itself. Returns null for a null
        /// response or Content-Length 0; an unknown length (-1) still reads the stream.
        /// </summary>
        public static string ReadResponse(HttpWebResponse response)
        {
            if (response == null || response.ContentLength == 0)
                return null;
            // Falls back to UTF-8 when no charset is reported; an unrecognised charset name makes
            // Encoding.GetEncoding throw.
            Encoding responseEncoding = string.IsNullOrEmpty(response.CharacterSet)
                ? Utf8Encoding
                : Encoding.GetEncoding(response.CharacterSet);

            using (var responseStream = response.GetResponseStream())
            {
                Invariant.IsNotNull(responseStream, "responseStream");

                using (var responseStreamReader = new System.IO.StreamReader(responseStream, responseEncoding))
                {
                    return responseStreamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// A null body skips the stream entirely, while an empty string still opens it and sends
        /// Content-Length 0.
        /// </summary>
        private static void WriteContentBodyIfRequired(HttpWebRequest httpRequest, string body)
        {
            if (body != null)
            {
                byte[] bodyBytes = Utf8Encoding.GetBytes(body);
                httpRequest.ContentLength = bodyBytes.Length;
                using (var requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                }
            }
        }

        /// <summary>
        /// Example: user "a" with password "b" encodes "a:b" as UTF-8 then Base64, giving "Basic
        /// YTpi".
        /// </summary>
        private string GetBasicAuthnHeaderValue()
        {
            return "Basic " + Convert.ToBase64String(Utf8Encoding.GetBytes(_userName + ":" + _password));
        }

        private static string GetContentType()
        {
            // Encoding.UTF8.HeaderName is "utf-8", giving "application/xml; charset=utf-8".
            return "application/xml; charset=" + Utf8Encoding.HeaderName;
        }

        private static void LogWebException(string requestUri, string method, string body, WebException e)
        {
            // e.Response is null when no HTTP response arrived, as on a timeout; the cast then
            // yields null and ReadResponse returns null, which is logged as "None.".
            string response = ReadResponse((HttpWebResponse) e.Response);

            var builder = new StringBuilder("WebException thrown.\r\n");
            builder.AppendFormat("Request URI: {0}\r\n", requestUri);
            builder.AppendFormat("Request method: {0}\r\n", method);
            builder.AppendFormat("Request body: {0}\r\n", body ?? "None.");
            builder.AppendFormat("Response: {0}", response ?? "None.");

            Program.Log.WriteMessage(builder.ToString(), Logging.TraceLevel.Error);
        }

        private void LogSimpleRestException(string requestUri, string method, string body, SimpleRestException e)
        {
            string response = e.ResponseBody;

            var builder = new StringBuilder("WebException thrown.\r\n");
            builder.AppendFormat("Request URI: {0}\r\n", requestUri);
            builder.AppendFormat("Request method: {0}\r\n", method);
            builder.AppendFormat("Request body: {0}\r\n", body ?? "None.");
            builder.AppendFormat("Response: {0}", response ?? "None.");

            Program.Log.WriteMessage(builder.ToString(), Logging.TraceLevel.Error);
        }

        private static void LogRequest(HttpWebRequest httpRequest, string body)
        {
            var builder = new StringBuilder(1024);
            builder.AppendLine("-=[ HTTP REQUEST BEGIN ]=-");
            builder.AppendLine();
            // Only the path and query are logged, so the host and port do not appear in the
            // request trace.
            builder.AppendLine(string.Format("{0} {1} HTTP/{2}", httpRequest.Method, httpRequest.RequestUri.PathAndQuery, httpRequest.ProtocolVersion));
            foreach (string hdrName in httpRequest.Headers.AllKeys)
            {
                string hdrValue = GetHeaderValueForTrace(httpRequest.Headers, hdrName);
                builder.AppendLine(string.Format("{0}: {1}", hdrName, hdrValue));
            }
            if (body != null)
            {
                builder.AppendLine();
                builder.AppendLine(body);
            }
            builder.AppendLine();
            builder.AppendLine("-=[ HTTP REQUEST END ]=-");

            Program.Log.WriteMessage(builder.ToString(), Logging.TraceLevel.Debug);
        }

        private static void LogResponse(HttpWebResponse resp, string body)
        {
            var builder = new StringBuilder(1024);
            builder.AppendLine("-=[ HTTP RESPONSE BEGIN ]=-");
            builder.AppendLine();
            builder.AppendLine(string.Format("{0} {1}", (int)resp.StatusCode, resp.StatusDescription));
            foreach (string hdrName in resp.Headers.AllKeys)
            {
                string hdrValue = GetHeaderValueForTrace(resp.Headers, hdrName);
                builder.AppendLine(string.Format("{0}: {1}", hdrName, hdrValue));
            }
            // Unlike LogRequest, an empty body is skipped as well as a null one, and no blank line
            // precedes the end marker.
            if (!string.IsNullOrEmpty(body))
            {
                builder.AppendLine();
                builder.AppendLine(body);
            }

            builder.AppendLine("-=[ HTTP RESPONSE END ]=-");

            Program.Log.WriteMessage(builder.ToString(), Logging.TraceLevel.Debug);
        }

        private static string GetHeaderValueForTrace(WebHeaderCollection headers, string hdrName)
        {
            // The match is a case-insensitive substring test, so Authorization and any other
            // header containing "auth" are masked.
            if (hdrName.IndexOf("auth", StringComparison.OrdinalIgnoreCase) != -1)
                return "***CENSORED***";

            return headers[hdrName];
        }
    }
}
