using Newtonsoft.Json.Converters;

namespace Sollavo.Util.Serialization
{
    /// <summary>Writes enum values by name and reads them back from names or numbers.</summary>
    public class JsonEnumConverter : StringEnumConverter
    {
    }
}
