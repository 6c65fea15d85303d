// Stand-in for RateMyApp.Controls.FeedbackOverlay (RateMyApp): the rating prompt overlay, keeping the settings it is given.
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace RateMyApp.Controls
{
    public class FeedbackOverlay : Control
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static bool GetEnableAnimation(FeedbackOverlay element)
        {
            return Get(element, "EnableAnimation", true);
        }

        public static void SetEnableAnimation(FeedbackOverlay element, bool value)
        {
            element._values["EnableAnimation"] = value;
        }

        public static string GetRatingYes(FeedbackOverlay element)
        {
            return Get<string>(element, "RatingYes", null);
        }

        public static void SetRatingYes(FeedbackOverlay element, string value)
        {
            element._values["RatingYes"] = value;
        }

        public static string GetRatingNo(FeedbackOverlay element)
        {
            return Get<string>(element, "RatingNo", null);
        }

        public static void SetRatingNo(FeedbackOverlay element, string value)
        {
            element._values["RatingNo"] = value;
        }

        public static string GetFeedbackYes(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackYes", null);
        }

        public static void SetFeedbackYes(FeedbackOverlay element, string value)
        {
            element._values["FeedbackYes"] = value;
        }

        public static string GetFeedbackNo(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackNo", null);
        }

        public static void SetFeedbackNo(FeedbackOverlay element, string value)
        {
            element._values["FeedbackNo"] = value;
        }

        public static string GetFeedbackTo(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackTo", null);
        }

        public static void SetFeedbackTo(FeedbackOverlay element, string value)
        {
            element._values["FeedbackTo"] = value;
        }

        public static string GetCompanyName(FeedbackOverlay element)
        {
            return Get<string>(element, "CompanyName", null);
        }

        public static void SetCompanyName(FeedbackOverlay element, string value)
        {
            element._values["CompanyName"] = value;
        }

        public static int GetFirstCount(FeedbackOverlay element)
        {
            return Get(element, "FirstCount", 5);
        }

        public static void SetFirstCount(FeedbackOverlay element, int value)
        {
            element._values["FirstCount"] = value;
        }

        public static string GetApplicationName(FeedbackOverlay element)
        {
            return Get<string>(element, "ApplicationName", null);
        }

        public static void SetApplicationName(FeedbackOverlay element, string value)
        {
            element._values["ApplicationName"] = value;
        }

        public static int GetSecondCount(FeedbackOverlay element)
        {
            return Get(element, "SecondCount", 10);
        }

        public static void SetSecondCount(FeedbackOverlay element, int value)
        {
            element._values["SecondCount"] = value;
        }

        public static bool GetCountDays(FeedbackOverlay element)
        {
            return Get(element, "CountDays", default(bool));
        }

        public static void SetCountDays(FeedbackOverlay element, bool value)
        {
            element._values["CountDays"] = value;
        }

        public static Visibility GetVisibilityForDesign(FeedbackOverlay element)
        {
            return Get(element, "VisibilityForDesign", Visibility.Collapsed);
        }

        public static void SetVisibilityForDesign(FeedbackOverlay element, Visibility value)
        {
            element._values["VisibilityForDesign"] = value;
        }

        public static TimeSpan GetAnimationDuration(FeedbackOverlay element)
        {
            return Get(element, "AnimationDuration", default(TimeSpan));
        }

        public static void SetAnimationDuration(FeedbackOverlay element, TimeSpan value)
        {
            element._values["AnimationDuration"] = value;
        }

        public static bool GetIsVisible(FeedbackOverlay element)
        {
            return Get(element, "IsVisible", default(bool));
        }

        public static void SetIsVisible(FeedbackOverlay element, bool value)
        {
            element._values["IsVisible"] = value;
        }

        public static bool GetIsNotVisible(FeedbackOverlay element)
        {
            return Get(element, "IsNotVisible", true);
        }

        public static void SetIsNotVisible(FeedbackOverlay element, bool value)
        {
            element._values["IsNotVisible"] = value;
        }

        public static string GetRatingTitle(FeedbackOverlay element)
        {
            return Get<string>(element, "RatingTitle", null);
        }

        public static void SetRatingTitle(FeedbackOverlay element, string value)
        {
            element._values["RatingTitle"] = value;
        }

        public static string GetRatingMessage1(FeedbackOverlay element)
        {
            return Get<string>(element, "RatingMessage1", null);
        }

        public static void SetRatingMessage1(FeedbackOverlay element, string value)
        {
            element._values["RatingMessage1"] = value;
        }

        public static string GetRatingMessage2(FeedbackOverlay element)
        {
            return Get<string>(element, "RatingMessage2", null);
        }

        public static void SetRatingMessage2(FeedbackOverlay element, string value)
        {
            element._values["RatingMessage2"] = value;
        }

        public static string GetFeedbackTitle(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackTitle", null);
        }

        public static void SetFeedbackTitle(FeedbackOverlay element, string value)
        {
            element._values["FeedbackTitle"] = value;
        }

        public static string GetFeedbackMessage1(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackMessage1", null);
        }

        public static void SetFeedbackMessage1(FeedbackOverlay element, string value)
        {
            element._values["FeedbackMessage1"] = value;
        }

        public static string GetFeedbackSubject(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackSubject", null);
        }

        public static void SetFeedbackSubject(FeedbackOverlay element, string value)
        {
            element._values["FeedbackSubject"] = value;
        }

        public static string GetFeedbackBody(FeedbackOverlay element)
        {
            return Get<string>(element, "FeedbackBody", null);
        }

        public static void SetFeedbackBody(FeedbackOverlay element, string value)
        {
            element._values["FeedbackBody"] = value;
        }

        public static string GetLanguageOverride(FeedbackOverlay element)
        {
            return Get<string>(element, "LanguageOverride", null);
        }

        public static void SetLanguageOverride(FeedbackOverlay element, string value)
        {
            element._values["LanguageOverride"] = value;
        }

        private static T Get<T>(FeedbackOverlay element, string name, T fallback)
        {
            return element._values.TryGetValue(name, out var value) ? (T)value : fallback;
        }
    }
}

namespace RateMyApp.RateMyAppXAML_XamlTypeInfo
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
