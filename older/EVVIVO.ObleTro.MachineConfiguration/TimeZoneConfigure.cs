using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.MachineConfiguration
{
    /// <summary>
    /// Provides timezone OLSON id for MS identifier.
    /// </summary>
    public class TimeZoneConfigure
    {
        /// <summary>
        /// These nodes follow the CLDR windowsZones layout: "other" holds the Windows id,
        /// "territory" the region, and "type" holds one or more space-separated Olson ids.
        /// </summary>
        private const string MappingNodesPath = "/supplementalData/windowsZones/mapTimezones/mapZone";
        private const string WinIdAttribute = "other";
        private const string TerritoryAttribute = "territory";
        private const string TzIdAttribute = "type";

        /// <summary>
        /// Gets OLSON tzid based on MS tz key and vsphere region value.
        /// </summary>
        /// <param name="winZoneId">MS timezone key.</param>
        /// <param name="region">Territory of the timezone.</param>
        /// <param name="mappingXml">Windows zones mapping xml.</param>
        /// <returns>OLSON tzid for the territory, first tzid for the key if territory not found; null if key not found.</returns>
        public static string GetOlsenTzid(string winZoneId, string region, string mappingXml)
        {
            using (var mappingStream = new System.IO.StringReader(mappingXml))
            using (var mappingReader = XmlReader.Create(mappingStream,
                new XmlReaderSettings { XmlResolver = null, ProhibitDtd = false }))
            {
                var mapping = new XPathDocument(mappingReader);
                var navigator = mapping.CreateNavigator();

                string candidateId = null;

                var iterator = navigator.Select(MappingNodesPath);
                while (iterator.MoveNext())
                {
                    var current = iterator.Current;

                    if (current == null || current.GetAttribute(WinIdAttribute, "") != winZoneId)
                    {
                        continue;
                    }

                    // The first id of the first node that matches the Windows id is kept as the
                    // fallback, even when its territory differs.
                    candidateId = candidateId ?? current.GetAttribute(TzIdAttribute, "").Split(' ')[0];

                    if (current.GetAttribute(TerritoryAttribute, "") != region)
                    {
                        continue;
                    }

                    // For a territory match, the first of the listed ids is returned. For example,
                    // "America/New_York America/Detroit" gives "America/New_York".
                    return current.GetAttribute(TzIdAttribute, "").Split(' ')[0];
                }

                // Stays null when no node matches the Windows id.
                return candidateId;
            }
        }
    }
}
