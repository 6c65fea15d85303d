// Stand-in for GoogleAnalytics (Google Analytics SDK for Windows Phone): a tracker whose hits go nowhere, as nothing here reads them.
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
        public void SendEvent(string category, string action, string label, long value)
        {
        }
    }
}
