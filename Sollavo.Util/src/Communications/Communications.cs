// SplashScreenConfig imports this namespace; nothing in it is called. An empty namespace is not
// written into the assembly, so this marker holds it there.
namespace Sollavo.Util.Communications
{
    internal static class NamespaceMarker
    {
    }
}
