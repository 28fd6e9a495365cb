using System;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    public class ApiVersion
    {
        public ApiVersion()
        {
        }

        /// <summary>
        /// Parses only the first two dot-separated parts, so "3.2.1" gives 3.2. A part that fails
        /// to parse leaves 0, so "x.5" gives 0.5. A null string throws.
        /// </summary>
        public ApiVersion(string version)
        {
            string[] lVersionValues = version.Split(new Char[]{'.'});
            if (lVersionValues.Length > 0)
                int.TryParse(lVersionValues[0], out m_majorVersion);

            if (lVersionValues.Length > 1)
                int.TryParse(lVersionValues[1], out m_minorVersion);
        }

        [XmlAttribute("MajorVersion")]
        public int MajorVersion { get { return m_majorVersion; } set { m_majorVersion = value; } }
        [XmlAttribute("MinorVersion")]
        public int MinorVersion { get { return m_minorVersion; } set { m_minorVersion = value; } }
        [XmlAttribute("MinimalMajorVersion")]
        public int MinimalMajorVersion { get { return m_minimalMajorVersion; } set { m_minimalMajorVersion = value; } }
        [XmlAttribute("MinimalMinorVersion")]
        public int MinimalMinorVersion { get { return m_minimalMinorVersion; } set { m_minimalMinorVersion = value; } }

        public override string ToString()
        {
            return string.Format("{0}.{1}", m_majorVersion, m_minorVersion);
        }

        /// <summary>
        /// Only the major and minor parts are compared; the minimal fields are ignored. GetHashCode
        /// is not overridden to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            ApiVersion lOther = obj as ApiVersion;
            if (lOther != null)
            {
                return MajorVersion == lOther.MajorVersion && MinorVersion == lOther.MinorVersion;
            }
            return base.Equals(obj);
        }

        public bool isOlderThan(ApiVersion other)
        {
            return MajorVersion < other.MajorVersion || 
                (MajorVersion == other.MajorVersion && MinorVersion < other.MinorVersion);

        }

        /// <summary>
        /// A positive MinimalMajorVersion switches to the minimum-version rule; with a minimum of
        /// 2.3, a version of 2.3 or 3.0 passes and 2.2 fails. Otherwise only the major part is
        /// compared, so 4.9 is compatible with 4.0.
        /// </summary>
        public bool isCompatible(ApiVersion other)
        {
            bool lIsCompatible = false;

            if (MinimalMajorVersion > 0)
            {
                // If the "other" MajorVersion is bigger than the required MinimalMajorVersion, it is compatible.
                // If it is the same, the other MinorVersion must not be smaller than the required MinimalMinorVersion.
                lIsCompatible = other.MajorVersion > MinimalMajorVersion || 
                    (other.MajorVersion == MinimalMajorVersion && other.MinorVersion >= MinimalMinorVersion);
            }
            else
            {
                // This checks if the caller of the method (i.e. the client of the Api) is prospectively "overknowing" the server. 
                // If this is the case we have a potential incompatibility
                lIsCompatible = other.MajorVersion <= MajorVersion;
            }

            return lIsCompatible;
        }

        int m_minorVersion;
        int m_majorVersion;
        int m_minimalMinorVersion;
        int m_minimalMajorVersion;
    }
}
