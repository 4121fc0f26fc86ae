using System.Security.Cryptography;
using System.Text;

namespace SetupWPF.Security
{
    public static class Sha512
    {
        /// <summary>
        /// SHA-512 of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string ComputeHash(string value)
        {
            using (var sha512 = SHA512.Create())
            {
                var hash = sha512.ComputeHash(Encoding.UTF8.GetBytes(value));
                var result = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    result.Append(b.ToString("x2"));
                }

                return result.ToString();
            }
        }
    }
}
