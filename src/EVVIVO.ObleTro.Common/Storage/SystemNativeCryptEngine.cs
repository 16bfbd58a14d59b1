/*
 * Wraps Windows DPAPI (ProtectedData) to encrypt and decrypt byte arrays or UTF-16 strings, scoped
 * to the current user or to the local machine depending on which factory method created the
 * engine. The optional byte array is passed to DPAPI as its optional entropy, so decryption needs
 * the same scope and the same array that were used for encryption.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace EVVIVO.ObleTro.Common.Storage
{
    public class SystemNativeCryptEngine : ICryptEngine
    {
        DataProtectionScope DataProtectionScope;

        byte[] Sault;

        /// <summary>
        /// Passing null leaves the extra entropy unused.
        /// </summary>
        public static SystemNativeCryptEngine CreateUserCryptEngine(byte[] sault = null)
        {
            return new SystemNativeCryptEngine(DataProtectionScope.CurrentUser, sault);
        }

        public static SystemNativeCryptEngine CreateLocalMachineCryptEngine(byte[] sault = null)
        {
            return new SystemNativeCryptEngine(DataProtectionScope.LocalMachine, sault);
        }

        private SystemNativeCryptEngine(DataProtectionScope dataProtectionScope, byte[] sault)
        {
            DataProtectionScope = dataProtectionScope;
            Sault = sault;
        }

        public byte[] Crypt(byte[] data)
        {
            // The bytes themselves are encrypted, so the byte overload of Decrypt gives them back.
            return CryptData(data);
        }

        /// <summary>
        /// Strings are encoded as UTF-16 (Encoding.Unicode), matching the decoding in the string
        /// overload of Decrypt.
        /// </summary>
        public byte[] Crypt(string inString)
        {
            return CryptData(Encoding.Unicode.GetBytes(inString));
        }


        public void Decrypt(byte[] data, out byte[] result)
        {
            DecryptData(data, out result);
        }

        public void Decrypt(byte[] data, out string result)
        {
            byte[] bytes;
            this.Decrypt(data, out bytes);
            // A null byte result maps to an empty string.
            result = ((bytes != null) ? Encoding.Unicode.GetString(bytes) : string.Empty);
        }

        #region private methods

        private byte[] CryptData(byte[] data)
        {
            return ProtectedData.Protect(data, Sault, DataProtectionScope);
        }

        private void DecryptData(byte[] data, out byte[] result)
        {
            result = ProtectedData.Unprotect(data, Sault, DataProtectionScope);
        }

        #endregion
    }
}
