/*
 * Code-behind for a page that shows one channel, whose id arrives as the navigation parameter. On
 * navigation it fetches the channel with YoutubeClient, binds it as DataContext, then asks
 * ApiHelper whether the user already subscribes so the subscribe button shows the right text. The
 * Pivot loads its videos tab (index 1) and playlists tab (index 2) only the first time each is
 * opened. Further video pages load as the last list item is bound. The app bar's order command
 * clears the list and reloads it in the order read from local settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using YoutubeExplode;
using YoutubeExplode.Models;
using PerfectTube.Common;
using PerfectTube.Helpers;

namespace PerfectTube.Pages
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class ChannelPage : BasicPage
    {
        private NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private readonly ResourceLoader loader = new ResourceLoader();

        private readonly ObservableCollection<Video> videos =
            new ObservableCollection<Video>();

        private readonly ObservableCollection<Playlist> playlists =
            new ObservableCollection<Playlist>();

        /// <summary>
        /// Set while a follow-up video page is being fetched, so repeated binding events for the
        /// last item don't start overlapping loads.
        /// </summary>
        private bool _videoloading;
        private bool _playlistloading;
        /// <summary>
        /// Marks that the tab's first load has started; the playlist flag below plays the same role
        /// for the playlists tab.
        /// </summary>
        private bool _loadvideo;
        private bool _loadplaylist;
        private string _id;

        /// <summary>
        /// Non-empty only while more video pages may follow; it holds the next page index as text,
        /// but LoadVideos reads videoPage itself.
        /// </summary>
        private string _nextVideoPageToken;
        private string _nextPlaylistPageToken;

        private Channel _channel;
        /// <summary>
        /// Subscription resource id from the YouTube API, needed to delete the subscription; null
        /// when not subscribed.
        /// </summary>
        private string _subscribeid;
        private bool _subcribed;

        /// <summary>
        /// Index of the next uploads page to request; LoadVideos increments it after every fetch.
        /// </summary>
        private int videoPage = 0;

        public ChannelPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            // Both lists are bound to observable collections, so items added by the load methods
            // appear without rebinding.
            VideosListView.ItemsSource = videos;
            PlaylistListView.ItemsSource = playlists;
            InitAppbar();
        }

        private void InitAppbar()
        {
            // Minimal bar whose only command is the secondary order entry; it stays collapsed
            // until the videos tab is selected.
            var CommandBar = new CommandBar {ClosedDisplayMode = AppBarClosedDisplayMode.Minimal};
            var buttonorder = new AppBarButton {Label = loader.GetString("detailsmenuorder")};
            buttonorder.Click += Order_OnClick;
            CommandBar.SecondaryCommands.Add(buttonorder);
            CommandBar.Visibility = Visibility.Collapsed;
            BottomAppBar = CommandBar;
        }

        private async void Order_OnClick(object sender, RoutedEventArgs e)
        {
            var parameter = await Controls.VideoOrderByControl.SelectVideoOrderAsync();
            // A null result means no order was chosen, and the current list is left as it is.
            if (parameter != null)
            {
                // Paging restarts at page 0 so the reordered result replaces the old list instead
                // of being appended to it.
                videos.Clear();
                _nextVideoPageToken = null;
                videoPage = 0;
                VideosProgressRing.IsActive = true;
                VideosProgressRing.Visibility = Visibility.Visible;
                // Load errors are swallowed so the progress ring is always hidden afterwards.
                try
                {
                    await LoadVideos();
                }
                catch (Exception)
                {
                }
                VideosProgressRing.IsActive = false;
                VideosProgressRing.Visibility = Visibility.Collapsed;
            }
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
            if (e.PageState != null)
            {
                // Restores the tab index written by SaveState; the value is unboxed as an int.
                Pivot.SelectedIndex = (int)e.PageState["tab"];
            }
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            e.PageState["tab"] = Pivot.SelectedIndex;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
            _id = (string) e.Parameter;
            // Details load only while no DataContext is set yet and an id was passed.
            if (DataContext == null && !string.IsNullOrEmpty(_id))
            {
                // The subscribe control is hidden when the logged-in user is viewing their own
                // channel.
                SubscribeGrid.Visibility = App.User.IsLogined && App.User.UserId == _id
                    ? Visibility.Collapsed
                    : Visibility.Visible;
                LoadDetails();
            }
        }

        /// <summary>
        /// If the fetch fails, _channel stays null, the subscription check is skipped and the
        /// button shows the add-subscription text.
        /// </summary>
        private async void LoadDetails()
        {
            try
            {
                var youtube = new YoutubeClient();
                _channel = await youtube.GetChannelAsync(_id);
                DataContext = _channel;
            }
            catch (Exception)
            {
            }
            ProgressRing.IsActive = false;
            ProgressRing.Visibility = Visibility.Collapsed;
            if (_channel != null)
            {
                // A non-null id means a subscription exists.
                _subscribeid = await ApiHelper.CheckChannelSubcribe(_channel.Id);
                _subcribed = _subscribeid != null;
            }
            ReloadSubcribeButton();
        }

        private void ReloadSubcribeButton()
        {
            if (_subcribed)
            {
                SubscribeTextBlock.Text = loader.GetString("detailsremovescribe");
            }
            else
            {
                SubscribeTextBlock.Text = loader.GetString("detailsaddsubscribe");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        private async void VideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Paging starts only when the bound item is the last video, a next page is expected
            // and no fetch is running. An ordered (non-1) load sets the token to null, so nothing
            // more is paged.
            if (!_videoloading && !string.IsNullOrEmpty(_nextVideoPageToken) && videos.Any() && videos.Last() == args.NewValue)
            {
                _videoloading = true;
                try
                {
                    await LoadVideos();
                }
                catch (Exception)
                {
                }
                _videoloading = false;
            }
        }

        private async void Pivot_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BottomAppBar != null)
            {
                // The order command only makes sense on the videos tab, index 1.
                BottomAppBar.Visibility = Pivot.SelectedIndex == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            if (Pivot.SelectedIndex == 1)
            {
                if (!_loadvideo)
                {
                    // Set before awaiting so reselecting the tab during the load doesn't start a
                    // second one; it stays set after a failure, so there is no retry.
                    _loadvideo = true;
                    try
                    {
                        await LoadVideos();
                    }
                    catch (Exception)
                    {
                    }
                    VideosProgressRing.IsActive = false;
                    VideosProgressRing.Visibility = Visibility.Collapsed;
                }
            }
            if (Pivot.SelectedIndex == 2)
            {
                if (!_loadplaylist)
                {
                    _loadplaylist = true;
                    try
                    {
                        await LoadPlaylists();
                    }
                    catch (Exception)
                    {
                    }
                    PlaylistProgressRing.IsActive = false;
                    PlaylistProgressRing.Visibility = Visibility.Collapsed;
                }
            }
        }

        private async Task LoadPlaylists()
        {
            // Polls every 100 ms until OnNavigatedTo has stored the channel id.
            while (_id == null)
            {
                await Task.Delay(100);
            }
            var youtube = new YoutubeClient();
            var channelPlaylists = await youtube.GetPlaylistsForChannel(_id);
            foreach (var playlist in channelPlaylists)
            {
                this.playlists.Add(playlist);
            }
        }

        private async Task LoadVideos()
        {
            var youtube = new YoutubeClient();
            var result = await youtube.GetChannelUploadsPerPageAsync(_id, videoPage);
            videoPage++;
            // Order 1, the default when no setting exists, keeps API order and pages lazily. Any
            // other value first fetches every page.
            var order = ApplicationData.Current.LocalSettings.Values.ContainsKey("VideoOrderBy") ? (int)ApplicationData.Current.LocalSettings.Values["VideoOrderBy"] : 1;
            if (order != 1)
            {
                var all = result.ToList();
                // Fetches pages until one comes back empty. For example, with pages 0–2 filled,
                // this reads pages 1, 2 and 3 and leaves videoPage at 4.
                while (result.Any())
                {
                    result = await youtube.GetChannelUploadsPerPageAsync(_id, videoPage++);
                    all.AddRange(result);
                }
                // Order 0 sorts by view count descending, with missing statistics counted as 0.
                // Other values reverse the collected order.
                result = order == 0 ? all.OrderByDescending(v => v.Statistics == null ? 0 : v.Statistics.ViewCount) : all.AsEnumerable().Reverse();
            }
            // After page 0 loads in order 1, videoPage is 1 and the token becomes "1". An empty
            // page clears it and ends paging.
            _nextVideoPageToken = order == 1 && result.Any() ? videoPage.ToString() : null;
            foreach (var video in result)
            {
                this.videos.Add(video);
            }
        }

        private void VideoItem_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Opens the player with the Video bound to the tapped item.
            PlayerPage.Open((Video)((FrameworkElement)sender).DataContext);
        }

        private async void PlaylistItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (!_playlistloading && !string.IsNullOrEmpty(_nextPlaylistPageToken) && playlists.Any() && playlists.Last() == args.NewValue)
            {
                _playlistloading = true;
                await LoadPlaylists();
                _playlistloading = false;
            }
        }

        private async void subscribe_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Without a login nothing is sent; the user is sent to the login page instead.
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }
            // Temporary text, replaced by ReloadSubcribeButton once the request ends.
            SubscribeTextBlock.Text = loader.GetString("submitting");
            if (!_subcribed)
            {
                try
                {
                    var youtubeService = await App.User.GetYouTubeService();
                    // The insert request needs only snippet.resourceId.channelId. The returned
                    // subscription's Id is kept for a later delete.
                    Google.Apis.YouTube.v3.Data.Subscription subscription = new Google.Apis.YouTube.v3.Data.Subscription();
                    subscription.Snippet = new Google.Apis.YouTube.v3.Data.SubscriptionSnippet();
                    subscription.Snippet.ResourceId = new Google.Apis.YouTube.v3.Data.ResourceId();
                    subscription.Snippet.ResourceId.ChannelId = _channel.Id;
                    var request = youtubeService.Subscriptions.Insert(subscription, "snippet");
                    var response = await request.ExecuteAsync();
                    _subcribed = true;
                    _subscribeid = response.Id;
                }
                catch (Exception exception)
                {
                    // A duplicate error means the server already holds the subscription, so it is
                    // treated as success and its id is fetched again for unsubscribing.
                    if (exception.Message.Contains("subscriptionDuplicate"))
                    {
                        _subcribed = true;
                        _subscribeid = await ApiHelper.CheckChannelSubcribe(_channel.Id);
                    }
                }

                // Any other failure leaves _subcribed false and reports the error.
                if (!_subcribed)
                {
                    await new MessageDialog(loader.GetString("subscribeerror"), loader.GetString("SUBSCRIBE")).ShowAsync();
                }
            }
            else
            {
                try
                {
                    var youtubeService = await App.User.GetYouTubeService();
                    // Deletion uses the stored subscription id, not the channel id.
                    var request = youtubeService.Subscriptions.Delete(_subscribeid);
                    await request.ExecuteAsync();
                    _subcribed = false;
                }
                catch (Exception exception)
                {
                    if (exception.Message.Contains("subscriptionDuplicate"))
                        _subcribed = false;
                }
                // On failure the state stays subscribed and an error dialog is shown.
                if (_subcribed)
                {
                    await new MessageDialog(loader.GetString("unscribeerror"), loader.GetString("SUBSCRIBE")).ShowAsync();
                }
            }
            ReloadSubcribeButton();
        }

        private void Html_OnLoaded(object sender, RoutedEventArgs e)
        {
            var html = (MyToolkit.Controls.HtmlView) sender;
            // Links in the channel's HTML are rendered by MyLinkGenerator in the PhoneAccentBrush
            // resource color, replacing the generator for "a" tags.
            html.Generators["a"] = new Helpers.MyLinkGenerator { Foreground = (Windows.UI.Xaml.Media.Brush)Application.Current.Resources["PhoneAccentBrush"] };
        }
    }
}
