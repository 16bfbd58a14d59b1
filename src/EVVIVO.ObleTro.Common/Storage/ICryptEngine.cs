/*
 * Contract for encrypting bytes or strings into byte arrays and for decrypting them back through
 * out parameters.
 */
namespace EVVIVO.ObleTro.Common.Storage
{
    /// <summary>
    /// Представляет движок шифрования/дешифрования данных
    /// </summary>
    public interface ICryptEngine
    {
        byte[] Crypt(byte[] data);
        byte[] Crypt(string inString);
        
        void Decrypt(byte[] data, out byte[] result);
        void Decrypt(byte[] data, out string result);
    }
}
