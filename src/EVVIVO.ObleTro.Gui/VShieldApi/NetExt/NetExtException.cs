/*
 * Exception holding the error code, module name and details that a NetExt REST service sends back
 * as an XML error body. TryParse builds one from the response body of a SimpleRestException and
 * reports whether that worked.
 */
namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    using System;
    using System.Xml;

    public class NetExtException : Exception
    {
        public readonly int ErrorCode;
        public readonly string ModuleName;
        public readonly string Details;

        public static bool TryParse(SimpleRestException ex, out NetExtException result)
        {
            result = null;

            try
            {
                var responseBody = ex.ResponseBody;
                var doc = new XmlDocument();
                // A null resolver stops LoadXml from fetching any external DTD or entity that the
                // response names.
                doc.XmlResolver = null;
                doc.LoadXml(responseBody);

                // A missing node (InnerText on null), malformed XML or a non-numeric code all land
                // in the catch. The catch logs the error and returns false, leaving result null.
                var codeStr = doc.SelectSingleNode("error/errorCode").InnerText;
                var details = doc.SelectSingleNode("error/details").InnerText;
                var module = doc.SelectSingleNode("error/moduleName").InnerText;

                result = new NetExtException(int.Parse(codeStr), details, module);

                return true;
            }
            catch (Exception parseError)
            {
                Program.Log.WriteException(parseError);
                return false;
            }
        }

        public NetExtException(int errorCode, string details, string moduleName)
            : base(string.Format("NetExt Error {0} in {1}: {2}", errorCode, moduleName, details))
        {
            this.ErrorCode = errorCode;
            this.Details = details;
            this.ModuleName = moduleName;
        }
    }
}
