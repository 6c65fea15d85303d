// Stand-in for YoutubeExplode.Internal (YoutubeExplode 4.x): the string helpers, public as in the app's fork.
using System;
using System.Text.RegularExpressions;

namespace YoutubeExplode.Internal
{
    public static class Extensions
    {
        public static string SubstringAfter(this string s, string sub, StringComparison comparison = StringComparison.Ordinal)
        {
            var index = s.IndexOf(sub, comparison);
            return index < 0 ? string.Empty : s.Substring(index + sub.Length);
        }

        public static string SubstringUntil(this string s, string sub, StringComparison comparison = StringComparison.Ordinal)
        {
            var index = s.IndexOf(sub, comparison);
            return index < 0 ? s : s.Substring(0, index);
        }

        public static string StripNonDigit(this string s)
        {
            return Regex.Replace(s, "\\D", string.Empty);
        }
    }
}
