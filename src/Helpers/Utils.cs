using System;
using System.IO;
using System.Linq;
using PerfectTube.MyApps;

namespace PerfectTube.Helpers
{
    public static class Utils
    {
        public static void RunDelay(double seconds, Action action)
        {
            PromoteControl.RunDelay(TimeSpan.FromSeconds(seconds), action);
        }

        public static string MakeValidFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
            var result = new string((name ?? "").Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();
            return result.Length == 0 ? "video" : result;
        }
    }
}
