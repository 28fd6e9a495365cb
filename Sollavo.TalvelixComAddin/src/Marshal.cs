namespace Sollavo.TalvelixComAddin
{
    /// <summary>
    /// Releases the host's COM objects; objects that are not COM objects (a managed host's) have
    /// nothing to release.
    /// </summary>
    internal static class Marshal
    {
        public static int ReleaseComObject(object o)
        {
            return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0;
        }
    }
}
