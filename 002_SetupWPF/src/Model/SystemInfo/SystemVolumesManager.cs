/*
 * Answers disk-space questions for a path by finding its root with Path.GetPathRoot and matching
 * it against fixed drives. HasAvailableSpace compares free bytes with the configured requirement
 * plus a 10% margin. IsAbleToCopy compares a directory's total size with the destination's free
 * space, both in gigabytes.
 */
using System;
using System.IO;
using System.Linq;
using SetupWPF.Model.Payloads;

namespace SetupWPF.Model.SystemInfo
{
    public class SystemVolumesManager
    {
        private const double IncreaseCoeff = 1.1;
        /// <summary>
        /// Converts megabytes to bytes with the margin: 500 MB gives 524288000 × 1.1 = 576716800
        /// bytes.
        /// </summary>
        private static double RequiredSpace => AppSettings.RequiredDiskSpaceAmountMb * 1024L * 1024L * IncreaseCoeff;


        public bool HasAvailableSpace(string path)
        {
            var driveName = GetDriveNameByPath(path);
            // Only fixed drives count, so a path on a removable or network drive finds no match
            // and the result is false.
            var drive = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed).FirstOrDefault(x => x.Name.Contains(driveName));
            return drive != null && drive.AvailableFreeSpace > RequiredSpace;
        }
        
        public string GetDriveNameByPath(string path)
        {
            var fileInfo = new FileInfo(path);
            return Path.GetPathRoot(fileInfo.FullName);
        }

        public double GetAvailableDriveSpace(string path)
        {
            var driveName = GetDriveNameByPath(path);
            var drive = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed).FirstOrDefault(x => x.Name.Contains(driveName));
            // A missing drive or zero free space yields 0.
            if (drive == null || drive.AvailableFreeSpace <= 0)
            {
                return 0;
            }

            // Returns gigabytes: 2147483648 free bytes gives 2.0.
            return drive.AvailableFreeSpace / 1024D / 1024 / 1024;
        }

        public bool IsAbleToCopy(string source, string destination)
        {
            // Both sides are in gigabytes. If the destination drive is not found, available space
            // is 0, so even an empty source gives 0 < 0, which is false.
            return GetDirectoryUsedSpace(source) < GetAvailableDriveSpace(destination);
        }

        private double GetDirectoryUsedSpace(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return 0;
                }
            
                var totalBytes = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Sum(t => new FileInfo(t).Length);

                // Any exception, such as an unreadable subfolder, makes the directory count as 0
                // GB.
                return totalBytes != 0 ? totalBytes / 1024D / 1024 / 1024 : 0;
            }
            catch(Exception)
            {
                return 0;
            }
        }
    }
}
