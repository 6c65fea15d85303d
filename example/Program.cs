using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PerfectTube;
using PerfectTube.Stubs.Server;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Example
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            using (var server = StandInServer.Start())
            {
                ApplicationData.Current.LocalSettings.Values["ApiServer"] = "https://apps.example";
                Application.Start(p => new App());
                if (args.Length > 1 && args[0] == "--protocol")
                {
                    await ApplicationHost.ActivateAsync(new Uri(args[1]));
                }
                else
                {
                    var arguments = string.Join(" ", args);
                    // A "video:" argument passes the text after the six-character prefix as the
                    // tile id, so "video:abc" becomes "abc". Any other argument string uses "App".
                    await ApplicationHost.LaunchAsync(arguments, arguments.StartsWith("video:") ? arguments.Substring(6) : "App");
                }
                await ApplicationHost.WaitForAsync(() => MainPage.StaticMainFrame?.Content != null, 20000);
                string screen = null, last;
                var deadline = DateTime.UtcNow.AddSeconds(20);
                // Takes a snapshot once a second until two snapshots in a row match or 20 seconds
                // pass. The printed screen is then the settled one.
                do
                {
                    last = screen;
                    await Task.Delay(1000);
                    screen = await ApplicationHost.RunAsync(() => Screen(Window.Current.Content));
                }
                while (screen != last && DateTime.UtcNow < deadline);
                Console.Write(screen);
                ApplicationHost.Stop();
            }
        }

        private static string Screen(DependencyObject root)
        {
            var text = new StringBuilder();
            Print(root, text, 0);
            return text.ToString();
        }

        private static void Print(DependencyObject element, StringBuilder text, int depth)
        {
            // A collapsed element is skipped together with its whole subtree.
            if (element is UIElement ui && ui.Visibility == Visibility.Collapsed)
            {
                return;
            }
            var indent = new string(' ', depth * 2);
            if (element is Page)
            {
                text.AppendLine(indent + "[" + element.GetType().Name + "]");
                // Depth grows only under a Page, so indentation follows page nesting rather than
                // every visual level.
                depth++;
            }
            else if (element is TextBlock block && !string.IsNullOrWhiteSpace(block.Text))
            {
                text.AppendLine(indent + block.Text.Trim());
            }
            else if (element is ItemsControl list && list.ItemsSource is IEnumerable items && !(element is Pivot))
            {
                foreach (var item in items)
                {
                    text.AppendLine(indent + "- " + Describe(item));
                }
                return;
            }
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Print(VisualTreeHelper.GetChild(element, i), text, depth);
            }
        }

        private static string Describe(object item)
        {
            // Uses Title first, then Name, then Snippet.Title, and finally the item's own
            // ToString. A null item gives null.
            var snippet = item?.GetType().GetProperty("Snippet")?.GetValue(item);
            var title = item?.GetType().GetProperty("Title")?.GetValue(item)
                ?? item?.GetType().GetProperty("Name")?.GetValue(item)
                ?? snippet?.GetType().GetProperty("Title")?.GetValue(snippet);
            return (title ?? item)?.ToString();
        }
    }
}
