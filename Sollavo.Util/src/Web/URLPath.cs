using System;
using System.Collections.Generic;
using System.Linq;

namespace Sollavo.Util.Web
{
    /// <summary>
    /// Editing of a URL's query string. A fragment (#...) stays at the end.
    /// </summary>
    public static class URLPath
    {
        /// <summary>
        /// Drops the query parameters with these names (exact match), keeping the others in order.
        /// </summary>
        public static string RemoveParametersFromUrl(string url, List<string> parameterNames)
        {
            string fragment;
            string query;
            string path = split(url, out query, out fragment);
            if (query == null)
            {
                return url;
            }

            var kept = query.Split('&').Where(p => p.Length > 0 && !parameterNames.Contains(p.Split('=')[0])).ToArray();
            return path + (kept.Length > 0 ? "?" + string.Join("&", kept) : string.Empty) + fragment;
        }

        /// <summary>
        /// Appends name=value pairs, escaped, to the query; a null value gives an empty one. A null
        /// URL is returned as it is.
        /// </summary>
        public static string AppendQueryToUrl(string url, Dictionary<string, string> query)
        {
            if (url == null || query == null || query.Count == 0)
            {
                return url;
            }

            string fragment;
            string existing;
            string path = split(url, out existing, out fragment);
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(existing))
            {
                parts.Add(existing);
            }
            foreach (KeyValuePair<string, string> pair in query)
            {
                parts.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? string.Empty));
            }
            return path + "?" + string.Join("&", parts) + fragment;
        }

        /// <summary>
        /// Splits "path?query#fragment"; query is null when there is no '?', fragment keeps its '#'.
        /// </summary>
        private static string split(string url, out string query, out string fragment)
        {
            int hash = url.IndexOf('#');
            fragment = hash >= 0 ? url.Substring(hash) : string.Empty;
            string rest = hash >= 0 ? url.Substring(0, hash) : url;
            int question = rest.IndexOf('?');
            query = question >= 0 ? rest.Substring(question + 1) : null;
            return question >= 0 ? rest.Substring(0, question) : rest;
        }
    }
}
