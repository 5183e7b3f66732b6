using System;
using System.Web;
using System.Diagnostics;  // for Debug.Assert functions

namespace QuavaRia
{
    /// <summary>
    /// Builds lowercase, hyphenated, URL-encoded page names.
    /// </summary>
    public static class SeoHelpers
    {
        public static string ConvertPageNameToSeoFriendly(string pageName)
        {
            Debug.Assert(!string.IsNullOrEmpty(pageName));

            pageName = pageName.Trim();
            // " - " is collapsed to a single space first, so "A - B" becomes "a-b" and not
            // "a---b".
            pageName = pageName.Replace(" - ", " ");
            pageName = pageName.Replace(" ", "-");
            pageName = pageName.Replace("&", "-");
            pageName = StringHelpers.RemoveAdjacentDuplicateChars(pageName, '-'); 
                // replacing spaces with hyphens may lead to duplicate hyphens
            pageName = pageName.Replace("löw", "low-"); 
                // fix for low cal coffee table page and captured by google analytics
            pageName = pageName.ToLower();
            // Encoding is done last, so the hyphens and lowercasing above act on the raw text. Any
            // "%" escapes produced here are uppercase hex.
            pageName = HttpUtility.UrlEncode(pageName); // encodes characters like apostrophes and accents

            return pageName;
        }
    }
}
