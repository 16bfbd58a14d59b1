using Microsoft.Win32;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.Storage
{
    /// <summary>
    /// Provides possibility of user settings saving or loading in Windows Registry.
    /// </summary>
    public sealed class RegistrySettingsStorage : ISettingsStorage
    {
        /// <summary>
        /// All settings go under HKEY_CURRENT_USER at this base, then the product name, then the
        /// version.
        /// </summary>
        private static string _storageBasePath = @"SOFTWARE\DaldarioLab\Components\34\Products\";

        private string _name;
        private string _version;

        /// <summary>
        /// Creates instance of RegistrySettingsStorage.
        /// </summary>
        /// <param name="name">Product display name</param>
        /// <param name="version">Product version</param>
        public RegistrySettingsStorage(string name, string version)
        {
            Invariant.IsNotNull(name, "name");
            Invariant.IsNotNull(version, "version");

            _name = name;
            _version = version;
        }

        /// <summary>
        /// Stores the value under the specified key.
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="key">Value name</param>
        /// <param name="path">Storage path</param>
        public void SaveData(object value, string key = null, string path = null)
        {
            Invariant.IsNotNull(value, "value");

            string storagePath = ConstructPath(path);

            // CreateSubKey creates any missing keys along the path, so saving works on first use.
            using (RegistryKey winRegKey = Registry.CurrentUser.CreateSubKey(storagePath))
            {
                Invariant.IsNotNull(winRegKey, "registryKey");

                // A null key writes the default (unnamed) value of the registry key.
                winRegKey.SetValue(key, value);
            }

        }

        /// <summary>
        /// Gets the value associated with the specified key. Returns null if the key is
        /// missing.
        /// </summary>
        /// <param name="key">Value name</param>
        /// <param name="path">Storage path</param>
        public object LoadData(string key = null, string path = null)
        {
            string storagePath = ConstructPath(path);

            // Read-only open; a missing path yields null rather than creating keys.
            using (RegistryKey winRegKey = Registry.CurrentUser.OpenSubKey(storagePath))
            {
                if (winRegKey == null)
                {                    
                    return null;
                }

                return winRegKey.GetValue(key);
            }           
        }

        private string StoragePath()
        {
            // Example: name "P" and version "1.0" give the base path followed by "P\1.0\".
            return _storageBasePath + _name + "\\" + _version + "\\";
        }

        private string ConstructPath(string path)
        {
            // The + operator binds before ??, so the whole concatenation is never null and a null
            // path just adds nothing.
            return StoragePath() + path ?? string.Empty;
        }
    }
}
