// Stand-in for the Windows Phone 8.1 system theme: the brushes and text styles that views and code look up by key.
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    internal static class ThemeResources
    {
        private static ResourceDictionary _dictionary;

        public static ResourceDictionary Dictionary
        {
            get
            {
                if (_dictionary == null)
                {
                    Reset();
                }
                return _dictionary;
            }
        }

        public static void Reset()
        {
            var accent = Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2);
            var d = new ResourceDictionary();
            _dictionary = d;
            d["SystemColorControlAccentColor"] = accent;
            d["PhoneAccentBrush"] = new SolidColorBrush(accent);
            d["PhoneBackgroundBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0, 0, 0));
            d["PhoneForegroundBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            d["PhoneChromeBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0x1F, 0x1F, 0x1F));
            d["ApplicationPageBackgroundThemeBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0, 0, 0));
            d["PivotHeaderForegroundSelectedBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            d["PivotHeaderForegroundUnselectedBrush"] = new SolidColorBrush(Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF));
            d["BaseTextBlockStyle"] = TextStyle(14.5);
            d["BodyTextBlockStyle"] = TextStyle(14.5);
            d["ListViewItemTextBlockStyle"] = TextStyle(22);
            d["TitleTextBlockStyle"] = TextStyle(14.5);
            d["SubheaderTextBlockStyle"] = TextStyle(26.67);
            d["HeaderTextBlockStyle"] = TextStyle(46.67);
        }

        private static Style TextStyle(double fontSize)
        {
            var style = new Style(typeof(TextBlock));
            style.Setters.Add(new Setter { PropertyName = "FontSize", Value = fontSize });
            style.Setters.Add(new Setter { PropertyName = "TextWrapping", Value = TextWrapping.Wrap });
            return style;
        }
    }
}
