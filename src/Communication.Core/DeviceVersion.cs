using System;

namespace Communication.Core
{
    /// <summary>
    /// A register model and its program version.
    /// </summary>
    public class DeviceVersion
    {
        public DeviceVersion(string name, int majorVersion, int minorVersion)
        {
            Name = name;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        public string Name { get; private set; }

        public int MajorVersion { get; private set; }

        public int MinorVersion { get; private set; }

        /// <summary>
        /// Name, major version and two-digit minor version: ("NEO XL", 3, 2) shows as "NEO XL 3.02".
        /// </summary>
        public string DisplayName
        {
            get
            {
                return String.Format("{0} {1}.{2:00}", Name, MajorVersion, MinorVersion);
            }
        }
    }
}
