// Stand-in for GoogleAnalytics (Google Analytics SDK for Windows Phone): the tracker keeps the hits it is given in memory.
using System.Collections.Generic;

namespace GoogleAnalytics
{
    public static class EasyTracker
    {
        private static readonly Tracker Tracker = new Tracker();

        public static Tracker GetTracker()
        {
            return Tracker;
        }
    }

    public class Tracker
    {
        private readonly List<string> _hits = new List<string>();

        public IReadOnlyList<string> Hits
        {
            get
            {
                lock (_hits)
                {
                    return _hits.ToArray();
                }
            }
        }

        public void SendEvent(string category, string action, string label, long value)
        {
            lock (_hits)
            {
                _hits.Add($"event/{category}/{action}/{label}/{value}");
            }
        }
    }
}
