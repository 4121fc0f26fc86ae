/*
 * Keeps a device identifier and an ad hash as values under one subkey of HKEY_USERS, both stored
 * encrypted through AesHelper. The identifier is created once, from a network adapter address and
 * a new GUID, and persisted, so later calls return the stored value. Registry failures are
 * swallowed and give null, an empty string or no write instead of an exception.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using SetupWPF.Base.Logging;
using SetupWPF.Properties;
using SetupWPF.Security;

namespace SetupWPF.Base.Managers
{
    public class DeviceManager
    {
        /// <summary>
        /// Encrypts the candidate with the same key SetAdHash uses and compares the encrypted
        /// strings ordinally. It matches only when that encryption reproduces the stored text
        /// exactly, and with nothing stored it returns false without encrypting.
        /// </summary>
        public bool HasAdHashMatch(string value)
        {
            var adHash = GetAdHash();

            if (adHash == null)
            {
                return false;
            }

            var aes = new AesHelper();
            var encAd = aes.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");

            return string.Equals(adHash, encAd);
        }

        /// <summary>
        /// Returns the stored encrypted text, or null if the subkey or value is missing or reading
        /// throws.
        /// </summary>
        public string GetAdHash()
        {
            try
            {
                var subKey = Registry.Users.OpenSubKey(Resources.RegistryPlayhidPath);
                if (subKey != null)
                {
                    var res = subKey.GetValue(Resources.RegistryAdHashKey);
                    if (res != null)
                    {
                        subKey.Close();
                        return res.ToString();
                    }
                    subKey.Close();
                }
            }
            catch
            {
                // ignore
            }
                
            return null;
        }

        public void SetAdHash(string value)
        {
            try
            {
                var aes = new AesHelper();
                var encAd = aes.Encrypt(value, "ENCRYPTION_KEY_PLACEHOLDER");
                // CreateSubKey opens the key when it already exists, so this overwrites any
                // earlier hash.
                RegistryKey subKey = Registry.Users.CreateSubKey(Resources.RegistryPlayhidPath);
                subKey.SetValue(Resources.RegistryAdHashKey, encAd);
                subKey.Close();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Создает идентификатор устройства и сохраняет в HKEY_USERS
        /// </summary>
        public string GetIdentifier()
        {
            try
            {
                var subKey = Registry.Users.OpenSubKey(Resources.RegistryPlayhidPath);
                if (subKey != null)
                {
                    var res = subKey.GetValue(Resources.RegistryIdentifierKey);
                    if (res != null)
                    {
                        subKey.Close();
                        return res.ToString();
                    }
                    subKey.Close();
                }

                // Reached only when no identifier is stored yet. Both paths return the encrypted
                // form, so once it is saved, callers get the same text. A failure logs and yields
                // an empty string.
                subKey = Registry.Users.CreateSubKey(Resources.RegistryPlayhidPath);
                var aes = new AesHelper();
                var val = CreateIdentifier();
                var encval = aes.Encrypt(val, "ENCRYPTION_KEY_PLACEHOLDER");
                subKey.SetValue(Resources.RegistryIdentifierKey, encval);
                subKey.Close();
                return encval;
            }
            catch (Exception e)
            {
                Logger.LogError("[GetIdentifier] " + e.Message);
            }
            
            return "";
        }

        private string CreateIdentifier()
        {
            var val = string.Empty;
            try
            {
                // Hashes the address of the first adapter that is up and has a non-empty physical
                // address, then appends a fresh GUID. Two creations on one machine therefore
                // differ, and the saved value in GetIdentifier is what keeps the identifier
                // stable.
                val = Sha512.ComputeHash(NetworkInterface.GetAllNetworkInterfaces()
                                             .FirstOrDefault(item =>
                                                                 item.OperationalStatus == OperationalStatus.Up
                                                              && !string.IsNullOrEmpty(item.GetPhysicalAddress().ToString()))?.GetPhysicalAddress()
                                             .ToString()) + "-" + Guid.NewGuid();
            }
            catch
            {
                // If anything above throws, the identifier is just a new GUID.
                val = Guid.NewGuid().ToString();
            }
            return val;
        }
    }
}
