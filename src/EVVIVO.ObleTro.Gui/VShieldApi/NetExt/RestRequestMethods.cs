/*
 * HTTP verb strings assigned to HttpWebRequest.Method; only GET, POST, PUT and DELETE are defined.
 */
namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    public static class RestRequestMethods
    {
        public const string Get = "GET";
        public const string Post = "POST";
        public const string Put = "PUT";
        public const string Delete = "DELETE";
    }
}
