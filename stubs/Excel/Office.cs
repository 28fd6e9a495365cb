// Stand-in for Office core (Microsoft.Office.Core): the language settings Excel reports.
using System.Globalization;

namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID { msoLanguageIDInstall = 1, msoLanguageIDUI = 2 }

    public class LanguageSettings
    {
        /// <summary>LanguageID[id]: the LCID of the host's UI language.</summary>
        public LanguageIdIndexer LanguageID { get { return new LanguageIdIndexer(); } }

        public struct LanguageIdIndexer
        {
            public int this[MsoAppLanguageID id] { get { return CultureInfo.CurrentUICulture.LCID; } }
        }
    }
}
