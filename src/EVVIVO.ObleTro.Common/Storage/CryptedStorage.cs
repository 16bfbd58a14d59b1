/*
 * Wraps another settings storage so that strings and byte arrays are encrypted on save and byte
 * arrays are decrypted on load. All other values pass through unchanged in both directions, and
 * the key and path are forwarded as given.
 */
using System.Text;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.Storage
{
    public class CryptedStorage : ISettingsStorage
    {
        private readonly ISettingsStorage _storage;

        private readonly ICryptEngine _cryptEngine;

        public CryptedStorage(ISettingsStorage storage, ICryptEngine cryptEngine)
        {
            Invariant.IsNotNull(storage, "storage");
            Invariant.IsNotNull(cryptEngine, "cryptEngine");

            _storage = storage;
            _cryptEngine = cryptEngine;
        }

        /// <summary>
        /// Saves data to storage
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="key">Key to access data.</param>
        /// <param name="path">Path is used as prefix for key.</param>
        public void SaveData(object value, string key, string path)
        {
            if (value is string)
            {
                _storage.SaveData(_cryptEngine.Crypt((string)value), key, path);
                return;
            }

            if (value is byte[])
            {
                var passwordBytes = (byte[])value;
                // Byte input is decoded as UTF-8 and then encrypted like a string, so it loads
                // back as a string rather than the original bytes.
                _storage.SaveData(_cryptEngine.Crypt(Encoding.UTF8.GetString(passwordBytes, 0, passwordBytes.Length)), key, path);
                return;
            }

            // Any other type, including null, is stored as it is, without encryption.
            _storage.SaveData(value, key, path);
        }

        /// <summary>
        /// Loads data from storage
        /// </summary>
        public object LoadData(string key = null, string path = null)
        {
            var resultObj = _storage.LoadData(key, path);
            // Only byte arrays are treated as encrypted. A stored value of any other type, such as
            // a plain number or null, is returned untouched.
            if (resultObj is byte[])
            {
                string decrypted;
                _cryptEngine.Decrypt((byte[]) resultObj, out decrypted);

                return decrypted;
            }
            
            return resultObj;
        }
    }
}
