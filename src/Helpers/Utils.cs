using System;
using System.Collections.Generic;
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

        private static readonly HashSet<DispatcherTimer> Pending = new HashSet<DispatcherTimer>();

        public static void RunDelay(TimeSpan delay, Action action)
        {
            var timer = new DispatcherTimer();
            timer.Interval = delay;
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                Pending.Remove(timer);
                action();
            };
            Pending.Add(timer);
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
