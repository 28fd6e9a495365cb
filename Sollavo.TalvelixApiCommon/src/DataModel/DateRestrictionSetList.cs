using Sollavo.Util.BaseTypes;

namespace Sollavo.TalvelixApiCommon.DataModel
{
    /// <summary>
    /// A named list of DateRestrictionSet objects.
    /// </summary>
    public class DateRestrictionSetList : NamedCollection<DateRestrictionSet>
    {

    }
}
