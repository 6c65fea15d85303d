/*
 * Supplies a type-lookup fallback and numbered read/write functions that give a XAML metadata
 * provider run-time access to types and property values. OtherProviders builds an ordered list of
 * five library metadata providers once. The two CheckOtherMetadataProviders methods walk that list
 * to resolve a type by name or by System.Type, preferring the first constructible match. Every
 * other method is a get_N or set_N function: it takes its target as object, casts it to the owning
 * type, and reads or writes one property value boxed as object. Warning 1591, about missing XML
 * documentation comments, is turned off for the whole file.
 */
#pragma warning disable 1591

namespace PerfectTube.PerfectTube_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        /// <summary>
        /// Backing store for OtherProviders. It stays null until that property is first read, then
        /// holds the same list for the lifetime of this object.
        /// </summary>
        private global::System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;

        /// <summary>
        /// Builds the provider list on first access and returns the cached list afterwards, so each
        /// of the five provider objects is constructed once per XamlTypeInfoProvider. Insertion
        /// order is the search order used by both CheckOtherMetadataProviders methods, which
        /// decides the result when two providers know the same type.
        /// </summary>
        private global::System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                // A null field is the only signal that the list has not been built. Once assigned,
                // the field is never reset, so this block does not run again.
                if(_otherProviders == null)
                {
                    _otherProviders = new global::System.Collections.Generic.List<Windows.UI.Xaml.Markup.IXamlMetadataProvider>();
                    // One local is reused so each provider is created and appended in turn.
                    global::Windows.UI.Xaml.Markup.IXamlMetadataProvider p;
                    // First in the list, so its constructible result wins over any later
                    // provider's result for the same lookup.
                    p = new global::Microsoft.AdMediator.WindowsPhone81.AdMediator_WindowsPhone81_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::Microsoft.Advertising.UniversalXamlAdControl_WindowsPhone_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::Microsoft.PlayerFramework.Microsoft_PlayerFramework_Universal_Core_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::MyToolkit.MyToolkit_Extended_WinRT_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    // Last in the list. Its constructible result is used only if none of the four
                    // before it returned one, and its non-constructible result replaces any
                    // earlier non-constructible match.
                    p = new global::RateMyApp.RateMyAppXAML_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                }
                return _otherProviders;
            }
        }

        /// <summary>
        /// Asks each provider in OtherProviders order and returns the first result whose
        /// IsConstructible is true, keeping non-constructible results only as a fallback. Example:
        /// the providers return null, non-constructible X, constructible Y, then two more results.
        /// The loop returns Y at the third provider and never queries the fourth or fifth. If only
        /// X and a later non-constructible Z were found, Z is returned.
        /// </summary>
        global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType;
            // Holds the latest non-constructible match. It stays null when no provider recognises
            // the name, and that null becomes the result.
            global::Windows.UI.Xaml.Markup.IXamlType xamlTypeToReturnIfConstructibleTypeNotFound = null;
            foreach(global::Windows.UI.Xaml.Markup.IXamlMetadataProvider p in OtherProviders)
            {
                // A provider that does not know the name returns null, and that provider is
                // skipped.
                xamlType = p.GetXamlType(typeName);
                if(xamlType != null)
                {
                    // A constructible type ends the search at once, so providers later in the list
                    // are not asked.
                    if(xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        // Overwrites any earlier non-constructible match, so the last such match
                        // wins, not the first.
                        xamlTypeToReturnIfConstructibleTypeNotFound = xamlType;
                    }
                }
            }
            // Null means no provider recognised the name. Otherwise the result is a type that
            // cannot be constructed, returned only because nothing constructible was found.
            return xamlTypeToReturnIfConstructibleTypeNotFound;
        }

        /// <summary>
        /// Same search order and precedence as CheckOtherMetadataProvidersForName, but keyed on a
        /// System.Type and calling each provider's GetXamlType(Type) overload.
        /// </summary>
        global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType;
            global::Windows.UI.Xaml.Markup.IXamlType xamlTypeToReturnIfConstructibleTypeNotFound = null;
            foreach(global::Windows.UI.Xaml.Markup.IXamlMetadataProvider p in OtherProviders)
            {
                xamlType = p.GetXamlType(type);
                if(xamlType != null)
                {
                    if(xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        xamlTypeToReturnIfConstructibleTypeNotFound = xamlType;
                    }
                }
            }
            // As with the name lookup, this is either null or the last non-constructible match
            // found.
            return xamlTypeToReturnIfConstructibleTypeNotFound;
        }



        /// <summary>
        /// Reads the value through a static getter that accepts any DependencyObject, not one
        /// control class, and boxes the bool result. A target that is not a DependencyObject throws
        /// InvalidCastException.
        /// </summary>
        object get_0_Tilt_IsTiltEnabled(object instance)
        {
            return global::Callisto.Effects.Tilt.GetIsTiltEnabled((global::Windows.UI.Xaml.DependencyObject)instance);
        }
        /// <summary>
        /// Value is unboxed as System.Boolean. A null Value throws NullReferenceException, and a
        /// boxed value of another type throws InvalidCastException, so the value must arrive as a
        /// boxed bool.
        /// </summary>
        void set_0_Tilt_IsTiltEnabled(object instance, object Value)
        {
            global::Callisto.Effects.Tilt.SetIsTiltEnabled((global::Windows.UI.Xaml.DependencyObject)instance, (global::System.Boolean)Value);
        }

        /// <summary>
        /// Same shape as the pair above, routed to the static SuppressTilt getter and setter, with
        /// the same bool unboxing rule on the setter.
        /// </summary>
        object get_1_Tilt_SuppressTilt(object instance)
        {
            return global::Callisto.Effects.Tilt.GetSuppressTilt((global::Windows.UI.Xaml.DependencyObject)instance);
        }
        void set_1_Tilt_SuppressTilt(object instance, object Value)
        {
            global::Callisto.Effects.Tilt.SetSuppressTilt((global::Windows.UI.Xaml.DependencyObject)instance, (global::System.Boolean)Value);
        }

        /// <summary>
        /// Background and Foreground are read and written through instance properties on the cast
        /// overlay, unlike the FeedbackOverlay members that follow.
        /// </summary>
        object get_2_FeedbackOverlay_Background(object instance)
        {
            return ((global::RateMyApp.Controls.FeedbackOverlay)instance).Background;
        }
        /// <summary>
        /// The value is cast as a reference type, so a null Value passes and is assigned as a null
        /// Brush. Any object that is not a Brush throws InvalidCastException.
        /// </summary>
        void set_2_FeedbackOverlay_Background(object instance, object Value)
        {
            ((global::RateMyApp.Controls.FeedbackOverlay)instance).Background = (global::Windows.UI.Xaml.Media.Brush)((global::Windows.UI.Xaml.Media.Brush)Value);
        }

        object get_3_FeedbackOverlay_Foreground(object instance)
        {
            return ((global::RateMyApp.Controls.FeedbackOverlay)instance).Foreground;
        }
        void set_3_FeedbackOverlay_Foreground(object instance, object Value)
        {
            ((global::RateMyApp.Controls.FeedbackOverlay)instance).Foreground = (global::Windows.UI.Xaml.Media.Brush)((global::Windows.UI.Xaml.Media.Brush)Value);
        }

        /// <summary>
        /// From here on, FeedbackOverlay members go through static GetX and SetX methods that take
        /// the overlay as first argument. That parameter is typed FeedbackOverlay, so other
        /// DependencyObjects fail the cast.
        /// </summary>
        object get_4_FeedbackOverlay_EnableAnimation(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetEnableAnimation((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_4_FeedbackOverlay_EnableAnimation(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetEnableAnimation((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.Boolean)Value);
        }

        object get_5_FeedbackOverlay_RatingYes(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetRatingYes((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_5_FeedbackOverlay_RatingYes(object instance, object Value)
        {
            // String setters cast rather than unbox, so a null Value is accepted and passed to the
            // static setter unchanged.
            global::RateMyApp.Controls.FeedbackOverlay.SetRatingYes((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_6_FeedbackOverlay_RatingNo(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetRatingNo((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_6_FeedbackOverlay_RatingNo(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetRatingNo((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_7_FeedbackOverlay_FeedbackYes(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackYes((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_7_FeedbackOverlay_FeedbackYes(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackYes((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_8_FeedbackOverlay_FeedbackNo(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackNo((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_8_FeedbackOverlay_FeedbackNo(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackNo((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_9_FeedbackOverlay_FeedbackTo(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackTo((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_9_FeedbackOverlay_FeedbackTo(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackTo((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_10_FeedbackOverlay_CompanyName(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetCompanyName((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_10_FeedbackOverlay_CompanyName(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetCompanyName((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        /// <summary>
        /// The Int32 result is boxed, so whoever reads it gets an object that must be unboxed as
        /// int.
        /// </summary>
        object get_11_FeedbackOverlay_FirstCount(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFirstCount((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_11_FeedbackOverlay_FirstCount(object instance, object Value)
        {
            // Unboxing requires a boxed Int32 exactly. A boxed long or double, even one holding 3,
            // throws InvalidCastException, and null throws NullReferenceException.
            global::RateMyApp.Controls.FeedbackOverlay.SetFirstCount((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.Int32)Value);
        }

        object get_12_FeedbackOverlay_ApplicationName(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetApplicationName((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_12_FeedbackOverlay_ApplicationName(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetApplicationName((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_13_FeedbackOverlay_SecondCount(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetSecondCount((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_13_FeedbackOverlay_SecondCount(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetSecondCount((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.Int32)Value);
        }

        object get_14_FeedbackOverlay_CountDays(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetCountDays((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_14_FeedbackOverlay_CountDays(object instance, object Value)
        {
            // This member is a Boolean, whatever its name suggests, so the setter unboxes to bool
            // and rejects numbers.
            global::RateMyApp.Controls.FeedbackOverlay.SetCountDays((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.Boolean)Value);
        }

        object get_15_FeedbackOverlay_VisibilityForDesign(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetVisibilityForDesign((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_15_FeedbackOverlay_VisibilityForDesign(object instance, object Value)
        {
            // Visibility is an enum, so Value is unboxed, and a null Value throws
            // NullReferenceException.
            global::RateMyApp.Controls.FeedbackOverlay.SetVisibilityForDesign((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::Windows.UI.Xaml.Visibility)Value);
        }

        object get_16_FeedbackOverlay_AnimationDuration(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetAnimationDuration((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_16_FeedbackOverlay_AnimationDuration(object instance, object Value)
        {
            // TimeSpan is a struct. The unboxed value is copied into the call, and a null Value
            // throws NullReferenceException.
            global::RateMyApp.Controls.FeedbackOverlay.SetAnimationDuration((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.TimeSpan)Value);
        }

        object get_17_FeedbackOverlay_IsVisible(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetIsVisible((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_17_FeedbackOverlay_IsVisible(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetIsVisible((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.Boolean)Value);
        }

        object get_18_FeedbackOverlay_IsNotVisible(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetIsNotVisible((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_18_FeedbackOverlay_IsNotVisible(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetIsNotVisible((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.Boolean)Value);
        }

        object get_19_FeedbackOverlay_RatingTitle(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetRatingTitle((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_19_FeedbackOverlay_RatingTitle(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetRatingTitle((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_20_FeedbackOverlay_RatingMessage1(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetRatingMessage1((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_20_FeedbackOverlay_RatingMessage1(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetRatingMessage1((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_21_FeedbackOverlay_RatingMessage2(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetRatingMessage2((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_21_FeedbackOverlay_RatingMessage2(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetRatingMessage2((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_22_FeedbackOverlay_FeedbackTitle(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackTitle((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_22_FeedbackOverlay_FeedbackTitle(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackTitle((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_23_FeedbackOverlay_FeedbackMessage1(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackMessage1((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_23_FeedbackOverlay_FeedbackMessage1(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackMessage1((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_24_FeedbackOverlay_FeedbackSubject(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackSubject((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_24_FeedbackOverlay_FeedbackSubject(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackSubject((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_25_FeedbackOverlay_FeedbackBody(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetFeedbackBody((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_25_FeedbackOverlay_FeedbackBody(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetFeedbackBody((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        object get_26_FeedbackOverlay_LanguageOverride(object instance)
        {
            return global::RateMyApp.Controls.FeedbackOverlay.GetLanguageOverride((global::RateMyApp.Controls.FeedbackOverlay)instance);
        }
        void set_26_FeedbackOverlay_LanguageOverride(object instance, object Value)
        {
            global::RateMyApp.Controls.FeedbackOverlay.SetLanguageOverride((global::RateMyApp.Controls.FeedbackOverlay)instance, (global::System.String)Value);
        }

        /// <summary>
        /// AdMediatorControl members are plain instance properties read directly on the cast
        /// control.
        /// </summary>
        object get_27_AdMediatorControl_Id(object instance)
        {
            return ((global::Microsoft.AdMediator.WindowsPhone81.AdMediatorControl)instance).Id;
        }
        /// <summary>
        /// Id is cast as string, so null is accepted and assigned.
        /// </summary>
        void set_27_AdMediatorControl_Id(object instance, object Value)
        {
            ((global::Microsoft.AdMediator.WindowsPhone81.AdMediatorControl)instance).Id = (global::System.String)Value;
        }

        /// <summary>
        /// Only getters are defined here for this member and the next one, so their values can be
        /// read but not assigned through these functions.
        /// </summary>
        object get_28_AdMediatorControl_AdSdkOptionalParameters(object instance)
        {
            return ((global::Microsoft.AdMediator.WindowsPhone81.AdMediatorControl)instance).AdSdkOptionalParameters;
        }
        object get_29_AdMediatorControl_AdSdkTimeouts(object instance)
        {
            return ((global::Microsoft.AdMediator.WindowsPhone81.AdMediatorControl)instance).AdSdkTimeouts;
        }
        /// <summary>
        /// Each TimeSpan getter unboxes instance, so instance must be a boxed TimeSpan; it reads
        /// the copy and boxes the result again. For a span of 1 day, 2 hours and 30 minutes, Days
        /// is 1, Hours 2, Minutes 30, and Seconds and Milliseconds are 0.
        /// </summary>
        object get_30_TimeSpan_Days(object instance)
        {
            return ((global::System.TimeSpan)instance).Days;
        }

        /// <summary>
        /// Hours is only the hour component, from -23 to 23, never a total; for 26.5 hours it is 2.
        /// Components carry the sign of the whole span, so minus 90 minutes gives Hours -1 and
        /// Minutes -30.
        /// </summary>
        object get_31_TimeSpan_Hours(object instance)
        {
            return ((global::System.TimeSpan)instance).Hours;
        }

        object get_32_TimeSpan_Milliseconds(object instance)
        {
            return ((global::System.TimeSpan)instance).Milliseconds;
        }

        object get_33_TimeSpan_Minutes(object instance)
        {
            return ((global::System.TimeSpan)instance).Minutes;
        }

        object get_34_TimeSpan_Seconds(object instance)
        {
            return ((global::System.TimeSpan)instance).Seconds;
        }

        /// <summary>
        /// Ticks is boxed as Int64, and one tick is 100 nanoseconds. So 26.5 hours is 95,400
        /// seconds, or 954,000,000,000 ticks.
        /// </summary>
        object get_35_TimeSpan_Ticks(object instance)
        {
            return ((global::System.TimeSpan)instance).Ticks;
        }

        /// <summary>
        /// The Total getters return the whole span as a boxed double with fractions kept. For 26.5
        /// hours, TotalDays is 1.0625, TotalHours 26.5, TotalMinutes 1590, TotalSeconds 95400 and
        /// TotalMilliseconds 95400000.
        /// </summary>
        object get_36_TimeSpan_TotalDays(object instance)
        {
            return ((global::System.TimeSpan)instance).TotalDays;
        }

        object get_37_TimeSpan_TotalHours(object instance)
        {
            return ((global::System.TimeSpan)instance).TotalHours;
        }

        object get_38_TimeSpan_TotalMilliseconds(object instance)
        {
            return ((global::System.TimeSpan)instance).TotalMilliseconds;
        }

        object get_39_TimeSpan_TotalMinutes(object instance)
        {
            return ((global::System.TimeSpan)instance).TotalMinutes;
        }

        object get_40_TimeSpan_TotalSeconds(object instance)
        {
            return ((global::System.TimeSpan)instance).TotalSeconds;
        }

        /// <summary>
        /// Each page getter casts to its own page class. Passing an instance of one page type to
        /// another page's accessor throws InvalidCastException.
        /// </summary>
        object get_41_MainPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.MainPage)instance).NavigationHelper;
        }

        object get_42_MainPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.MainPage)instance).DefaultViewModel;
        }

        /// <summary>
        /// ProtocolEvent is the only MainPage member here with a setter as well as a getter.
        /// </summary>
        object get_43_MainPage_ProtocolEvent(object instance)
        {
            return ((global::PerfectTube.MainPage)instance).ProtocolEvent;
        }
        /// <summary>
        /// The reference cast lets null through, so a null Value is stored as-is; any other
        /// argument type throws InvalidCastException.
        /// </summary>
        void set_43_MainPage_ProtocolEvent(object instance, object Value)
        {
            ((global::PerfectTube.MainPage)instance).ProtocolEvent = (global::Windows.ApplicationModel.Activation.ProtocolActivatedEventArgs)((global::Windows.ApplicationModel.Activation.ProtocolActivatedEventArgs)Value);
        }

        object get_44_AppListPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.MyApps.AppListPage)instance).NavigationHelper;
        }

        object get_45_AppListPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.MyApps.AppListPage)instance).DefaultViewModel;
        }

        object get_46_PromoteControl_RunToShow(object instance)
        {
            return ((global::PerfectTube.MyApps.PromoteControl)instance).RunToShow;
        }
        /// <summary>
        /// RunToShow is unboxed to int, so null or a boxed value that is not Int32 throws.
        /// </summary>
        void set_46_PromoteControl_RunToShow(object instance, object Value)
        {
            ((global::PerfectTube.MyApps.PromoteControl)instance).RunToShow = (global::System.Int32)((global::System.Int32)Value);
        }

        object get_47_About_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.About)instance).NavigationHelper;
        }

        object get_48_About_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.About)instance).DefaultViewModel;
        }

        object get_49_CategoryPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.CategoryPage)instance).NavigationHelper;
        }

        object get_50_CategoryPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.CategoryPage)instance).DefaultViewModel;
        }

        object get_51_ChannelCategoriesPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.ChannelCategoriesPage)instance).NavigationHelper;
        }

        object get_52_ChannelCategoriesPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.ChannelCategoriesPage)instance).DefaultViewModel;
        }

        object get_53_ChannelListPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.ChannelListPage)instance).NavigationHelper;
        }

        object get_54_ChannelListPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.ChannelListPage)instance).DefaultViewModel;
        }

        /// <summary>
        /// HtmlView members are instance properties read and written directly on the cast control.
        /// </summary>
        object get_55_HtmlView_Html(object instance)
        {
            return ((global::MyToolkit.Controls.HtmlView)instance).Html;
        }
        /// <summary>
        /// Html is cast as string, so null reaches the property setter unchanged.
        /// </summary>
        void set_55_HtmlView_Html(object instance, object Value)
        {
            ((global::MyToolkit.Controls.HtmlView)instance).Html = (global::System.String)((global::System.String)Value);
        }

        /// <summary>
        /// Generators and SizeDependentControls have getters only, so the returned references can
        /// be read but not reassigned through these functions.
        /// </summary>
        object get_56_HtmlView_Generators(object instance)
        {
            return ((global::MyToolkit.Controls.HtmlView)instance).Generators;
        }
        object get_57_HtmlView_SizeDependentControls(object instance)
        {
            return ((global::MyToolkit.Controls.HtmlView)instance).SizeDependentControls;
        }
        /// <summary>
        /// ParagraphMargin is an Int32: the getter boxes it, and the setter requires a boxed Int32.
        /// </summary>
        object get_58_HtmlView_ParagraphMargin(object instance)
        {
            return ((global::MyToolkit.Controls.HtmlView)instance).ParagraphMargin;
        }
        void set_58_HtmlView_ParagraphMargin(object instance, object Value)
        {
            ((global::MyToolkit.Controls.HtmlView)instance).ParagraphMargin = (global::System.Int32)((global::System.Int32)Value);
        }

        object get_59_HtmlView_HtmlBaseUri(object instance)
        {
            return ((global::MyToolkit.Controls.HtmlView)instance).HtmlBaseUri;
        }
        /// <summary>
        /// HtmlBaseUri requires a System.Uri object. A string holding an address fails the cast,
        /// because no conversion is done here.
        /// </summary>
        void set_59_HtmlView_HtmlBaseUri(object instance, object Value)
        {
            ((global::MyToolkit.Controls.HtmlView)instance).HtmlBaseUri = (global::System.Uri)((global::System.Uri)Value);
        }

        object get_60_ChannelPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.ChannelPage)instance).NavigationHelper;
        }

        object get_61_ChannelPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.ChannelPage)instance).DefaultViewModel;
        }

        object get_62_FeedDetailsPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.FeedDetailsPage)instance).NavigationHelper;
        }

        object get_63_FeedDetailsPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.FeedDetailsPage)instance).DefaultViewModel;
        }

        object get_64_HomePage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.HomePage)instance).NavigationHelper;
        }

        object get_65_HomePage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.HomePage)instance).DefaultViewModel;
        }

        object get_66_LoginPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.LoginPage)instance).NavigationHelper;
        }

        object get_67_LoginPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.LoginPage)instance).DefaultViewModel;
        }

        object get_68_MyPlaylistPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.MyPlaylistPage)instance).NavigationHelper;
        }

        object get_69_MyPlaylistPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.MyPlaylistPage)instance).DefaultViewModel;
        }

        object get_70_MySubscriptionsPage_NavigationHelper(object instance)
        {
            return ((global::PerfectTube.Pages.MySubscriptionsPage)instance).NavigationHelper;
        }

        object get_71_MySubscriptionsPage_DefaultViewModel(object instance)
        {
            return ((global::PerfectTube.Pages.MySubscriptionsPage)instance).DefaultViewModel;
        }

        /// <summary>
        /// MediaPlayer accessors map one to one onto instance properties. Setters unbox bool, enum
        /// or TimeSpan values, so a null Value throws NullReferenceException for each of them.
        /// </summary>
        object get_72_MediaPlayer_AudioCategory(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AudioCategory;
        }
        /// <summary>
        /// AudioCategory is an enum property, so Value must be a boxed AudioCategory.
        /// </summary>
        void set_72_MediaPlayer_AudioCategory(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AudioCategory = (global::Windows.UI.Xaml.Media.AudioCategory)((global::Windows.UI.Xaml.Media.AudioCategory)Value);
        }

        object get_73_MediaPlayer_IsAudioSelectionVisible(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsAudioSelectionVisible;
        }
        void set_73_MediaPlayer_IsAudioSelectionVisible(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsAudioSelectionVisible = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_74_MediaPlayer_IsFullScreenEnabled(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsFullScreenEnabled;
        }
        void set_74_MediaPlayer_IsFullScreenEnabled(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsFullScreenEnabled = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_75_MediaPlayer_IsPlayPauseVisible(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsPlayPauseVisible;
        }
        void set_75_MediaPlayer_IsPlayPauseVisible(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsPlayPauseVisible = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_76_MediaPlayer_IsFullScreen(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsFullScreen;
        }
        void set_76_MediaPlayer_IsFullScreen(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsFullScreen = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_77_MediaPlayer_IsFullScreenVisible(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsFullScreenVisible;
        }
        void set_77_MediaPlayer_IsFullScreenVisible(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsFullScreenVisible = (global::System.Boolean)((global::System.Boolean)Value);
        }

        /// <summary>
        /// InteractionType is an enum. The activation and deactivation modes are separate
        /// properties, each with its own accessor pair.
        /// </summary>
        object get_78_MediaPlayer_InteractiveActivationMode(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).InteractiveActivationMode;
        }
        void set_78_MediaPlayer_InteractiveActivationMode(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).InteractiveActivationMode = (global::Microsoft.PlayerFramework.InteractionType)((global::Microsoft.PlayerFramework.InteractionType)Value);
        }

        object get_79_MediaPlayer_InteractiveDeactivationMode(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).InteractiveDeactivationMode;
        }
        void set_79_MediaPlayer_InteractiveDeactivationMode(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).InteractiveDeactivationMode = (global::Microsoft.PlayerFramework.InteractionType)((global::Microsoft.PlayerFramework.InteractionType)Value);
        }

        /// <summary>
        /// AutoHideInterval is unboxed as TimeSpan. A plain number of seconds or milliseconds is
        /// rejected; the value must be a boxed TimeSpan.
        /// </summary>
        object get_80_MediaPlayer_AutoHideInterval(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AutoHideInterval;
        }
        void set_80_MediaPlayer_AutoHideInterval(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AutoHideInterval = (global::System.TimeSpan)((global::System.TimeSpan)Value);
        }

        object get_81_MediaPlayer_IsInteractive(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsInteractive;
        }
        void set_81_MediaPlayer_IsInteractive(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsInteractive = (global::System.Boolean)((global::System.Boolean)Value);
        }

        /// <summary>
        /// Getter-only. The property's object is returned as-is, not copied by this method.
        /// </summary>
        object get_82_MediaPlayer_AutoLoadPluginTypes(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AutoLoadPluginTypes;
        }

        /// <summary>
        /// The System.Type getters cast instance to Type and return one reflection property.
        /// AssemblyQualifiedName adds the assembly identity after the full name.
        /// </summary>
        object get_83_Type_AssemblyQualifiedName(object instance)
        {
            return ((global::System.Type)instance).AssemblyQualifiedName;
        }

        /// <summary>
        /// FullName is null for a generic type parameter, while Name still returns its name.
        /// </summary>
        object get_84_Type_FullName(object instance)
        {
            return ((global::System.Type)instance).FullName;
        }

        /// <summary>
        /// GenericParameterPosition throws InvalidOperationException unless IsGenericParameter is
        /// true, so this getter fails for ordinary types.
        /// </summary>
        object get_85_Type_GenericParameterPosition(object instance)
        {
            return ((global::System.Type)instance).GenericParameterPosition;
        }

        /// <summary>
        /// Returns an array that is empty for a type that is not a constructed generic. For a List
        /// of int it holds one entry, Int32.
        /// </summary>
        object get_86_Type_GenericTypeArguments(object instance)
        {
            return ((global::System.Type)instance).GenericTypeArguments;
        }

        object get_87_Type_HasElementType(object instance)
        {
            return ((global::System.Type)instance).HasElementType;
        }

        object get_88_Type_IsArray(object instance)
        {
            return ((global::System.Type)instance).IsArray;
        }

        object get_89_Type_IsByRef(object instance)
        {
            return ((global::System.Type)instance).IsByRef;
        }

        object get_90_Type_IsConstructedGenericType(object instance)
        {
            return ((global::System.Type)instance).IsConstructedGenericType;
        }

        object get_91_Type_IsGenericParameter(object instance)
        {
            return ((global::System.Type)instance).IsGenericParameter;
        }

        object get_92_Type_IsNested(object instance)
        {
            return ((global::System.Type)instance).IsNested;
        }

        object get_93_Type_IsPointer(object instance)
        {
            return ((global::System.Type)instance).IsPointer;
        }

        object get_94_Type_Namespace(object instance)
        {
            return ((global::System.Type)instance).Namespace;
        }

        /// <summary>
        /// TypeHandle is a RuntimeTypeHandle struct, so the caller receives a boxed copy.
        /// </summary>
        object get_95_Type_TypeHandle(object instance)
        {
            return ((global::System.Type)instance).TypeHandle;
        }

        /// <summary>
        /// Null for a top-level type, and set to the enclosing type for a nested one.
        /// </summary>
        object get_96_Type_DeclaringType(object instance)
        {
            return ((global::System.Type)instance).DeclaringType;
        }

        object get_97_Type_Name(object instance)
        {
            return ((global::System.Type)instance).Name;
        }

        /// <summary>
        /// Unlike AutoLoadPluginTypes, AutoLoadPlugins has a setter, which takes a boxed bool.
        /// </summary>
        object get_98_MediaPlayer_AutoLoadPlugins(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AutoLoadPlugins;
        }
        void set_98_MediaPlayer_AutoLoadPlugins(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).AutoLoadPlugins = (global::System.Boolean)((global::System.Boolean)Value);
        }

        /// <summary>
        /// Plugins is exposed through a getter alone.
        /// </summary>
        object get_99_MediaPlayer_Plugins(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).Plugins;
        }
        /// <summary>
        /// Casting to the IPlugin interface accepts any object that implements it, whatever its
        /// class.
        /// </summary>
        object get_100_IPlugin_MediaPlayer(object instance)
        {
            return ((global::Microsoft.PlayerFramework.IPlugin)instance).MediaPlayer;
        }
        /// <summary>
        /// A null Value passes the reference cast and is assigned to the plugin's MediaPlayer
        /// property.
        /// </summary>
        void set_100_IPlugin_MediaPlayer(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.IPlugin)instance).MediaPlayer = (global::Microsoft.PlayerFramework.MediaPlayer)((global::Microsoft.PlayerFramework.MediaPlayer)Value);
        }

        object get_101_MediaPlayer_IsCaptionSelectionEnabled(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsCaptionSelectionEnabled;
        }
        void set_101_MediaPlayer_IsCaptionSelectionEnabled(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsCaptionSelectionEnabled = (global::System.Boolean)((global::System.Boolean)Value);
        }

        /// <summary>
        /// IsCaptionSelectionAllowed, IsGoLiveAllowed and IsInfoAllowed have getters only, while
        /// the matching Enabled properties have setters as well.
        /// </summary>
        object get_102_MediaPlayer_IsCaptionSelectionAllowed(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsCaptionSelectionAllowed;
        }
        object get_103_MediaPlayer_IsZoomEnabled(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsZoomEnabled;
        }
        void set_103_MediaPlayer_IsZoomEnabled(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsZoomEnabled = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_104_MediaPlayer_IsGoLiveEnabled(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsGoLiveEnabled;
        }
        void set_104_MediaPlayer_IsGoLiveEnabled(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsGoLiveEnabled = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_105_MediaPlayer_IsGoLiveAllowed(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsGoLiveAllowed;
        }
        object get_106_MediaPlayer_IsInfoEnabled(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsInfoEnabled;
        }
        void set_106_MediaPlayer_IsInfoEnabled(object instance, object Value)
        {
            ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsInfoEnabled = (global::System.Boolean)((global::System.Boolean)Value);
        }

        object get_107_MediaPlayer_IsInfoAllowed(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsInfoAllowed;
        }
        /// <summary>
        /// IsMoreEnabled is exposed here through a getter alone, and its bool value is boxed on
        /// each call.
        /// </summary>
        object get_108_MediaPlayer_IsMoreEnabled(object instance)
        {
            return ((global::Microsoft.PlayerFramework.MediaPlayer)instance).IsMoreEnabled;
        }
    }
}
