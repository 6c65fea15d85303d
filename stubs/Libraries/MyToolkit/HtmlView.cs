// Stand-in for MyToolkit.Extended (WinRT): HtmlView / FixedHtmlTextBlock, which turn an HTML string into controls through generators.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using MyToolkit.Controls.Html;
using HtmlNode = MyToolkit.Html.HtmlNode;

namespace MyToolkit.Html
{
    public class HtmlNode
    {
        private HtmlNode(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public List<HtmlNode> Children { get; } = new List<HtmlNode>();

        public bool IsText { get; private set; }

        internal static HtmlNode From(HtmlAgilityPack.HtmlNode source)
        {
            var node = new HtmlNode(source.NodeType == HtmlAgilityPack.HtmlNodeType.Text ? WebUtility.HtmlDecode(source.InnerText) : source.Name)
            {
                IsText = source.NodeType == HtmlAgilityPack.HtmlNodeType.Text
            };
            foreach (var attribute in source.Attributes)
            {
                node.Attributes[attribute.Name] = WebUtility.HtmlDecode(attribute.Value);
            }
            foreach (var child in source.ChildNodes.Where(c => c.NodeType != HtmlAgilityPack.HtmlNodeType.Comment))
            {
                node.Children.Add(From(child));
            }
            return node;
        }
    }
}

namespace MyToolkit.Controls.Html
{
    public interface IHtmlView
    {
    }

    public interface IControlGenerator
    {
        DependencyObject[] CreateControls(HtmlNode node, IHtmlView htmlView);
    }

    public interface ISizeDependentControl
    {
    }
}

namespace MyToolkit.Controls
{
    public class HtmlView : ItemsControl, IHtmlView
    {
        private string _html;

        public HtmlView()
        {
            Loaded += (sender, e) =>
            {
                var context = SynchronizationContext.Current;
                if (context != null)
                {
                    context.Post(_ => Generate(), null);
                }
                else
                {
                    Generate();
                }
            };
        }

        public string Html
        {
            get { return _html; }
            set
            {
                _html = value;
                Generate();
            }
        }

        public Uri HtmlBaseUri { get; set; }

        public int ParagraphMargin { get; set; } = 6;

        public IDictionary<string, IControlGenerator> Generators { get; } = new Dictionary<string, IControlGenerator>();

        public List<ISizeDependentControl> SizeDependentControls { get; } = new List<ISizeDependentControl>();

        private void Generate()
        {
            Items.Clear();
            if (string.IsNullOrEmpty(_html))
            {
                return;
            }
            var document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(_html);
            var text = new StringBuilder();
            Walk(HtmlNode.From(document.DocumentNode), text);
            Flush(text);
        }

        private void Walk(HtmlNode node, StringBuilder text)
        {
            if (node.IsText)
            {
                text.Append(node.Value);
                return;
            }
            if (Generators.TryGetValue(node.Value, out var generator))
            {
                Flush(text);
                foreach (var control in generator.CreateControls(node, this) ?? new DependencyObject[0])
                {
                    Items.Add(control);
                }
                return;
            }
            var block = node.Value == "p" || node.Value == "div" || node.Value == "br";
            if (block)
            {
                Flush(text);
            }
            foreach (var child in node.Children)
            {
                Walk(child, text);
            }
            if (block)
            {
                Flush(text);
            }
        }

        private void Flush(StringBuilder text)
        {
            var value = text.ToString().Trim();
            text.Clear();
            if (value.Length > 0)
            {
                Items.Add(new TextBlock { Text = value, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, ParagraphMargin) });
            }
        }
    }

    public class FixedHtmlTextBlock : HtmlView
    {
    }
}

namespace MyToolkit.MyToolkit_Extended_WinRT_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type)
        {
            return null;
        }

        public IXamlType GetXamlType(string fullName)
        {
            return null;
        }
    }
}
