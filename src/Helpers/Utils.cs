using System;
using System.IO;
using System.Linq;
using Windows.UI.Xaml;

namespace PerfectTube.Helpers
{
    public static class Utils
    {
        public static void RunDelay(double seconds, Action action)
        {
            RunDelay(TimeSpan.FromSeconds(seconds), action);
        }

        public static void RunDelay(TimeSpan delay, Action action)
        {
            var timer = new DispatcherTimer();
            timer.Interval = delay;
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }

        public static string MakeValidFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
            var result = new string((name ?? "").Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
            return result.Length == 0 ? "video" : result;
        }
    }
}
