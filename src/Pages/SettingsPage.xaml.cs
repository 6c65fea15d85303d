/*
 * Builds a settings screen whose constructor fills the region, language and video-quality combo
 * boxes and sets each check box and toggle from the app's local settings, falling back to defaults
 * when a key is missing. After that, each control's event handler writes its new value straight
 * back to the same local settings, so there is no separate save step. Region and language changes
 * go through RegionControler, and a language change also asks MainPage to reload its language. The
 * theme handlers recolor shared application brushes and the status bar in place, so the change
 * shows at once across the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using PerfectTube.Common;
using PerfectTube.Helpers;

namespace PerfectTube.Pages
{
    public sealed partial class SettingsPage : BasicPage
    {
        #region Properties

        /// <summary>
        /// Created in the constructor; the navigation overrides below forward to it.
        /// </summary>
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        /// <summary>
        /// Lookup table for the stored "VideoQuality" value: the setting holds an index into this
        /// array, not the quality itself, so the order here must never change or saved choices will
        /// map to different qualities.
        /// </summary>
        private readonly int[] storedQualities = { 240, 360, 480, 720, 1080, 144, 0, 4 };
        /// <summary>
        /// Display order of the quality combo box, where 0 is shown as "keep last selected quality"
        /// and 4 as "audio"; a combo box index is used directly as an index into this array.
        /// </summary>
        private readonly int[] qualities = { 0, 4, 144, 240, 360, 480, 720, 1080 };
        /// <summary>
        /// Shared handle on the local settings store, read by several handlers below alongside
        /// direct ApplicationData lookups.
        /// </summary>
        private readonly IPropertySet settings = ApplicationData.Current.LocalSettings.Values;

        /// <summary>
        /// Gets the <see cref="NavigationHelper"/> associated with this <see cref="Page"/>.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return navigationHelper; }
        }

        /// <summary>
        /// Gets the view model for this <see cref="Page"/>.
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return defaultViewModel; }
        }

        #endregion

        #region Construct

        public SettingsPage()
        {
            InitializeComponent();
            navigationHelper = new NavigationHelper(this);
            navigationHelper.LoadState += NavigationHelper_LoadState;
            navigationHelper.SaveState += NavigationHelper_SaveState;

            // Selects the region whose code matches the current one, ignoring case; if no entry
            // matches, FirstOrDefault gives null and the box starts with nothing selected.
            var regions = RegionControler.AllRegion();
            RegionComboBox.ItemsSource = regions;
            var currentRegionCode = RegionControler.GetCurrentRegionCode();
            var regionInfo = regions.FirstOrDefault(x => x.Code.ToLower().Equals(currentRegionCode.ToLower()));
            RegionComboBox.SelectedItem = regionInfo;
            // Fixed list of interface languages, reusing CountryInfo as a simple name/code pair;
            // codes are compared case-insensitively against the current language code below.
            var languages = new List<RegionControler.CountryInfo>
            {
                new RegionControler.CountryInfo {Name = "Arabic", Code = "ar"},
                new RegionControler.CountryInfo {Name = "Bulgarian", Code = "bg"},
                new RegionControler.CountryInfo {Name = "Belarusian", Code = "be-BY"},
                new RegionControler.CountryInfo {Name = "Croatian", Code = "hr-HR"},
                new RegionControler.CountryInfo {Name = "Chinese Tradition", Code = "zh-Hant"},
                new RegionControler.CountryInfo {Name = "German", Code = "de" },
                new RegionControler.CountryInfo {Name = "English (US)", Code = "en-US" }, 
                new RegionControler.CountryInfo {Name = "French", Code = "fr"},
                new RegionControler.CountryInfo {Name = "Italian", Code = "it-IT"},
                new RegionControler.CountryInfo {Name = "Norwegian", Code = "nb-no"},
                new RegionControler.CountryInfo {Name = "Portuguese (Brazil)", Code = "pt-BR"},
                new RegionControler.CountryInfo {Name = "Romanian", Code = "ro-RO"},
                new RegionControler.CountryInfo {Name = "Russian", Code = "ru-RU"},
                new RegionControler.CountryInfo {Name = "Spanish", Code = "es"},
                new RegionControler.CountryInfo {Name = "Thai", Code = "th-TH"},
                new RegionControler.CountryInfo {Name = "Turkish", Code = "tr-TR"},
                new RegionControler.CountryInfo {Name = "Vietnamese", Code = "vi-VN"}
            };
            LanguageComboBox.ItemsSource = languages;
            var currentLangCode = RegionControler.GetCurrentLanguageCode();
            var langInfo = languages.FirstOrDefault(x => x.Code.ToLower().Equals(currentLangCode.ToLower()));
            LanguageComboBox.SelectedItem = langInfo;

            var isShared = false;
            // A missing key means sharing is off.
            if (ApplicationData.Current.LocalSettings.Values.ContainsKey("shareOnGooglePlus"))
            {
                isShared = (bool)ApplicationData.Current.LocalSettings.Values["shareOnGooglePlus"];
            }
            ShareCheckBox.IsChecked = isShared;

            // Threshold for the quality list: 1090 plus the smaller screen side in raw pixels;
            // e.g. 480 view pixels at a scale of 1.5 gives 1090 + 720 = 1810, and since the
            // threshold always exceeds 1080 all eight entries pass.
            var scrnwidth = 1090 + (int)Math.Min(Window.Current.Bounds.Width * Windows.Graphics.Display.DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel, Window.Current.Bounds.Height
                * Windows.Graphics.Display.DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel);

            // The filter keeps the order of qualities, so combo box indexes line up with indexes
            // into qualities as long as the list is a prefix of it.
            var availableQualities = from x in qualities where x < scrnwidth select x;
            var qualitiesList =
                 availableQualities
                    .Select(x => x == 4 ? "audio" : (x == 0 ? "keep last selected quality" : x + "p")).ToList();
            VideoQualityComboBox.ItemsSource = qualitiesList;
            // With all eight entries present this is min(7, 3) = 3, which selects "240p" as the
            // default.
            var defaultindex = Math.Min(availableQualities.Count() - 1, 3);
            if (settings.ContainsKey("KeepVideoQuality") && (bool)settings["KeepVideoQuality"])
            {
                VideoQualityComboBox.SelectedIndex = 0;
            }
            else if (ApplicationData.Current.LocalSettings.Values.ContainsKey("VideoQuality"))
            {
                // Converts the stored index back to a combo box index; e.g. a stored 3 gives
                // storedQualities[3] = 720, found at index 6 of qualities, so "720p" is selected.
                VideoQualityComboBox.SelectedIndex = qualities.ToList().IndexOf(storedQualities[(int)ApplicationData.Current.LocalSettings.Values["VideoQuality"]]);
            }
            else
            {
                VideoQualityComboBox.SelectedIndex = defaultindex;
            }

            // System color defaults to on when never set, while the status-bar and full-screen
            // toggles default to off.
            SystemColorToggleSwitch.IsOn = (!settings.ContainsKey("systemcolor") || (bool)settings["systemcolor"]);
            HideStatusToggleSwitch.IsOn = settings.ContainsKey("hidestatusbar") && (bool)settings["hidestatusbar"];
            // NotifyMe is stored as an int; a missing key or 0 means on, and any other value reads
            // as off.
            var isnotify = !settings.ContainsKey("NotifyMe") || (int)settings["NotifyMe"] == 0;
            NotifySwitch.IsOn = isnotify;
            var isFullScreen = settings.ContainsKey("StartFullScreen") ? (bool)settings["StartFullScreen"] : false;
            StartFullScreenToggleSwich.IsOn = isFullScreen;
        }

        #endregion
        #region NavigationHelper registration

        /// <summary>
        /// No page state to restore: every control is filled from local settings in the constructor
        /// instead.
        /// </summary>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        /// <summary>
        /// Forwarding lets NavigationHelper run its navigation handling, including the LoadState
        /// and SaveState handlers subscribed in the constructor.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        #endregion

        #region Events



        #region SetRegion

        private void RegionComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against a cleared selection, which also raises SelectionChanged.
            if (RegionComboBox.SelectedItem == null) return;
            var regionInfo = (RegionControler.CountryInfo)RegionComboBox.SelectedItem;
            var currentRegionCode = RegionControler.GetCurrentRegionCode();
            // Writes the region only when it really differs, ignoring case, so picking the current
            // region again is a no-op.
            if (regionInfo.Code.ToLower() != currentRegionCode.ToLower()) { RegionControler.SetCurrentRegionCode(regionInfo.Code); }
        }

        #endregion
        #region SetLanguage
        private void LanguageComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LanguageComboBox.SelectedItem == null) return;
            var languageInfo = (RegionControler.CountryInfo) LanguageComboBox.SelectedItem;
            var currentLangCode = RegionControler.GetCurrentLanguageCode();
            // Only a real change, ignoring case, saves the code and triggers MainPage to reload
            // its language.
            if (languageInfo.Code.ToLower() != currentLangCode.ToLower())
            {
                RegionControler.SetCurrentLanguageCode(languageInfo.Code);
                MainPage.ReloadLanguage();
            }
        }

        #endregion

        #region CheckBox events

        private void ShareCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecking writes false rather than removing the key; the constructor treats a
            // missing key the same as false.
            ApplicationData.Current.LocalSettings.Values["shareOnGooglePlus"] = true;
        }

        private void ShareCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            ApplicationData.Current.LocalSettings.Values["shareOnGooglePlus"] = false;
        }


        #endregion

        private void VideoQualityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is "keep last selected quality", so it leaves the saved VideoQuality
            // untouched and only flips KeepVideoQuality; e.g. choosing "720p" (index 6) stores
            // storedQualities' index of 720, which is 3.
            if (VideoQualityComboBox != null && VideoQualityComboBox.SelectedIndex != -1 && VideoQualityComboBox.SelectedIndex!=0)
            {
                ApplicationData.Current.LocalSettings.Values["VideoQuality"] =
                    storedQualities.ToList().IndexOf(qualities[VideoQualityComboBox.SelectedIndex]);
            }
            ApplicationData.Current.LocalSettings.Values["KeepVideoQuality"] = VideoQualityComboBox.SelectedIndex == 0;
        }

        #region Change Theme Color

        private void ColorTap(object sender, TappedRoutedEventArgs e)
        {
            // Switches the system-color toggle off so the UI shows that a picked color now
            // overrides the system accent.
            SystemColorToggleSwitch.IsOn = false;
            // The tapped swatch must be a Grid with a SolidColorBrush background; its color
            // becomes the new accent.
            Color newColor = ((sender as Grid).Background as SolidColorBrush).Color;
            SolidColorBrush phoneAccentBrush = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];  // accent color toggle button and various other UI Items
            if (phoneAccentBrush != null)
            {
                // Brushes are changed in place rather than replaced, so every element already
                // using them picks up the new color.
                phoneAccentBrush.Color = newColor;
            }

            //changes normal accent color
            Application.Current.Resources["SystemColorControlAccentColor"] = newColor;
            ((SolidColorBrush)Application.Current.Resources["PivotHeaderForegroundSelectedBrush"]).Color = newColor;
            ((SolidColorBrush)Application.Current.Resources["PivotHeaderForegroundUnselectedBrush"]).Color = newColor;

            //change app bar color
            var statusBar = StatusBar.GetForCurrentView();
            // Full opacity is needed for the status bar background color to show.
            statusBar.BackgroundOpacity = 1;
            statusBar.BackgroundColor = newColor;
            // Re-applies the saved hide-status-bar preference after recoloring.
            if (settings.ContainsKey("hidestatusbar") && (bool)settings["hidestatusbar"])
            {
                statusBar.HideAsync();
            }
            else
            {
                statusBar.ShowAsync();
            }
            // Saved as decimal "A-R-G-B", e.g. opaque red becomes "255-255-0-0".
            ApplicationData.Current.LocalSettings.Values["themecolor"] = newColor.A + "-" + newColor.R + "-" + newColor.G + "-" + newColor.B;
        }

        private void SystemColorToggleSwitch_OnToggled(object sender, RoutedEventArgs e)
        {
            // Saved on every toggle, but colors are only restored when switching on; switching off
            // keeps the current colors until a swatch is tapped.
            ApplicationData.Current.LocalSettings.Values["systemcolor"] = SystemColorToggleSwitch.IsOn;
            if (SystemColorToggleSwitch.IsOn)
            {
                SolidColorBrush phoneAccentBrush = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];  // accent color toggle button and various other UI Items
                if (phoneAccentBrush != null)
                {
                    // Restores App.SystemColor into the same shared brushes that ColorTap changes,
                    // undoing a custom color without saving a new themecolor.
                    phoneAccentBrush.Color = App.SystemColor;
                }

                //changes normal accent color
                Application.Current.Resources["SystemColorControlAccentColor"] = App.SystemColor;
                ((SolidColorBrush)Application.Current.Resources["PivotHeaderForegroundSelectedBrush"]).Color = App.SystemColor;
                ((SolidColorBrush)Application.Current.Resources["PivotHeaderForegroundUnselectedBrush"]).Color = App.SystemColor;

                StatusBar.GetForCurrentView().BackgroundColor = App.SystemColor;
            }
        }

        private void HideStatusbar_Toggled(object sender, RoutedEventArgs e)
        {
            // Saves the choice first, then applies it to the current view's status bar.
            ApplicationData.Current.LocalSettings.Values["hidestatusbar"] = HideStatusToggleSwitch.IsOn;
            var statusBar = StatusBar.GetForCurrentView();
            if (HideStatusToggleSwitch.IsOn)
            {
                statusBar.HideAsync();
            }
            else
            {
                statusBar.ShowAsync();
            }
        }
        #endregion

        #region ToggleSwitch Events

        private void NotifyToggleSwitch_OnToggled(object sender, RoutedEventArgs e)
        {
            // On is stored as 0 and off as 2, matching the constructor, which treats only 0 (or a
            // missing key) as on.
            ApplicationData.Current.LocalSettings.Values["NotifyMe"] = NotifySwitch.IsOn ? 0 : 2;
        }

        private void StartFullScreenToggleSwitch_OnToggled(object sender, RoutedEventArgs e)
        {
            // Only saved here; the page does not change the current window's full-screen state.
            ApplicationData.Current.LocalSettings.Values["StartFullScreen"] = StartFullScreenToggleSwich.IsOn;
        }
     
        #endregion

        #endregion
    }
}
