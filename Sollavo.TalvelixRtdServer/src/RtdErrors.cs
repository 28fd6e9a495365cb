using System;
using System.Linq;
using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// Puts the error codes of a query level on its topics as the cell text, "#DX: NOT FOUND#"
    /// for each code.
    /// </summary>
    public static class RtdErrors
    {
        public static void setErrors(ApiErrorList errors, TopicList topics)
        {
            foreach (Topic topic in topics)
            {
                setErrors(errors, topic);
            }
        }

        public static void setErrors(ApiErrorList errors, Topic topic)
        {
            topic.Result = String.Join(" ", errors.Select(code => "#DX: " + ApiErrors.getErrorMessageFromCode(code) + "#"));
        }
    }
}
