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
                ApplicationData.Current.LocalSettings.Values["ApiServer"] = server.BaseUrl;
                Application.Start(p => new App());
                await ApplicationHost.LaunchAsync(string.Join(" ", args));
                await ApplicationHost.WaitForAsync(() => MainPage.StaticMainFrame?.Content != null, 20000);
                await Task.Delay(3000);
                await ApplicationHost.WaitForAsync(() => !Busy(Window.Current.Content), 20000);
                Console.Write(await ApplicationHost.RunAsync(() => Screen(Window.Current.Content)));
                ApplicationHost.Stop();
            }
        }

        private static bool Busy(DependencyObject element)
        {
            if (element is UIElement ui && ui.Visibility == Visibility.Collapsed)
            {
                return false;
            }
            return element is ProgressRing ring && ring.IsActive
                || Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).Any(i => Busy(VisualTreeHelper.GetChild(element, i)));
        }

        private static string Screen(DependencyObject root)
        {
            var text = new StringBuilder();
            Print(root, text, 0);
            return text.ToString();
        }

        private static void Print(DependencyObject element, StringBuilder text, int depth)
        {
            if (element is UIElement ui && ui.Visibility == Visibility.Collapsed)
            {
                return;
            }
            var indent = new string(' ', depth * 2);
            if (element is Page)
            {
                text.AppendLine(indent + "[" + element.GetType().Name + "]");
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
            var snippet = item?.GetType().GetProperty("Snippet")?.GetValue(item);
            var title = item?.GetType().GetProperty("Title")?.GetValue(item)
                ?? item?.GetType().GetProperty("Name")?.GetValue(item)
                ?? snippet?.GetType().GetProperty("Title")?.GetValue(snippet);
            return (title ?? item)?.ToString();
        }
    }
}
