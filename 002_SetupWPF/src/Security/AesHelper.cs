using System;
using System.Security.Cryptography;
using System.Text;

namespace SetupWPF.Security
{
    public class AesHelper
    {
        /// <summary>
        /// AES-256-CBC; the key is SHA-256 of the key string and the IV MD5 of it, so equal input gives equal
        /// output (DeviceManager.HasAdHashMatch compares the results). Returns base64.
        /// </summary>
        public string Encrypt(string plain, string key)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);

            using (var sha256 = SHA256.Create())
            using (var md5 = MD5.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha256.ComputeHash(keyBytes);
                aes.IV = md5.ComputeHash(keyBytes);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var encryptor = aes.CreateEncryptor())
                {
                    var plainBytes = Encoding.UTF8.GetBytes(plain);
                    var encrypted = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    return Convert.ToBase64String(encrypted);
                }
            }
        }
    }
}
