// Stand-in for MyToolkit.Utilities (MyToolkit): the query-string parser for a URL.
using System.Collections.Generic;

namespace MyToolkit.Utilities
{
    public static class UriExtensions
    {
        public static Dictionary<string, string> ParseQueryString(this string url)
        {
            var result = new Dictionary<string, string>();
            var query = url.Replace("&amp;", "&");
            query = query.Contains("?") ? query.Substring(query.IndexOf('?') + 1) : query;
            foreach (var pair in query.Split('&'))
            {
                var index = pair.IndexOf('=');
                if (index > 0)
                {
                    result[pair.Substring(0, index)] = pair.Substring(index + 1);
                }
            }
            return result;
        }
    }
}
