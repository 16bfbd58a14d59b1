/*
 * Minimal XML-over-HTTPS client. RestRequest carries a method, a path and an optional body.
 * RestClient.Execute sends it with Basic authentication and returns a RestResponse holding the
 * status code, status text and body. HTTP error statuses come back as responses rather than
 * exceptions, so callers must check resultCode.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

namespace EVVIVO.ObleTro.Gui.VShieldApi
{
    public struct RestRequest
    {
        public string method;
        public string uri;
        public string data;

        public RestRequest(string method, string uri, string data)
        {
            this.method = method;
            this.uri = uri;
            this.data = data;
        }

        /// <summary>
        /// The factories leave data null, and Execute sends no body in that case. A caller that
        /// needs a body sets the public data field afterwards.
        /// </summary>
        public static RestRequest Get(string uri)
        {
            return new RestRequest("GET", uri, null);
        }

        public static RestRequest Post(string uri)
        {
            return new RestRequest("POST", uri, null);
        }

        public static RestRequest Put(string uri)
        {
            return new RestRequest("PUT", uri, null);
        }

        public static RestRequest Delete(string uri)
        {
            return new RestRequest("DELETE", uri, null);
        }
    }

    public struct RestResponse
    {
        public readonly RestRequest request;
        public readonly int resultCode;
        public readonly string resultMessage;
        public readonly string data;

        public RestResponse(RestRequest req, int code, string msg, string data)
        {
            request = req;
            resultCode = code;
            resultMessage = msg;
            this.data = data;
        }
    }

    public class RestClient
    {
        public readonly string Host;
        public readonly UInt16 Port;
        public readonly Encoding Encoding;
        public readonly bool IsHttps;

        public String Login;
        public String Password;
        public Int32 Timeout;

        /// <summary>
        /// This is the only way to build a client, since the constructor is private. Login and
        /// Password stay null until the caller sets them before calling Execute.
        /// </summary>
        public static RestClient CreateHttpsClient(string host, UInt16 port)
        {
            return new RestClient(host, port, Encoding.UTF8, true);
        }

        /// <remarks>
        /// This method is not thread-safe
        /// </remarks>
        public RestResponse Execute(RestRequest req)
        {
            // The client Encoding is used for the request body, the charset in Content-Type and
            // the credentials. It is also the fallback for decoding the response.
            var requestData = req.data != null ? Encoding.GetBytes(req.data) : null;
            var requestDataLen = requestData != null ? requestData.Length : 0;

            string responseData = null;

            var httpReq = (HttpWebRequest) WebRequest.Create(
                "https://" + Host + ':' + Port + '/' + req.uri);

            httpReq.Timeout = Timeout;
            httpReq.Method = req.method;
            // Keep-alive is off and the protocol is HTTP/1.0, so each Execute opens and closes its
            // own connection.
            httpReq.KeepAlive = false;
            httpReq.ProtocolVersion = HttpVersion.Version10;
            httpReq.ContentType = "application/xml; charset=" + Encoding.HeaderName;
            httpReq.ContentLength = requestDataLen;
            // Basic credentials are the base64 of login:password. For example, login a and
            // password b give a:b, which is sent as Basic YTpi.
            httpReq.Headers["Authorization"] = "Basic " +
                                               Convert.ToBase64String(Encoding.GetBytes(Login + ":" + Password));

            if (requestData != null)
            {
                using (var requestStream = httpReq.GetRequestStream())
                {
                    requestStream.Write(requestData, 0, requestDataLen);
                }
            }

            HttpWebResponse httpResp = null;
            try
            {
                httpResp = (HttpWebResponse) httpReq.GetResponse();
            }
            catch (WebException ex)
            {
                // On a protocol error the server did answer with an error status, so that response
                // is kept and its code and body reach the caller. Timeouts and connection failures
                // are rethrown.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    httpResp = ex.Response as HttpWebResponse;    
                }
                else
                {
                    throw;
                }
            }

            int statusCode = (int) httpResp.StatusCode;
            string statusDescription = httpResp.StatusDescription;

            // ContentLength is -1 when the server sends no length, so such bodies are still read.
            // Only an explicit zero skips reading and leaves data null.
            if (httpResp.ContentLength != 0)
            {
                var enc = String.IsNullOrEmpty(httpResp.CharacterSet) ? Encoding : Encoding.GetEncoding(httpResp.CharacterSet);

                using (var stream = new StreamReader(httpResp.GetResponseStream(), enc))
                {
                    responseData = stream.ReadToEnd();
                }
            }

            httpResp.Close();
            return new RestResponse(req, statusCode, statusDescription, responseData);
        }

        private RestClient(string host, UInt16 port, Encoding enc, bool isHttps)
        {
            Host = host;
            Port = port;
            Encoding = enc;
            IsHttps = isHttps;
            // The value is in milliseconds and is applied to each request. The field is public and
            // can be changed after creation.
            Timeout = 600000; // 10 minutes
        }
    } // end of RestClient class definition
}
