using System;
using System.Linq;
using MyToolkit.Controls.Html;
using MyToolkit.Html;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace PerfectTube.Helpers
{
    public class MyLinkGenerator : IControlGenerator
    {
        public Brush Foreground { get; set; }

        public DependencyObject[] CreateControls(HtmlNode node, IHtmlView htmlView)
        {
            string link;
            if (!node.Attributes.TryGetValue("href", out link))
            {
                link = "";
            }
            var text = string.Concat(node.Children.Select(c => c.Value));
            var block = new TextBlock { Text = string.IsNullOrEmpty(text) ? link : text, TextWrapping = TextWrapping.Wrap };
            if (Foreground != null)
            {
                block.Foreground = Foreground;
            }
            block.Tapped += async (sender, e) =>
            {
                if (Uri.IsWellFormedUriString(link, UriKind.Absolute))
                {
                    await Launcher.LaunchUriAsync(new Uri(link));
                }
            };
            return new DependencyObject[] { block };
        }
    }
}
