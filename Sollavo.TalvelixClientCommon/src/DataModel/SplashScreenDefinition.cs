using System;
using System.Collections.Generic;
using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixClientCommon.DataModel
{
    /// <summary>
    /// The splash screen the server asks for after login: the page, its size and time-out,
    /// and the API session's cookies, so that the add-in can open the page in that session.
    /// Kept in the serialised SharedData that the RTD server writes and the add-in reads.
    /// </summary>
    [Serializable]
    public class SplashScreenDefinition
    {
        public SplashScreenDefinition()
        {
        }

        public SplashScreenDefinition(SplashScreenConfig config, Dictionary<string, string> cookies)
        {
            Url = config.Url;
            Width = config.Width;
            Height = config.Height;
            TimeOut = config.TimeOut;
            CloseElementId = config.CloseElementId;
            foreach (KeyValuePair<string, string> cookie in cookies)
            {
                Cookies.Add(cookie.Key + "=" + cookie.Value);
            }
        }

        public string Url { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int TimeOut { get; set; }

        public string CloseElementId { get; set; }

        /// <summary>
        /// The cookies as name=value pairs.
        /// </summary>
        public List<string> Cookies { get; set; } = new List<string>();
    }
}
