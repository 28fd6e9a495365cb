namespace Sollavo.Util.Configuration
{
    /// <summary>The base address of a service, as reached from inside the network.</summary>
    public class UrlConfig
    {
        public string UrlInternal { get; set; }
    }
}
