/*
 * Lists installed .NET Framework versions read from the local machine's NDP registry key.
 * GetDotNetVersions walks each version subkey and yields a line for it, or, when that key has no
 * usable version, one line for each usable Client and Full profile subkey. GetVersion formats a
 * key's Version, SP and Release values and adds a 4.5-family name looked up by release number.
 * GetInstalledVersions drops duplicate lines and sorts them, and the result is cached in a static
 * field on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace EVVIVO.ObleTro.Gui
{
    internal class DotNetFrameworkVersionProvider
    {
        /// <summary>
        /// Null until InstalledVersions is first read, and then filled once for the life of the
        /// process.
        /// </summary>
        private static string[] _installedVersions = null;

        /// <summary>
        /// The same cached array is returned each time, so a caller that changes its elements
        /// changes what later callers see.
        /// </summary>
        public static string[] InstalledVersions
        {
            get
            {
                if (_installedVersions == null)
                {
                    _installedVersions = GetInstalledVersions();
                }
                return _installedVersions;
            }
        }

        private static string[] GetInstalledVersions()
        {
            // Grouping each line by itself leaves only distinct lines.
            var versions = from v in GetDotNetVersions()
                           group v by v into g
                           select g.Key;
            // Sorted as strings, so for example "v2.0.50727: ..." comes before "v4 Full: ...".
            return (from v in versions
                    orderby v ascending
                    select v).ToArray();
        }

        //The method of determining the installed version is described here:
        //https://msdn.microsoft.com/ru-RU/library/hh925568%28v=vs.110%29.aspx
        private static IEnumerable<string> GetDotNetVersions()
        {
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP"))
            {
                // The method is an iterator, so the registry is read only as the caller
                // enumerates.
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    using (RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName))
                    {
                        string version = GetVersion(versionKey);

                        if (version != null)
                        {
                            yield return versionKeyName + ": " + version;
                        }
                        else
                        {
                            // Profile subkeys are checked only when the version key itself lacks a
                            // Version value or has Install 0.
                            foreach (string subVersion in new[] {"Client", "Full"})
                            {
                                using (RegistryKey profileRegKey = versionKey.OpenSubKey(subVersion))
                                {
                                    // A version key may have only one of the two profiles; the
                                    // missing one is skipped.
                                    if (profileRegKey == null)
                                    {
                                        continue;
                                    }

                                    version = GetVersion(profileRegKey);

                                    if (version == null)
                                    {
                                        continue;
                                    }

                                    // For example, v4 with Full holding Version 4.5.51209, Install
                                    // 1, no SP and Release 379893 yields "v4 Full: Version
                                    // 4.5.51209  Release 379893 (.NET Framework 4.5.2)", with a
                                    // double space left by the empty SP part.
                                    yield return versionKeyName + " " + subVersion + ": " + version;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the string "Version" from the specified registry subkey and return it to the appended strings "Release" and "SP".
        /// If the value "Version" does not exist or "Install" is 0, return null.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static string GetVersion(RegistryKey node)
        {
            // Missing values fall back to null for Version, an empty string for SP and 0 for
            // Install and Release.
            string version = (string)node.GetValue("Version", null);
            string spVersion = node.GetValue("SP", "").ToString();
            // These casts assume the values are stored as 32-bit integers, and they throw if a
            // value has another type.
            int installed = (int)node.GetValue("Install", 0);
            int release = (int)node.GetValue("Release", 0);

            string netFrameworkName = GetNet45Name(release);
            string releaseStr = "";

            // Null tells GetDotNetVersions to try the Client and Full profiles instead.
            if (version == null || installed == 0)
            {
                return null;
            }

            version = "Version " + version;

            if (!String.IsNullOrEmpty(spVersion))
            {
                spVersion = "SP " + spVersion;
            }

            if (release != 0)
            {
                releaseStr = "Release " + release;
            }

            // The name is non-null only when release is at least 378389, so it always follows a
            // "Release" text here.
            if (netFrameworkName != null)
            {
                releaseStr = releaseStr + " (" + netFrameworkName + ")";
            }

            // Empty parts are still joined, so a missing SP or release leaves extra spaces in the
            // line.
            return String.Join(" ", new[] {version, spVersion, releaseStr});
        }

        //https://msdn.microsoft.com/ru-ru/library/hh925568%28v=vs.110%29.aspx#net_b
        private static SortedDictionary<int, string> Net45Versions = new SortedDictionary<int, string>
                                                                     {
                                                                         {378389, ".NET Framework 4.5"},
                                                                         {378675, ".NET Framework 4.5.1 installed with Windows 8.1 or Windows Server 2012 R2"},
                                                                         {378758, ".NET Framework 4.5.1 installed on Windows 8, Windows 7 SP1, or Windows Vista SP2"},
                                                                         {379893, ".NET Framework 4.5.2"},
                                                                         {381029, ".NET Framework 4.6 Preview"}
                                                                     };


        /// <summary>
        /// Walks the table from the highest release down, skips entries above the given release and
        /// takes the first one left, which is the highest key not above it; for example, 379000
        /// skips 381029 and 379893 and returns the 378758 entry, while anything below 378389
        /// returns null.
        /// </summary>
        private static string GetNet45Name(int release)
        {
            return (from itm in Net45Versions.Reverse().SkipWhile(itm => release < itm.Key)
                    select itm.Value).FirstOrDefault();
        }

        #region Properties 
        
        public static RegistryKey profileRegKey { get; set; }

        #endregion
    }
}
