using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace EVVIVO.ObleTro.MachineConfiguration
{
  public class TimeZoneConfigure
  {
    /// <summary>
    /// Base path for loading windows time zones mapping from XML
    /// </summary>
    private const string MappingNodesPath = "/supplementalData/windowsZones/mapTimezones/mapZone";
    private const string WinIdAttribute = "other";
    private const string TerritoryAttribute = "territory";
    private const string TzIdAttribute = "type";

    /// <summary>
    /// Maps a Windows zone id to a tz database id using CLDR windowsZones data. A match on both
    /// zone and territory wins; otherwise the first id of the first entry for the zone is used; null
    /// if the zone is absent.
    /// </summary>
    public static string GetOlsenTzid(string winZoneId, string region, string mappingXml)
    {
      var textReader = new StringReader(mappingXml);
      using (var xmlReader = XmlReader.Create(textReader, new XmlReaderSettings
      {
        XmlResolver = null,
        ProhibitDtd = false
      }))
      {
        var xDocument = new XPathDocument(xmlReader);

        var navigator = xDocument.CreateNavigator();
        string fallbackMatch = null;

        var mappingNodes = navigator.Select(MappingNodesPath);
        while (mappingNodes.MoveNext())
        {
          var node = mappingNodes.Current;
          if (node == null || node.GetAttribute(WinIdAttribute, string.Empty) != winZoneId)
            continue;

          fallbackMatch = fallbackMatch ?? node.GetAttribute(TzIdAttribute, string.Empty).Split(' ')[0];

          if (node.GetAttribute(TerritoryAttribute, string.Empty) != region)
            continue;

          // Ubuntu requires olsen timestamp, so use the first variance
          return node.GetAttribute(TzIdAttribute, string.Empty).Split(' ')[0];
        }

        // use rough time zone as fallback
        return fallbackMatch;
      }
    }
  }
}
