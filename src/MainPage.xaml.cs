/*
 * Hosts the app shell page: a content frame for ordinary pages, a separate player frame, two
 * slide-in side menus (video categories and account commands) and an ad banner with a purchase
 * path. The constructor wires storyboard completion handlers, starts the ad-check timer for
 * non-full versions, then starts three tasks without awaiting them: loading categories, refreshing
 * API credentials from a settings server and registering a background notification task. A static
 * `_instance` and static frames let other pages drive the menus, player and ads through static
 * wrappers. The static `CurrentScreen` records which side menu is open, and gestures, buttons and
 * storyboard handlers all read and write it.
 */
using Google.Apis.Discovery;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using Microsoft.AdMediator.Core.Events;
using Microsoft.Advertising.WinRT.UI;
using Microsoft.PlayerFramework;
using Newtonsoft.Json;
using PerfectTube.Common;
using PerfectTube.Helpers;
using PerfectTube.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Background;
using Windows.ApplicationModel.Resources;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using YoutubeExplode.Models;
using Storyboard = Windows.UI.Xaml.Media.Animation.Storyboard;
using DoubleAnimation = Windows.UI.Xaml.Media.Animation.DoubleAnimation;
using GoogleAnalytics;
using HtmlAgilityPack;
using VungleSDK;
using Microsoft.AdMediator.WindowsPhone81;
using Windows.Web.Http;

namespace PerfectTube
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Shared resource loader for the localized menu titles and dialog texts used by the
        /// handlers below.
        /// </summary>
        private readonly ResourceLoader loader = new ResourceLoader();
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel;
        public ProtocolActivatedEventArgs ProtocolEvent { get; set; }
        /// <summary>
        /// Set in the constructor. Every static wrapper (`HideAllMenu`, `ClosePlayer`,
        /// `ShowFullAds` and the rest) dereferences it, so a MainPage must be constructed before
        /// any of them is called.
        /// </summary>
        private static MainPage _instance;
        /// <summary>
        /// Static so other pages can check whether a side menu is open. Handlers often set it
        /// before the matching storyboard finishes, so it reflects the intended state rather than
        /// the visible one.
        /// </summary>
        public static Screen CurrentScreen = Screen.MainScreen;
        /// <summary>
        /// True while the player is shown in full (set by ShowPlayerStoryboard, cleared by
        /// HidePlayerStoryboard). The swipe-to-dismiss gestures on PlayerFrame act only while it is
        /// false.
        /// </summary>
        private bool _showPlayer;

        private ObservableCollection<VideoCategory> categories;

        /// <summary>
        /// Fires every five seconds to check whether a banner ad has rendered, and decides whether
        /// the close button is shown.
        /// </summary>
        private DispatcherTimer timerCloseAdButton;
        private VungleAd sdkInstance;
        /// <summary>
        /// Set by the video ad SDK's playable-changed event. `_ShowFullAds` tries that SDK first
        /// when this is true.
        /// </summary>
        private bool adPlayable;
        /// <summary>
        /// Becomes true when the interstitial reports Ready. `_ShowFullAds` clears it after showing
        /// an ad and requests the next one.
        /// </summary>
        private bool adMsPlayable;
        private InterstitialAd MyVideoAd;
        private string MyAppId;
        private string MyAdUnitId;

        /// <summary>
        /// Static copies of the XAML frames, so other pages can navigate or inspect them without a
        /// MainPage reference.
        /// </summary>
        public static Frame StaticPlayerFrame;
        public static Frame StaticMainFrame;
        private MediaPlayer CurrentMediaElement;
        /// <summary>
        /// Cached on the first swipe of the mini player, then reused by later deltas.
        /// </summary>
        private CompositeTransform PlayerFrameTransform;

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// The order matters: the frames are registered with SuspensionManager before any
        /// navigation, the list sources are set before data loads, and the storyboard handlers are
        /// attached before anything can start a storyboard. LoadData, updateApiKey and
        /// RegisterBackgroundTask are not awaited, so the constructor returns before any of them
        /// finishes.
        /// </summary>
        public MainPage()
        {
            this.InitializeComponent();
            _instance = this;

            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            this.defaultViewModel = new ObservableDictionary();

            StaticMainFrame = MainFrame;
            StaticPlayerFrame = PlayerFrame;
            SuspensionManager.RegisterFrame(MainFrame, "MainFrame");
            // The player frame starts hidden. ShowPlayerStoryboard makes it visible when a video
            // opens.
            PlayerFrame.Visibility = Visibility.Collapsed;

            categories = new ObservableCollection<VideoCategory>();
            CatListView.ItemsSource = categories;
            CatListView.ManipulationCompleted += CatListView_OnManipulationCompleted;
            // Picks the initial menu from the current login state. LoadData and UserOnLogined
            // replace it once the login state is known.
            MeListView.ItemsSource = App.User.IsLogined ? MyCommand.GetLoginList() : MyCommand.GetVisitorList();

            MoveOutPlayerStoryboard.Completed += MoveOutPlayerStoryboard_Completed;
            HidePlayerStoryboard.Completed += HidePlayerStoryboard_Completed;
            ShowPlayerStoryboard.Completed += ShowPlayerStoryboard_Completed;
            HideMeStoryboard.Completed += HideMeStoryboard_Completed;
            HideCategoryStoryboard.Completed += HideCategoryStoryboard_Completed;
            ShowMeStoryboard.Completed += ShowMeStoryboard_Completed;
            ShowCategoryStoryboard.Completed += ShowCategoryStoryboard_Completed;

            timerCloseAdButton = new DispatcherTimer();
            timerCloseAdButton.Interval = TimeSpan.FromSeconds(5);
            timerCloseAdButton.Tick += TimerCloseAdButton_Tick;
            // Only the non-full version starts the timer that checks the banner, so buyers never
            // see the close button logic run.
            if (!App.IsFull())
            {
                timerCloseAdButton.Start();
            }
            AdsGrid.Visibility = App.IsFull() ? Visibility.Collapsed : Visibility.Visible;

            Window.Current.Activated += Current_Activated;

            LoadData();
            updateApiKey();
            RegisterBackgroundTask();
        }

        /// <summary>
        /// Downloads a text file from the server stored under "ApiServer" in local settings, or
        /// from the built-in default. It drops the first character, base64-decodes the rest as
        /// UTF-8 and parses it as a JSON list of client id, secret and API key sets. It swaps
        /// credentials only when the saved client id is missing or absent from the new list. It
        /// does not swap just because the random pick differs, so a signed-in user keeps their
        /// session while their client id is still listed. Any network, decoding or parsing error is
        /// swallowed and the current credentials stay in place.
        /// </summary>
        private async void updateApiKey()
        {
            try
            {
                var httpClient = new HttpClient();
                var apiServer = ApplicationData.Current.LocalSettings.Values["ApiServer"] as string ?? "https://203.0.113.10";
                var content = await httpClient.GetStringAsync(new Uri(apiServer.TrimEnd('/') + "/tube/api.txt"));
                // `Substring(1)` skips the first character of the response before base64 decoding,
                // so the payload must carry one leading character ahead of the base64 text.
                var bytes = Convert.FromBase64String(content.Substring(1));
                var decodedString = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                try
                {
                    var list = JsonConvert.DeserializeObject<List<YoutubeService.CustomApiKey>>(decodedString);
                    // An empty list changes no credentials but is still saved below. A null
                    // result, such as from a literal "null" body, throws on `Count`, and the inner
                    // catch then skips the save.
                    if (list.Count > 0)
                    {
                        var rand = new Random();
                        var key = list[rand.Next(list.Count)];
                        var appkv = ApplicationData.Current.LocalSettings.Values;
                        var oldClientId = (string)appkv["SaveClientId"];
                        // The `All` check means credentials switch only when no entry in the new
                        // list matches the stored client id.
                        if (oldClientId == null || list.All(k => k.clientId != oldClientId))
                        {
                            // Logout
                            if (App.User.IsLogined)
                            {
                                App.User.IsLogined = false;
                                App.User.Logout();
                                MeListView.ItemsSource = MyCommand.GetVisitorList();
                            }

                            // change api
                            appkv["SaveClientId"] = key.clientId;
                            appkv["SaveClientSecret"] = key.clientSecret;
                            YoutubeService.ClientId = key.clientId;
                            YoutubeService.ClientSecret = key.clientSecret;
                            YoutubeService.ApiKey = key.apiKey;
                        }
                    }

                    // save new
                    ApplicationData.Current.LocalSettings.Values["apikey"] = decodedString;

                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hit-tests the point (100, 100) inside AdsGrid, converted into the frame's coordinates,
        /// against AdsLayout's visual tree. If nothing lies at that point, the red close button is
        /// shown. If an element is found there, the button is hidden. Errors during the conversion
        /// are ignored, so the button keeps its last state.
        /// </summary>
        private void TimerCloseAdButton_Tick(object sender, object e)
        {
            try
            {
                var point = AdsGrid.TransformToVisual(Frame).TransformPoint(new Point(100, 100));
                var elements = VisualTreeHelper.FindElementsInHostCoordinates(point, AdsLayout);
                var count = elements.Count();
                RedButton.Visibility = count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
            }
        }

        private void SdkInstance_Diagnostic(object sender, DiagnosticLogEvent e)
        {
        }

        private void MyVideoAd_AdReady(object sender, object e)
        {
            // Checks the state again, so the flag is set only when the interstitial is really
            // ready.
            if (InterstitialAdState.Ready == MyVideoAd.State)
            {
                adMsPlayable = true;
            }
        }

        private void SdkInstance_OnAdStart(object sender, AdEventArgs e)
        {
            
        }

        /// <summary>
        /// When a video ad ends, `PlayerPage.WaitForPause` is raised so the player pauses instead
        /// of resuming on its own.
        /// </summary>
        private async void SdkInstance_OnAdEnd(object sender, AdEndEventArgs e)
        {
            // Force pause
            PlayerPage.WaitForPause = true;
        }

        private async void SdkInstance_OnAdPlayableChanged(object sender, AdPlayableEventArgs e)
        {
            try
            {
                // Stores the SDK's playable flag and reports it to analytics. The button update is
                // marshalled to the UI thread, since this event may arrive off the dispatcher.
                adPlayable = e.AdPlayable;
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("VungleAd", "LoadAd", this.adPlayable.ToString(), 1);
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => ChangeButtonsState());
            }
            catch (Exception)
            {
            }
        }

        private async void ChangeButtonsState()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When the window is activated by code, the banner layout is shown again. This undoes the
        /// collapse done by the "No" choice in AddCloseTapped.
        /// </summary>
        private void Current_Activated(object sender, WindowActivatedEventArgs e)
        {
            if (e.WindowActivationState == Windows.UI.Core.CoreWindowActivationState.CodeActivated)
            {
                AdsLayout.Visibility = Visibility.Visible;
            }
        }

        private void MainPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Subscribes to login events before anything else, so a login that completes during the
        /// wait still swaps the menu. The one-second delay gives user initialisation time to settle
        /// before the login state is read. The region is updated before categories load, because
        /// LoadCategories uses the region and language codes it sets.
        /// </summary>
        private async Task LoadData()
        {
            App.User.Logined += UserOnLogined;
            await Task.Delay(1000);

            MeListView.DataContext = App.User;
            if (App.User.IsLogined)
            {
                MeListView.ItemsSource = MyCommand.GetLoginList();
            }
            await RegionControler.UpdateAutomaticRegion();
            await LoadCategories();
        }

        /// <summary>
        /// Clears the bound collection, queries video categories for the current region and
        /// language, and keeps only those whose snippet is assignable. On any error the list stays
        /// empty or partly filled.
        /// </summary>
        private async Task LoadCategories()
        {
            try
            {
                // Clearing first lets a later call from `_ReloadLanguage` replace the categories
                // instead of appending duplicates.
                categories.Clear();
                var listRequest = YoutubeService.GetVisitorYouTubeService().VideoCategories.List("snippet");
                listRequest.RegionCode = RegionControler.GetCurrentRegionCode();
                listRequest.Hl = RegionControler.GetCurrentLanguageCodeForGooogle();
                var response = await listRequest.ExecuteAsync();
                foreach (var item in response.Items)
                {
                    if (item.Snippet.Assignable == true)
                    {
                        categories.Add(item);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void UserOnLogined(object sender, EventArgs eventArgs)
        {
            MeListView.ItemsSource = MyCommand.GetLoginList();
        }

        /// <summary>
        /// The swiped-away mini player has finished sliding out, so playback stops and the banner
        /// returns for non-full versions.
        /// </summary>
        private void MoveOutPlayerStoryboard_Completed(object sender, object e)
        {
            PlayerPage.Stop();
            AdsGrid.Visibility = App.IsFull() ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Once the player shrinks to mini mode the banner is collapsed. This frees space under the
        /// mini player.
        /// </summary>
        private void HidePlayerStoryboard_Completed(object sender, object e)
        {
            _showPlayer = false;
            AdsGrid.Visibility = Visibility.Collapsed;
        }

        private void ShowPlayerStoryboard_Completed(object sender, object e)
        {
            _showPlayer = true;
            AdsGrid.Visibility = App.IsFull() ? Visibility.Collapsed: Visibility.Visible;
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        /// <summary>
        /// Picks the first content page only when the frame is empty and the app was not launched
        /// by protocol (NavigateToProtocolPage handles that case). Offline mode opens PreloadPage
        /// instead of HomePage. If the app was started with a video id, the player opens it after
        /// `Utils.RunDelay` with a delay of 1, which gives the page time to finish loading first.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
            if (MainFrame.Content == null && ProtocolEvent == null)
            {
                if (App.OfflineMode)
                {
                    MainFrame.Navigate(typeof(PreloadPage));
                }
                else
                {
                    MainFrame.Navigate(typeof(HomePage));
                }
            }

            if (!App.User.Initialised)
            {
                App.User.InitialiseUser();
            }

            if (!string.IsNullOrEmpty(App.videoId))
            {
                Utils.RunDelay(1, () =>
                {
                    PlayerPage.Open(new YoutubeExplode.Models.Video() { Id = App.videoId });
                });
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Collapsing the dim overlay and highlight after the hide animation keeps them visible
        /// while the menu slides out.
        /// </summary>
        private void HideMeStoryboard_Completed(object sender, object e)
        {
            OpacityGrid.Visibility = Visibility.Collapsed;
            MeHightLightGrid.Visibility = Visibility.Collapsed;
        }

        private void HideCategoryStoryboard_Completed(object sender, object e)
        {
            OpacityGrid.Visibility = Visibility.Collapsed;
            CatHightLightGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// CurrentScreen is set again here because a gesture may have started this storyboard
        /// without the matching state.
        /// </summary>
        private void ShowMeStoryboard_Completed(object sender, object e)
        {
            CurrentScreen = Screen.MeScreen;
            OpacityGrid.Visibility = Visibility.Visible;
            MeHightLightGrid.Visibility = Visibility.Visible;
        }

        private void ShowCategoryStoryboard_Completed(object sender, object e)
        {
            CurrentScreen = Screen.CategoryScreen;
            OpacityGrid.Visibility = Visibility.Visible;
            CatHightLightGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Records which edge the current drag began on. Dragging the left background strip opens
        /// categories, and any other sender opens the Me menu.
        /// </summary>
        private bool LEFT;
        private void Background_OnManipulationStarted(object sender, ManipulationStartedRoutedEventArgs e)
        {
            LEFT = sender == BgLeftGrid;
        }

        private TranslateTransform catListViewTransform;
        private TranslateTransform MeStackPanelTransform;
        /// <summary>
        /// Moves the open panel with the finger during a drag from either edge. Each frame, the
        /// other menu is hidden if it is open. The category panel starts one width off-screen to
        /// the left, so its X is `-width + dragX`, capped at 0. For example, a width of 300 and a
        /// drag of 120 give -180. The Me panel starts off-screen to the right, so its X is `width +
        /// dragX`, floored at 0. For example, a width of 300 and a drag of -120 give 180.
        /// </summary>
        private void Background_OnManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            double offset;
            if (LEFT)
            {
                if (CurrentScreen == Screen.MeScreen)
                {
                    HideMeStoryboard.Begin();
                }
                CurrentScreen = Screen.CategoryScreen;
                if (catListViewTransform == null)
                {
                    // The transform is read from XAML once and cached. If CatGrid's
                    // RenderTransform is not a TranslateTransform, the cast yields null and the
                    // panel does not move.
                    catListViewTransform = CatGrid.RenderTransform as TranslateTransform;
                }
                if (catListViewTransform != null)
                {
                    offset = -CatListView.ActualWidth + e.Cumulative.Translation.X;
                    if (offset > 0) offset = 0;
                    catListViewTransform.X = offset;
                }
                CatListView.InvalidateArrange();
            }
            else
            {
                if (CurrentScreen == Screen.CategoryScreen)
                {
                    HideCategoryStoryboard.Begin();
                }
                CurrentScreen = Screen.MeScreen;
                if (MeStackPanelTransform == null)
                {
                    MeStackPanelTransform = MeStackPanel.RenderTransform as TranslateTransform;
                }
                if (MeStackPanelTransform != null)
                {
                    offset = MeStackPanel.ActualWidth + e.Cumulative.Translation.X;
                    if (offset < 0) offset = 0;
                    MeStackPanelTransform.X = offset;
                }
                MeStackPanel.InvalidateArrange();
            }
        }

        /// <summary>
        /// Toggles the category menu. If the Me menu is open, it hides that first and starts the
        /// show after a 0.5 delay, so the two animations do not overlap. Selection is cleared
        /// unless CategoryPage is showing, so tapping the same category again still raises
        /// SelectionChanged.
        /// </summary>
        private void CategoryButtonTapped(object sender, TappedRoutedEventArgs e)
        {
            if (MainFrame.CurrentSourcePageType != typeof(CategoryPage))
            {
                CatListView.SelectedItem = null;
            }

            if (CurrentScreen != Screen.CategoryScreen)
            {
                if (CurrentScreen == Screen.MeScreen)
                {
                    HideMeStoryboard.Begin();
                    Utils.RunDelay(0.5, () =>
                    {
                        ShowCategoryStoryboard.Begin();
                    });
                }
                else
                {
                    ShowCategoryStoryboard.Begin();
                }
                CurrentScreen = Screen.CategoryScreen;
            }
            else
            {
                CurrentScreen = Screen.MainScreen;
                HideCategoryStoryboard.Begin();
            }
        }

        /// <summary>
        /// Mirrors CategoryButtonTapped for the Me menu. It resets the DataContext so the header
        /// reflects the current user. When switching from categories, it schedules the show first
        /// and then starts the hide, and the 0.5 delay keeps them in order.
        /// </summary>
        private void MeButtonTapped(object sender, TappedRoutedEventArgs e)
        {
            MeListView.DataContext = App.User;

            if (CurrentScreen != Screen.MeScreen)
            {
                if (CurrentScreen == Screen.CategoryScreen)
                {
                    Utils.RunDelay(0.5, () =>
                    {
                        ShowMeStoryboard.Begin();
                    });
                    HideCategoryStoryboard.Begin();
                }
                else
                {
                    ShowMeStoryboard.Begin();
                }
                CurrentScreen = Screen.MeScreen;
            }
            else
            {
                CurrentScreen = Screen.MainScreen;
                HideMeStoryboard.Begin();
            }
        }

        /// <summary>
        /// Snaps the dragged menu open or closed based on total horizontal travel. Less than 50
        /// pixels in either direction counts as a cancelled drag and closes the menu. Otherwise the
        /// menu opens, so a drag of 49 closes it and a drag of 50 opens it.
        /// </summary>
        private void Background_OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            if (LEFT)
            {
                if (Math.Abs(e.Cumulative.Translation.X) < 50)
                {
                    HideCategoryStoryboard.Begin();
                    CurrentScreen = Screen.MainScreen;
                }
                else
                {
                    ShowCategoryStoryboard.Begin();
                    CurrentScreen = Screen.CategoryScreen;
                }
            }
            else
            {
                if (Math.Abs(e.Cumulative.Translation.X) < 50)
                {
                    HideMeStoryboard.Begin();
                    CurrentScreen = Screen.MainScreen;
                }
                else
                {
                    ShowMeStoryboard.Begin();
                    CurrentScreen = Screen.MeScreen;
                }
            }
        }

        private void OpacityGrid_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            _HideAllMenu();
        }

        public static void HideAllMenu()
        {
            _instance._HideAllMenu();
        }

        /// <summary>
        /// Stopping before Begin restarts a hide storyboard that may already be running from the
        /// start, so repeated taps on the overlay still end in the hidden position.
        /// </summary>
        private void _HideAllMenu()
        {
            if (CurrentScreen != Screen.MainScreen)
            {
                if (CurrentScreen == Screen.CategoryScreen)
                {
                    HideCategoryStoryboard.Stop();
                    HideCategoryStoryboard.Begin();
                }
                if (CurrentScreen == Screen.MeScreen)
                {
                    HideMeStoryboard.Stop();
                    HideMeStoryboard.Begin();
                }
                CurrentScreen = Screen.MainScreen;
            }
        }

        public static void ShowPlayerUi()
        {
            _instance._ShowPlayerUI();
        }

        private void _ShowPlayerUI()
        {
            ShowPlayerStoryboard.Begin();
            PlayerFrame.Background = (SolidColorBrush)Application.Current.Resources["PhoneBackgroundBrush"];
        }

        public static void ClosePlayer()
        {
            _instance._ClosePlayer();
        }

        private void _ClosePlayer()
        {
            // Sets the vertical end point of the hide animation from the current window and video
            // size: the window height minus 0.6 of the video height minus 145. For example, a 640
            // window and a 200 video give 640 - 120 - 145 = 375.
            YDoubleAnimation.To = Window.Current.Bounds.Height - PlayerPage.GetVideoHeight() * 0.6 - 145;
            HidePlayerStoryboard.Stop();
            HidePlayerStoryboard.Begin();
            PlayerFrame.Background = new SolidColorBrush(Windows.UI.Colors.Transparent);
        }

        /// <summary>
        /// Acts only on the mini player (`_showPlayer` false) and only for leftward drags. It moves
        /// the frame by the drag distance and fades it linearly over 200 pixels: opacity is `(x +
        /// 200) / 200`. For example, x = -50 gives 0.75, and x = -200 or further gives 0.
        /// </summary>
        private void PlayerFrame_OnManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            if (!_showPlayer)
            {
                if (e.Cumulative.Translation.X < 0)
                {
                    if (PlayerFrameTransform == null)
                    {
                        PlayerFrameTransform = (CompositeTransform)PlayerFrame.RenderTransform;
                    }
                    if (PlayerFrameTransform != null)
                    {
                        PlayerFrameTransform.TranslateX = e.Cumulative.Translation.X;
                    }
                    var op = (e.Cumulative.Translation.X + 200) / 200;
                    if (op < 0)
                    {
                        op = 0;
                    }
                    PlayerFrame.Opacity = op;
                }
            }
        }
        /// <summary>
        /// Dismisses the mini player on a fast leftward flick (velocity below -0.5) or on a drag
        /// past -120 pixels. Otherwise it animates the frame back. MoveOutPlayerStoryboard's
        /// completion then stops playback.
        /// </summary>
        private void PlayerFrame_OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            if (!_showPlayer)
            {
                if (e.Cumulative.Translation.X < 0)
                {
                    if (e.Velocities.Linear.X < -0.5)
                    {
                        MoveOutPlayerStoryboard.Begin();
                    }
                    else if (e.Cumulative.Translation.X < -120)
                    {
                        MoveOutPlayerStoryboard.Begin();
                    }
                    else
                    {
                        MoveBackPlayerStoryboard.Begin();
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks an open full player to mini mode before navigating, so the search page is not
        /// covered.
        /// </summary>
        private void SearchButton_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            if (PlayerPage.IsShow)
            {
                PlayerPage.GoMini();
            }
            MainFrame.Navigate(typeof(SearchPage));
        }

        /// <summary>
        /// Unwinds the back stack to its first page (the home or preload page chosen in
        /// OnNavigatedTo) and shrinks the player if it is open.
        /// </summary>
        private void HomeButton_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            while (MainFrame.CanGoBack)
            {
                MainFrame.GoBack();
            }
            if (PlayerPage.IsShow)
            {
                PlayerPage.GoMini();
            }
        }

        /// <summary>
        /// The selected category is passed through a static on CategoryPage. The back stack is
        /// unwound first, so each category opens from the root page and category pages do not pile
        /// up.
        /// </summary>
        private void CatListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CatListView.SelectedItem != null)
            {
                CategoryPage.Category = (VideoCategory)CatListView.SelectedItem;
                while (MainFrame.CanGoBack)
                {
                    MainFrame.GoBack();
                }
                MainFrame.Navigate(typeof(CategoryPage));
            }
        }

        public static void ShowTopMenu()
        {
            _instance._ShowTopMenu();
        }

        private void _ShowTopMenu()
        {
            ShowTopStoryboard.Begin();
        }

        public static void HideTopMenu()
        {
            _instance._HideTopMenu();
        }

        /// <summary>
        /// The top bar is hidden only when no side menu is open. This keeps it visible behind an
        /// open menu.
        /// </summary>
        private void _HideTopMenu()
        {
            if (CurrentScreen == Screen.MainScreen)
            { 
                HideTopStoryboard.Begin();
            }
        }

        /// <summary>
        /// Handles a tap on an account menu entry, then clears the selection so the same entry can
        /// be tapped again. Clearing it raises this handler once more with a null item, which the
        /// null check ignores. Each playlist command sets PlaylistDetailsPage.Title before
        /// navigating, so the page shows the right heading. Sign-out asks for confirmation first.
        /// </summary>
        private async void MeListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MyCommand commandItem = (MyCommand)MeListView.SelectedItem;

            if (commandItem != null)
            {
                MeListView.SelectedItem = null;
                if (commandItem.Command == MyCommandEnum.signin)
                {
                    MainFrame.Navigate(typeof(LoginPage));
                }
                if (commandItem.Command == MyCommandEnum.signout)
                {
                    var messageDialog =
                        new MessageDialog(loader.GetString("signoutconfirm"),
                            loader.GetString("menusignout").ToUpper());
                    // Logout runs only if the user confirms, and the menu switches to the visitor
                    // list after it completes.
                    messageDialog.Commands.Add(new UICommand(loader.GetString("menusignout"), async command =>
                    {
                        // do cleaning job
                        await App.User.Logout();
                        MeListView.ItemsSource = MyCommand.GetVisitorList();
                    }));
                    messageDialog.Commands.Add(new UICommand(loader.GetString("Cancel")));
                    await messageDialog.ShowAsync();
                }

                if (commandItem.Command == MyCommandEnum.mychannel)
                {
                    StaticMainFrame.Navigate(typeof (ChannelPage), App.User.UserId);
                }
                if (commandItem.Command == MyCommandEnum.playlist)
                {
                    StaticMainFrame.Navigate(typeof (MyPlaylistPage));
                }
                if (commandItem.Command == MyCommandEnum.history)
                {
                    PlaylistDetailsPage.Title = loader.GetString("menuhistory");
                    StaticMainFrame.Navigate(typeof (PlaylistDetailsPage), App.User.HistoryPlaylistId);
                }
                if (commandItem.Command == MyCommandEnum.favorite)
                {
                    PlaylistDetailsPage.Title = loader.GetString("menufavorite");
                    StaticMainFrame.Navigate(typeof (PlaylistDetailsPage), App.User.FavouritesPlaylistId);
                }
                if (commandItem.Command == MyCommandEnum.liked)
                {
                    PlaylistDetailsPage.Title = loader.GetString("menuliked");
                    StaticMainFrame.Navigate(typeof (PlaylistDetailsPage), App.User.LikesPlaylistId);
                }
                if (commandItem.Command == MyCommandEnum.uploaded)
                {
                    PlaylistDetailsPage.Title = loader.GetString("menuuploaded");
                    StaticMainFrame.Navigate(typeof(PlaylistDetailsPage), App.User.UploadsPlaylistId);
                }
                if (commandItem.Command == MyCommandEnum.watchlater)
                {
                    PlaylistDetailsPage.Title = loader.GetString("menuwatchlater");
                    StaticMainFrame.Navigate(typeof (PlaylistDetailsPage), App.User.WatchLaterPlaylistId);
                }
                if (commandItem.Command == MyCommandEnum.subscribeto)
                {
                    PlaylistDetailsPage.Title = loader.GetString("menusubscribeto");
                    StaticMainFrame.Navigate(typeof(MySubscriptionsPage));
                }
            }
        }

        private void OpacityGrid_OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            _HideAllMenu();
        }

        /// <summary>
        /// A fresh navigation to anything other than CategoryPage clears the category selection, so
        /// choosing the same category later still triggers navigation. Back and forward navigation
        /// keep the selection.
        /// </summary>
        private void MainFrame_OnNavigated(object sender, NavigationEventArgs e)
        {
            if (e.SourcePageType != typeof(CategoryPage) && e.NavigationMode == NavigationMode.New)
            {
                CatListView.SelectedItem = null;
            }
        }

        /// <summary>
        /// A rightward flick faster than 1 on the category list closes the category menu.
        /// </summary>
        private void CatListView_OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            if (e.Velocities.Linear.X > 1)
            {
                HideCategoryStoryboard.Begin();
            }
        }

        private void Account_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            StaticMainFrame.Navigate(typeof(ChannelPage), App.User.UserId);
        }

        public static void ReloadLanguage()
        {
            _instance._ReloadLanguage();
        }

        /// <summary>
        /// The short delay lets the new language take effect before the menu titles are reloaded
        /// from resources. The refresh dialog is not awaited, so categories reload in the new
        /// language while the dialog is open. Choosing OK sets the frame's CacheSize to 0 and back,
        /// which drops cached pages, so HomePage is rebuilt in the new language on navigation.
        /// </summary>
        private async void _ReloadLanguage()
        {
            await Task.Delay(100);

            if (App.User.IsLogined)
            {
                MeListView.ItemsSource = MyCommand.GetLoginList();
            }
            else
            {
                MeListView.ItemsSource = MyCommand.GetVisitorList();
            }

            // Update Category
            var reloadDialog = new MessageDialog(loader.GetString("ReloadHomePage"), loader.GetString("REFRESH"));
            reloadDialog.Commands.Add(new UICommand(loader.GetString("OK"), command =>
            {
                var cache = MainFrame.CacheSize;
                MainFrame.CacheSize = 0;
                MainFrame.CacheSize = cache;
                MainFrame.Navigate(typeof(HomePage));
            }));
            reloadDialog.Commands.Add(new UICommand(loader.GetString("Cancel")));
            reloadDialog.ShowAsync();

            await LoadCategories();
        }

        /// <summary>
        /// Builds the icon for each account menu row by mapping its command to a vector icon
        /// control and creating it by reflection. Children are cleared first, because containers
        /// are reused and may hold an older icon. A command with no mapping, such as preload,
        /// leaves the grid empty.
        /// </summary>
        private void IconGrid_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            Grid mainGrid = (Grid) sender;
            mainGrid.Children.Clear();
            if (args.NewValue != null)
            {
                Type type = null;
                MyCommand comInfo = (MyCommand) args.NewValue;
                if (comInfo.Command == MyCommandEnum.mychannel)
                {
                    type = typeof (Paths.me_channel);
                }
                if (comInfo.Command == MyCommandEnum.playlist)
                {
                    type = typeof (Paths.me_playlist);
                }
                if (comInfo.Command == MyCommandEnum.favorite)
                {
                    type = typeof (Paths.me_favorite);
                }
                if (comInfo.Command == MyCommandEnum.history)
                {
                    type = typeof (Paths.me_history);
                }
                if (comInfo.Command == MyCommandEnum.liked)
                {
                    type = typeof (Paths.me_liked);
                }
                if (comInfo.Command == MyCommandEnum.subscribeto)
                {
                    type = typeof (Paths.me_subscribe);
                }
                if (comInfo.Command == MyCommandEnum.watchlater)
                {
                    type = typeof (Paths.me_watchlater);
                }
                if (comInfo.Command == MyCommandEnum.signin)
                {
                    type = typeof (Paths.me_login);
                }
                if (comInfo.Command == MyCommandEnum.signout)
                {
                    type = typeof (Paths.me_logout);
                }
                if (comInfo.Command == MyCommandEnum.uploaded)
                {
                    type = typeof(Paths.me_uploaded);
                }

                if (type != null)
                {
                    UserControl p = (UserControl) Activator.CreateInstance(type);
                    p.VerticalAlignment = VerticalAlignment.Center;
                    p.HorizontalAlignment = HorizontalAlignment.Center;
                    mainGrid.Children.Add(p);
                }
            }
        }

        /// <summary>
        /// Takes the text after the first '=' in the protocol URI path, URL-decodes and lowercases
        /// it, and searches for it. For example, a path of "search=Cute%20Cats" yields "cute cats".
        /// With no '=', IndexOf returns -1 and the whole path is used. A null ProtocolEvent or URI
        /// throws, and the error is swallowed.
        /// </summary>
        public void NavigateToProtocolPage()
        {
            try
            {
                var keyword = WebUtility.UrlDecode(ProtocolEvent.Uri.AbsolutePath.Substring(ProtocolEvent.Uri.AbsolutePath.IndexOf("=") + 1)).ToLower();
                MainFrame.Navigate(typeof(SearchPage), keyword);
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Marking the event handled at the start stops the player's gestures from also reaching
        /// elements behind it.
        /// </summary>
        private void PlayerFrame_OnManipulationStarting(object sender, ManipulationStartingRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /* Notification background task */
        public const string NotifyTaskEntryPoint = "PerfectTube.BackgroundNotify81.BackgroundNotify";
        public const string TimeTriggeredTaskName = "TimeTriggeredTask";

        /// <summary>
        /// Registers the notification task with a recurring 20-minute time trigger (the second
        /// argument false means it is not one-shot) and no condition. The result is discarded.
        /// </summary>
        private async void RegisterBackgroundTask()
        {
            await RegisterBackgroundTask(
                NotifyTaskEntryPoint,
                TimeTriggeredTaskName,
                new TimeTrigger(20, false),
                null);
        }

        /// <summary>
        /// If registrations with this name already exist, it keeps the first one, unregisters any
        /// duplicates without cancelling running instances, and returns null rather than the
        /// existing registration. Otherwise it requests background access, builds the task with the
        /// given entry point and trigger, adds the optional condition, and returns the new
        /// registration.
        /// </summary>
        public static async Task<BackgroundTaskRegistration> RegisterBackgroundTask(string taskEntryPoint, string name, IBackgroundTrigger trigger, IBackgroundCondition condition)
        {
            // Check for existing registrations of this background task.
            var tasksReg = from cur in BackgroundTaskRegistration.AllTasks where cur.Value.Name == name select cur;
            var currentTaskReg = tasksReg.ToList();
            if (currentTaskReg.Count > 0)
            {
                // Multiple conditions or triggers may cause a task to register multiple times, 
                // In this situation, we keep only the first instance
                for (int iTask = 1; iTask < currentTaskReg.Count; iTask++)
                {
                    currentTaskReg[iTask].Value.Unregister(false);
                }
                return null;
            }

            // Register for Background Activation
            // The access result is not checked: task registration proceeds in all cases
            var access = await BackgroundExecutionManager.RequestAccessAsync();

            // Create the background task
            BackgroundTaskBuilder builder = new BackgroundTaskBuilder();
            builder.Name = name;
            builder.TaskEntryPoint = taskEntryPoint;

            // Assign the trigger
            builder.SetTrigger(trigger);

            // Assign a condition if specified
            if (condition != null)
            {
                builder.AddCondition(condition);
                // If the condition changes while the background task is executing then it will be canceled.
                builder.CancelOnConditionLoss = true;
            }

            // Register the background task
            BackgroundTaskRegistration task = builder.Register();

            return task;
        }

        private void AdMediator_1N7GSB76_OnAdMediatorError(object sender, AdMediatorFailedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        private void AdMediator_1N7GSB76_OnAdMediatorFilled(object sender, AdSdkEventArgs e)
        {
        }

        private void AdMediator_1N7GSB76_OnAdSdkError(object sender, AdFailedEventArgs e)
        {
            try
            {
                var error = e.Error;
            }
            catch (Exception)
            {
            }
        }


        public static void RemoveAds()
        {
            _instance._RemoveAds();
        }

        /// <summary>
        /// Reports the offer to analytics, loads the store listing and asks the store to buy the
        /// ad-removal product. When the purchase call returns, the banner visibility is recomputed
        /// from App.IsFull(), so a completed purchase hides ads at once. If the store call throws,
        /// the catch still reports the current license state.
        /// </summary>
        private async void _RemoveAds()
        {
            try
            {
                var license = CurrentApp.LicenseInformation.ProductLicenses[App.ProductId];
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("Buy", "Show", "", 0);
                await CurrentApp.LoadListingInformationAsync();
                await CurrentApp.RequestProductPurchaseAsync(App.ProductId);

                AdsGrid.Visibility = App.IsFull() ? Visibility.Collapsed : Visibility.Visible;
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("Buy", App.IsFull() ? "true" : "false", "", 0);
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("BannerAd", "Buy", "OK", 1);
            }
            catch (Exception)
            {
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("Buy", App.IsFull() ? "true" : "false", "", 0);
            }
        }

        public static void OnFullScreen(bool isFull)
        {
            _instance._OnFullScreen(isFull);
        }

        /// <summary>
        /// Handles a tap on the banner's close button by asking whether to buy the full version.
        /// Yes starts the purchase. No only collapses the banner layout until the window is next
        /// activated by code (see Current_Activated).
        /// </summary>
        private async void AddCloseTapped(object sender, TappedRoutedEventArgs e)
        {
            GoogleAnalytics.EasyTracker.GetTracker().SendEvent("BannerAd", "AskForBuy", "True", 1);
            var dialog = new MessageDialog("Do you want to buy the full version?", "Remove ads");
            dialog.Commands.Add(new UICommand("Yes", new UICommandInvokedHandler(command =>
            {
                _RemoveAds();
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("BannerAd", "Buy", "True", 1);
            })));
            dialog.Commands.Add(new UICommand("No", new UICommandInvokedHandler(command =>
            {
                AdsLayout.Visibility = Visibility.Collapsed;
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("BannerAd", "Buy", "False", 1);
            })));
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Full-screen playback always hides the banner. Leaving full screen restores it only for
        /// the non-full version.
        /// </summary>
        void _OnFullScreen(bool isFull)
        {
            if (isFull)
            {
                AdsGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                AdsGrid.Visibility = App.IsFull() ? Visibility.Collapsed : Visibility.Visible;   
            }
        }

        public static async Task ShowFullAds()
        {
            await _instance._ShowFullAds();
        }

        /// <summary>
        /// Does nothing for full-version users. Otherwise it prefers the video ad SDK when it
        /// reports a playable ad. Next it uses the interstitial if it is ready, and then it clears
        /// the ready flag and requests the next video ad so a later call can show one. When neither
        /// is available, it only logs the miss to analytics.
        /// </summary>
        async Task _ShowFullAds()
        {
            if (App.IsFull())
            {
                return;
            }
            if (adPlayable)
            {
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("VungleAd", "ShowAd", "True", 1);
                await sdkInstance.PlayAdAsync(new AdConfig());
            }
            else
            {
                GoogleAnalytics.EasyTracker.GetTracker().SendEvent("VungleAd", "ShowAd", "False", 1);
                if (adMsPlayable)
                {
                    GoogleAnalytics.EasyTracker.GetTracker().SendEvent("MsAd", "ShowAd", "True", 1);
                    MyVideoAd.Show();
                    adMsPlayable = false;
                    MyVideoAd.RequestAd(AdType.Video, MyAppId, MyAdUnitId);
                }
                else
                {
                    GoogleAnalytics.EasyTracker.GetTracker().SendEvent("MsAd", "ShowAd", "False", 1);
                }
            }
        }

        /// <summary>
        /// One row of the account side menu: a localized title plus the command that
        /// MeListView_OnSelectionChanged and IconGrid_OnDataContextChanged switch on.
        /// </summary>
        public class MyCommand
        {
            public MyCommandEnum Command { get; set; }
            public string Title { get; set; }

            /// <summary>
            /// Builds the signed-in menu: eight entries, with sign-out last. A new ResourceLoader
            /// is used on each call, so titles follow the current language when `_ReloadLanguage`
            /// rebuilds the list.
            /// </summary>
            public static List<MyCommand> GetLoginList()
            {
                var resourceLoader = new ResourceLoader();
                var list = new List<MyCommand>();
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menumychannel"), Command = MyCommandEnum.mychannel });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("PLAYLIST/Text").ToLower(), Command = MyCommandEnum.playlist });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menufavorite"), Command = MyCommandEnum.favorite });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menuliked"), Command = MyCommandEnum.liked });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menuwatchlater"), Command = MyCommandEnum.watchlater });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menuuploaded"), Command = MyCommandEnum.uploaded });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menusubscribeto"), Command = MyCommandEnum.subscribeto });
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menusignout"), Command = MyCommandEnum.signout });
                return list;
            }

            /// <summary>
            /// The visitor menu holds only the sign-in entry.
            /// </summary>
            public static List<MyCommand> GetVisitorList()
            {
                var resourceLoader = new ResourceLoader();
                var list = new List<MyCommand>();
                list.Add(new MyCommand() { Title = resourceLoader.GetString("menusignin"), Command = MyCommandEnum.signin });
                return list;
            }
        }

        /// <summary>
        /// The commands the account menu can issue. The numbering is explicit, so each name keeps
        /// its stored value if the members are reordered.
        /// </summary>
        public enum MyCommandEnum
        {
            mychannel = 0,
            history = 1,
            favorite = 2,
            liked = 3,
            watchlater = 4,
            playlist = 5,
            preload = 6,
            subscribeto = 7,
            uploaded = 8,
            signin = 9,
            signout = 10,
        }

        /// <summary>
        /// Which side menu is open. MainScreen means neither menu is open.
        /// </summary>
        public enum Screen
        {
            MainScreen = 0,
            CategoryScreen = 1,
            MeScreen = 2,
        }

    }
}
