/*
 * Replaces every match of a substring under a chosen StringComparison by copying the text between
 * matches into a builder.
 */
using System;
using System.Text;

namespace Sollavo.Util
{
    public static class StringUtils
    {
        /// <summary>Replaces every occurrence of oldValue, compared as comparison says.</summary>
        public static string replace(string text, string oldValue, string newValue, StringComparison comparison)
        {
            if (String.IsNullOrEmpty(text) || String.IsNullOrEmpty(oldValue)) return text;
            var result = new StringBuilder();
            int start = 0, index;
            // The search resumes after each match, so matches never overlap and newValue is never
            // searched again. Replacing "aa" in "aaa" makes one replacement and keeps the final
            // "a". A null newValue appends nothing.
            while ((index = text.IndexOf(oldValue, start, comparison)) >= 0)
            {
                result.Append(text, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }
            return result.Append(text, start, text.Length - start).ToString();
        }
    }
}
