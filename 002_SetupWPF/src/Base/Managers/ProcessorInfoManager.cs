using System;
using System.Collections.Generic;
using Microsoft.Win32;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    /// <summary>
    /// Processor description from HKLM\HARDWARE\DESCRIPTION\System\CentralProcessor (no WMI).
    /// </summary>
    public class ProcessorInfoManager
    {
        private const string CentralProcessorKey = @"HARDWARE\DESCRIPTION\System\CentralProcessor";

        public IDictionary<string, string> GetProcessorInfo()
        {
            var info = new Dictionary<string, string>
            {
                ["processorCount"] = Environment.ProcessorCount.ToString()
            };

            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(CentralProcessorKey + @"\0"))
                {
                    if (key != null)
                    {
                        info["processorName"] = key.GetValue("ProcessorNameString")?.ToString()?.Trim() ?? "Unknown";
                        info["processorIdentifier"] = key.GetValue("Identifier")?.ToString() ?? "Unknown";
                        info["processorVendor"] = key.GetValue("VendorIdentifier")?.ToString() ?? "Unknown";
                        info["processorSpeed"] = key.GetValue("~MHz")?.ToString() ?? "Unknown";
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarn($"[ProcessorInfoManager] {e.Message}");
            }

            return info;
        }
    }
}
