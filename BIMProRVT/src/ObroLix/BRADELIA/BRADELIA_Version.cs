using System;

namespace BradeLia.XMLSettings
{
    /// <summary>
    /// A product version, Major.Minor.Build.Revision, as written in settings files and model
    /// parameters. Versions compare part by part in that order, so 5.10 is newer than 5.9. It is
    /// serialized as the four parts; a file without version info reads as 0.0.0.0.
    /// </summary>
    public class BRADELIA_Version : IComparable<BRADELIA_Version>
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }

        public BRADELIA_Version() { }

        public BRADELIA_Version(int major, int minor, int build, int revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        /// <summary>
        /// Parts missing from the assembly version (-1) become 0.
        /// </summary>
        public BRADELIA_Version(Version version)
            : this(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0))
        { }

        /// <summary>
        /// Reads text such as "5.6.1.6" or "5.2"; text that is not a version throws.
        /// </summary>
        public BRADELIA_Version(string version)
            : this(Version.Parse(version.Trim()))
        { }

        /// <summary>
        /// Any version is newer than null.
        /// </summary>
        public int CompareTo(BRADELIA_Version other)
        {
            if (other is null) return 1;
            if (Major != other.Major) return Major.CompareTo(other.Major);
            if (Minor != other.Minor) return Minor.CompareTo(other.Minor);
            if (Build != other.Build) return Build.CompareTo(other.Build);
            return Revision.CompareTo(other.Revision);
        }

        public bool IsNewerThan(BRADELIA_Version other) => CompareTo(other) > 0;

        public bool IsNewerThanOrEqualTo(BRADELIA_Version other) => CompareTo(other) >= 0;

        public bool IsOlderThan(BRADELIA_Version other) => CompareTo(other) < 0;

        public static bool operator <=(BRADELIA_Version left, BRADELIA_Version right) => left is null || left.CompareTo(right) <= 0;

        public static bool operator >=(BRADELIA_Version left, BRADELIA_Version right) => left is null ? right is null : left.CompareTo(right) >= 0;

        /// <summary>
        /// For example "5.2.1.0"; settings backups use it in their file names.
        /// </summary>
        public override string ToString() => $"{Major}.{Minor}.{Build}.{Revision}";
    }
}
