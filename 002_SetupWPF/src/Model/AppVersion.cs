using System;

namespace SetupWPF.Model
{
    /// <summary>
    /// Version of an install folder named "{Version}-{BuildVersion}" (AppVersionInfoDto.ToString).
    /// </summary>
    public class AppVersion : IComparable<AppVersion>, IComparable
    {
        private readonly Version _version;
        private readonly Version _buildVersion;

        public bool IsValid => _version != null && _buildVersion != null;

        public AppVersion(string folderName)
        {
            if (string.IsNullOrEmpty(folderName))
            {
                return;
            }

            var separator = folderName.IndexOf('-');
            if (separator < 0)
            {
                return;
            }

            if (Version.TryParse(folderName.Substring(0, separator), out var version)
                && Version.TryParse(folderName.Substring(separator + 1), out var buildVersion))
            {
                _version = version;
                _buildVersion = buildVersion;
            }
        }

        /// <summary>
        /// By Version, then BuildVersion; an invalid one is lower than any valid one.
        /// </summary>
        public int CompareTo(AppVersion other)
        {
            if (other == null)
            {
                return 1;
            }

            if (!IsValid || !other.IsValid)
            {
                return IsValid.CompareTo(other.IsValid);
            }

            var result = _version.CompareTo(other._version);
            return result != 0 ? result : _buildVersion.CompareTo(other._buildVersion);
        }

        int IComparable.CompareTo(object obj) => CompareTo(obj as AppVersion);
    }
}
