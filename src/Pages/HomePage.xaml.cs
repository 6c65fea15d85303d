/*
 * Code-behind for the home screen, which has a trending list, a signed-in subscriptions feed
 * scraped from YouTube HTML, and a sectioned home feed, all on one Pivot. The constructor binds
 * the two video collections and starts LoadData, and it starts LoadActivities only once a user is
 * signed in. Flags and continuation tokens stored in fields decide when a list fetches its next
 * page, as item containers bind their last element. The page is cached, so its collections survive
 * navigation, and OnNavigatedTo reloads trending only when the region setting has changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PerfectTube.Common;
using PerfectTube.Helpers;
using PerfectTube.Helpers.Componets;
using PerfectTube.MyApps;
using Windows.ApplicationModel.Resources;
using Windows.Data.Json;
using Windows.Storage;
using Windows.UI.Notifications;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using HtmlAgilityPack;
using Windows.UI;
using Microsoft.AdMediator.WindowsPhone81;
using Windows.UI.Popups;
using YoutubeExplode.Internal;
using YoutubeExplode.Models;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using Microsoft.Advertising.WinRT.UI;

namespace PerfectTube.Pages
{
    public sealed partial class HomePage : BasicPage
    {
        private NavigationHelper navigationHelper;

        private ObservableDictionary defaultViewModel = new ObservableDictionary();

        /// <summary>
        /// Bound to MainListView in the constructor, so clearing or adding here updates the list
        /// directly.
        /// </summary>
        private ObservableCollection<Video> videos = new ObservableCollection<Video>();
        /// <summary>
        /// Bound to ActivityListView; filled only by LoadActivities.
        /// </summary>
        private ObservableCollection<Video> activities = new ObservableCollection<Video>();

        /// <summary>
        /// Continuation value checked before trending can load more; an empty or null value stops
        /// incremental loading.
        /// </summary>
        private string _nextPageToken;
        private Random rnd = new Random();
        /// <summary>
        /// Counts LoadActivities retries after credential errors, over the page's lifetime; past 3,
        /// LoadActivities returns at once.
        /// </summary>
        private int _tries = 0;

        /// <summary>
        /// Absolute URL of the next subscriptions page, or null to fetch the first page; built from
        /// a load-more href.
        /// </summary>
        private string _activityNextToken;

        /// <summary>
        /// Set once the YouTube API probe in LoadActivities has succeeded, so later pages skip that
        /// call.
        /// </summary>
        private bool loadOk = false;

        /// <summary>
        /// Guards against overlapping incremental loads when several containers bind in quick
        /// succession.
        /// </summary>
        private bool _loading;
        private bool _activityloading = false;

        /// <summary>
        /// Region captured at construction; OnNavigatedTo compares it with the current region to
        /// detect a change.
        /// </summary>
        private string currentRegion = RegionControler.GetCurrentRegionCode();

        private ScrollViewer _scrollViewer;

        public HomePage()
        {
            this.InitializeComponent();

            // If nobody is signed in yet, the subscriptions feed waits for the Logined event;
            // otherwise the same handler is deferred through Utils.RunDelay instead of being run
            // inline.
            if (!App.User.IsLogined)
            {
                App.User.Logined += User_Logined;
            }
            else
            {
                Utils.RunDelay(1, () => { User_Logined(null, null); });
            }


            // Required caching keeps this instance and its loaded lists when the user navigates
            // away and back.
            this.NavigationCacheMode = NavigationCacheMode.Required;
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            this.MainListView.ItemsSource = videos;
            this.ActivityListView.ItemsSource = activities;


            // Not awaited; LoadData first waits one second and then fills the trending list in the
            // background.
            LoadData(true);


            RemoveAdsButton.Visibility = App.IsFull() ? Visibility.Collapsed : Visibility.Visible;
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }


        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            // Because the page is cached, this check is the only path that refreshes trending
            // after navigating back, and then only when the region has changed since the last
            // load.
            if (currentRegion != RegionControler.GetCurrentRegionCode())
            {
                currentRegion = RegionControler.GetCurrentRegionCode();
                videos.Clear();
                _nextPageToken = null;
                LoadData(false);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }


        private async void User_Logined(object sender, EventArgs e)
        {
            // Index 1 is the subscriptions tab, which Refresh_Click also treats as activities.
            Pivot.SelectedIndex = 1;
            ResourceLoader loader = new ResourceLoader();
            NoDataTextBlock.Text = loader.GetString("novideos/Text");


            // Loading only into an empty list keeps a repeated login event from appending a second
            // copy of the feed.
            if (activities.Count == 0)
            {
                await Task.Delay(100);

                await LoadActivities();
            }
        }


        /// <summary>
        /// Fetches one page of the subscriptions feed by scraping HTML and appends the parsed
        /// videos to activities. The first call requests the feed page itself; later calls use
        /// _activityNextToken, whose response is JSON wrapping HTML.
        /// </summary>
        private async Task LoadActivities()
        {
            if (_tries > 3)
            {
                return;
            }
            try
            {
                // A lightweight authenticated API call that makes expired or invalid credentials
                // throw here, where the catch below can recognise the message and retry.
                if (!loadOk)
                {
                    var service = await App.User.GetYouTubeService();
                    var request = service.Activities.List("id");
                    request.Mine = true;
                    await request.ExecuteAsync();
                }

                loadOk = true;

                // The random query value makes each continuation request URL different.
                string html = await YouTube.HttpGetAsync(_activityNextToken == null ? "https://www.youtube.com/feed/subscriptions" : _activityNextToken + "?rnd=" + rnd.Next(), true);

                if (_activityNextToken != null)
                {
                    try
                    {
                        // Cleared first, so if the JSON lacks a load-more widget the token stays
                        // null and the button search below runs on the returned HTML.
                        _activityNextToken = null;
                        JsonObject json = JsonObject.Parse(html);

                        html = json["content_html"].GetString();

                        var loadMore = json["load_more_widget_html"].GetString();

                        // Skips the attribute name plus the opening quote, then cuts at the
                        // closing quote; for data-uix-load-more-href="/x?y" this leaves /x?y.
                        loadMore = loadMore.Substring(loadMore.IndexOf("data-uix-load-more-href=") + "data-uix-load-more-href=".Length + 1);
                        loadMore = loadMore.Substring(0, loadMore.IndexOf("\""));
                        _activityNextToken = "https://www.youtube.com" + loadMore;
                    }
                    catch (Exception)
                    {

                    }

                }

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(html);



                // The first page carries its continuation on a button attribute rather than in
                // JSON.
                if (_activityNextToken == null)
                {
                    var loadMoreButtons = doc.DocumentNode.Descendants("button")
                        .Where(x => x.GetAttributeValue("data-uix-load-more-href", "") != "");

                    if (loadMoreButtons.Any())
                    {
                        _activityNextToken = "https://www.youtube.com" + loadMoreButtons.First().GetAttributeValue("data-uix-load-more-href", "");
                    }
                }

                // Matches the class attribute exactly, so elements with extra classes are not
                // treated as items.
                foreach (var videoNode in doc.DocumentNode.Descendants()
                                                         .Where(x => x.GetAttributeValue("class", "") == "yt-shelf-grid-item"))
                {
                    // Each item is parsed in its own try; a missing node throws and skips only
                    // that item.
                    try
                    {
                        Video video = new Video();
                        string durationStr = videoNode.Descendants().FirstOrDefault(a => a.GetAttributeValue("class", "") == "video-time").InnerText;
                        // Pads to fixed widths for ParseExact: "4:05" becomes "04:05" and is
                        // parsed as mm:ss, while "1:02:03" becomes "01:02:03" and is parsed as
                        // hh:mm:ss.
                        if (durationStr.Length == 4)
                        {
                            durationStr = "0" + durationStr;
                        }

                        if (durationStr.Length == 7)
                        {
                            durationStr = "0" + durationStr;
                        }

                        video.Duration = TimeSpan.ParseExact(durationStr, durationStr.Length <= 5 ?  @"mm\:ss" : @"hh\:mm\:ss", CultureInfo.InvariantCulture);


                        string vidid = videoNode.Descendants().FirstOrDefault(d => d.GetAttributeValue("data-video-ids", "") != "").GetAttributeValue("data-video-ids", "");
                        video.Id = vidid;


                        video.Thumbnails = new ThumbnailSet(vidid);

                        // Prefers a /channel/ link for the author and falls back to a /user/ link;
                        // if neither exists the next line throws and the item is skipped.
                        var channelNode = videoNode.Descendants("a")
                            .FirstOrDefault(a => a.GetAttributeValue("href", "").Contains("/channel/"));
                        if (channelNode == null)
                        {
                            channelNode = videoNode.Descendants("a")
                                .FirstOrDefault(a => a.GetAttributeValue("href", "").Contains("/user/"));
                        }

                        string authorHref = channelNode.GetAttributeValue("href", "");
                        if (authorHref.Contains("/channel/"))
                        {
                            video.AuthorUsername = authorHref.SubstringAfter("/channel/");
                        }
                        else
                        {
                            video.AuthorUsername = authorHref.SubstringAfter("/user/");
                        }

                        video.Author = channelNode.InnerText.Trim();



                        var titleNode = videoNode.Descendants("a").FirstOrDefault(a => a.GetAttributeValue("href", "").Contains("/watch?v=") && a.GetAttributeValue("title", "") != "");
                        video.Title = titleNode.InnerText.Trim();


                        var metaInfo = videoNode.Descendants()
                            .FirstOrDefault(a => a.GetAttributeValue("class", "") == "yt-lockup-meta-info");

                        // The first li is read as the view count and the second as the upload-date
                        // text; fewer than two li elements skip the item.
                        var lists = metaInfo.Descendants("li").ToList();

                        video.Statistics = new Statistics(int.Parse(lists[0].InnerText.StripNonDigit()), 0, 0);

                        video.UploadDateText = lists[1].InnerText;

                        activities.Add(video);
                    }
                    catch (Exception)
                    {

                    }

                }

            }
            catch (Exception ex)
            {
                // Only these credential and quota messages trigger a retry. The stored and
                // in-memory expiry are set five days in the past, which marks the login as
                // expired, and the method recurses. Starting from _tries 0 this allows four
                // failing attempts before the guard returns.
                if (ex.Message.Contains("The access token has expired but we can't refresh it") ||
                    ex.Message.Contains("Invalid Credentials [401]") ||
                    ex.Message.Contains("Daily Limit for Unauthenticated Use Exceeded"))
                {
                    _tries++;

                    ApplicationData.Current.LocalSettings.Values["LogInExpiryKey"] = DateTime.Now.AddDays(-5).ToFileTimeUtc();
                    App.User.ExpiryTime = DateTime.Now.AddDays(-5);

                    await LoadActivities();
                }
                else
                {
                    // Any other failure shows the localized load error; the dialog is not awaited.
                    new MessageDialog(new ResourceLoader().GetString("loaderror")).ShowAsync();
                }
            }
        }


        /// <summary>
        /// Appends the trending list after refreshing the automatic region, and then restores the
        /// saved play queue if the player has none.
        /// </summary>
        private async Task LoadData(bool delay = true)
        {
            if (delay)
            {
                // Startup and Refresh pass true and wait one second before loading; region changes
                // and paging pass false.
                await Task.Delay(1000);
            }

            await RegionControler.UpdateAutomaticRegion();

            List<Video> trending =
                await new YWebApi().load(YWebApi.trendingLink);

            foreach (var video in trending)
            {
                videos.Add(video);
            }

            // The ring is hidden after the first trending batch, even though queue restoring may
            // still be running.
            ProgressRing.IsActive = false;
            ProgressRing.Visibility = Visibility.Collapsed;

            if (PlayerPage.Queues.Count == 0)
            {
                var result = await SettingsUtils.ReadSetting<List<Video>>("nowplayinglist");
                if (result.Success && result.Result != null)
                {
                    List<Video> list = (List<Video>) result.Result;

                    if (list != null)
                    {
                        // Restores at most the last 200 saved entries: a saved list of 250 copies
                        // indices 50 through 249 in order.
                        for (int w = Math.Max(0, list.Count - 200); w < list.Count; w++)
                        {
                            PlayerPage.Queues.Add(list[w]);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Loads more trending when the bound item is the last one, only if no load is running and
        /// a continuation value exists.
        /// </summary>
        private async void VideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (!_loading && !String.IsNullOrEmpty(_nextPageToken))
            {
                if (videos.Any() && videos.Last() == args.NewValue)
                {
                    _loading = true;
                    await LoadData(false);
                    _loading = false;
                }
            }
        }

        private async void VideoActivityItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Same pattern as the trending handler, for the subscriptions list; LoadActivities
            // reads _activityNextToken for the next page.
            if (!_activityloading && !String.IsNullOrEmpty(_activityNextToken))
            {
                if (activities.Any() && activities.Last() == args.NewValue)
                {
                    _activityloading = true;
                    await LoadActivities();
                    _activityloading = false;
                }
            }
        }

        private void VideoItem_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // The tapped element's DataContext is expected to be a Video; anything else throws on
            // the cast.
            PlayerPage.Open((Video)((FrameworkElement)sender).DataContext);
        }

        private void Settings_OnClick(object sender, RoutedEventArgs e)
        {
            MainPage.StaticMainFrame.Navigate(typeof (SettingsPage));
        }

        private void MoreApps_OnClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(AppListPage));
        }

        private void AboutMenu_OnClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(About));
        }

        private void TipMenu_OnClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof (TipsPage));
        }

        /// <summary>
        /// Refreshes whichever tab is selected: 0 reloads trending, 1 reloads subscriptions for a
        /// signed-in user, and 3 rebuilds the home feed. Tab 2 has no refresh.
        /// </summary>
        private async void Refresh_Click(object sender, RoutedEventArgs e)
        {
            if (Pivot.SelectedIndex == 0)
            {
                ProgressRing.IsActive = true;
                ProgressRing.Visibility = Visibility.Visible;
                // Tokens are reset with the lists so the next load starts from the first page.
                _nextPageToken = null;

                videos.Clear();

                // Not awaited and uses the default one-second delay; LoadData hides the ring
                // again.
                LoadData();
            }

            if (Pivot.SelectedIndex == 1)
            {
                if (!App.User.IsLogined)
                {
                    return;
                }

                _activityNextToken = null;

                activities.Clear();
                LoadActivities();
            }

            if (Pivot.SelectedIndex == 3)
            {
                ProgressRing.IsActive = true;
                ProgressRing.Visibility = Visibility.Visible;
                try
                {
                    // GetHome(true) asks for a fresh home feed; on failure the list keeps its
                    // previous source and the ring is still hidden.
                    HomeListView.ItemsSource = await HomeItem.GetHome(true);
                }
                catch (Exception)
                {
                }
                ProgressRing.IsActive = false;
                ProgressRing.Visibility = Visibility.Collapsed;
            }
        }

        private void Removeads_OnClick(object sender, RoutedEventArgs e)
        {
            MainPage.RemoveAds();
        }

        /// <summary>
        /// When the last home section binds, GetHome(false) is called for more; its result is not
        /// assigned here and any exception is swallowed.
        /// </summary>
        private async void HomeItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            ObservableCollection<HomeItem> items = HomeListView.ItemsSource as ObservableCollection<HomeItem>;

            if (args.NewValue == (items != null ? items.LastOrDefault() : null))
            {
                try
                {
                    await HomeItem.GetHome(false);
                }
                catch (Exception)
                {
                }
            }
        }

        private async void HeaderTapped(object sender, TappedRoutedEventArgs e)
        {
            // Marking the tap handled keeps it from also reaching the section's item tap handling.
            e.Handled = true;
            Grid tapped = sender as Grid;
            if (tapped != null)
            {
                var home = tapped.DataContext as HomeItem;
                // Routes by link shape; the prefixes and exact feed links are disjoint, so at most
                // one branch navigates.
                if (!String.IsNullOrEmpty(home?.Link))
                {
                    if (home.Link.StartsWith("/channel/"))
                    {
                        MainPage.StaticMainFrame.Navigate(typeof(ChannelPage), home.Link.Replace("/channel/", ""));
                    }

                    if (home.Link.StartsWith("/user/"))
                    {

                        // A /user/ link carries a username, so the channel ID is looked up via the
                        // visitor API service first; no match or an error means no navigation.
                        string username = home.Link.Replace("/user/", "");
                        var request = YoutubeService.GetVisitorYouTubeService().Channels.List("id");
                        request.ForUsername = username;

                        try
                        {
                            var response = await request.ExecuteAsync();
                            var channel = response.Items.FirstOrDefault();
                            if (channel != null)
                            {
                                MainPage.StaticMainFrame.Navigate(typeof(ChannelPage), channel.Id);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (home.Link.StartsWith("/playlist?list="))
                    {
                        string playlist = home.Link.Replace("/playlist?list=", "");
                        MainPage.StaticMainFrame.Navigate(typeof(PlaylistDetailsPage), playlist);
                    }

                    if (home.Link == "/feed/history")
                    {
                        MainPage.StaticMainFrame.Navigate(typeof(PlaylistDetailsPage), App.User.HistoryPlaylistId);
                    }

                    if (home.Link == "/feed/recommended" || home.Link == "/feed/trending" || home.Link == "/feed/subscriptions")
                    {
                        // FeedDetailsPage reads its title from a static property, so it must be
                        // set before navigating.
                        FeedDetailsPage.Title = home.Title;
                        MainPage.StaticMainFrame.Navigate(typeof(FeedDetailsPage), home.Link);
                    }

                }
            }
        }




        /// <summary>
        /// Makes the footer visible again whenever its element loads, since MoreClick collapses it.
        /// </summary>
        private void FooterLoaded(object sender, RoutedEventArgs e)
        {
            (sender as Grid).Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Expands a home section in place: ShowVideos is treated as a prefix of AllVideos, so with
        /// 4 shown of 10 it appends indices 4 through 9. It then scrolls the section to the top and
        /// hides the "more" footer.
        /// </summary>
        private void MoreClick(object sender, TappedRoutedEventArgs e)
        {
            Grid grid = sender as Grid;
            HomeItem item = grid.DataContext as HomeItem;

            for (int i = item.ShowVideos.Count; i < item.AllVideos.Count; i++)
            {
                item.ShowVideos.Add(item.AllVideos[i]);
            }

            HomeListView.ScrollIntoView(item, ScrollIntoViewAlignment.Leading);

            grid.Visibility = Visibility.Collapsed;
        }


        private void UIElement_OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Stops the pointer press from reaching parent elements.
            e.Handled = true;
        }

        private async void Pivot_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab 2 navigates its embedded frame to PreloadPage each time it is selected.
            if (Pivot.SelectedIndex == 2)
            {
                PreloadFrame.Navigate(typeof(PreloadPage));
            }

            // The home feed loads on the first visit only; if GetHome throws, ItemsSource stays
            // null and the next visit tries again.
            if (Pivot.SelectedIndex == 3 && HomeListView.ItemsSource == null)
            {
                ProgressRing.IsActive = true;
                ProgressRing.Visibility = Visibility.Visible;
                try
                {
                    HomeListView.ItemsSource = await HomeItem.GetHome(true);
                }
                catch (Exception)
                {
                }
                ProgressRing.IsActive = false;
                ProgressRing.Visibility = Visibility.Collapsed;
            }

        }
    }
}
