/*
 * Wraps a WebException that carries an HTTP error response, keeping the response, its status code
 * and its body as read by SimpleRestClient.ReadResponse. The constructor throws ArgumentException
 * for any other WebException, and TryConvert turns that case into a false return.
 */
using System;
using System.Net;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    public class SimpleRestException : Exception
    {
        public readonly HttpStatusCode HttpStatusCode;
        public readonly HttpWebResponse Response;
        public readonly string ResponseBody;

        public SimpleRestException(WebException ex)
            : base(ex.Message, ex)
        {
            // The response type is checked before the status, so a non-HTTP response gets the
            // first message even for a protocol error.
            if (!(ex.Response is HttpWebResponse))
            {
                throw new ArgumentException("Not a HttpWebResponse");
            }
            if (ex.Status != WebExceptionStatus.ProtocolError)
            {
                throw new ArgumentException("Not a protocol error");
            }
            Response = (HttpWebResponse)ex.Response;
            HttpStatusCode = Response.StatusCode;

            ResponseBody = SimpleRestClient.ReadResponse(Response);
        }

        public static bool TryConvert(WebException ex, out SimpleRestException result)
        {
            try
            {
                result = new SimpleRestException(ex);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }
    }
}
