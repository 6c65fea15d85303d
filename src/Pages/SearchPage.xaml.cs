using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Google.Apis.YouTube.v3;
using PerfectTube.Common;
using PerfectTube.Helpers;
using YoutubeExplode;
using YoutubeExplode.Models;
using HttpClient = System.Net.Http.HttpClient;

namespace PerfectTube.Pages
{
    // The Search page contains three tabs: videos, playlists and channels
    public sealed partial class SearchPage
    {
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary(); 
        private readonly Windows.ApplicationModel.Resources.ResourceLoader loader = new Windows.ApplicationModel.Resources.ResourceLoader();

        // The data source for all sources is the format ObservableCollection Listview
        private readonly ObservableCollection<Video> videos = new ObservableCollection<Video>();
        private readonly ObservableCollection<Playlist> playlists = new ObservableCollection<Playlist>();
        private readonly ObservableCollection<Channel> channels = new ObservableCollection<Channel>();

        // data source for load more
        private YSeach playlistSeach;
        private YSeach channelSeach;

        // dynamic added load more because not support official Youtube api
        private int video_page = 1;

        // token for load more on each tabs
        private string _tab1Token;
        private string _tab2Token;
        private string _tab3Token;

        // flag load more
        private bool _videoloading;
        private bool _playlistloading;
        private bool _channelloading;

        // last keyword when search
        private string _keyword;

        // special for loading option with select index changes
        private bool _busy;

        // vertical scroll view of list videos
        private ScrollViewer _videoScrollViewer;
        // vertical scroll view of list playlists
        private ScrollViewer _playlistScrollViewer;
        // vertical scroll view of list channels
        private ScrollViewer _channelScrollViewer;

        // object for connecting to Youtube server v3 api
        private YouTubeService youtubeService = YoutubeService.GetVisitorYouTubeService();

        // For web requests of search suggestions
        private HttpClient client = new HttpClient();
        public SearchPage()
        {

            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            // Sets up danh sach lists of data
            VideoListView.ItemsSource = videos;

            // playlists
            PlaylistListView.ItemsSource = playlists;

            // channels
            ChannelListView.ItemsSource = channels;

            // set the placeholder text from the resources

            SearchTextBox.PlaceholderText = loader.GetString("SEARCH");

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
                // While saved indices are restored, _busy stops Option_OnSelectionChanged from
                // starting a search for each combo box. Pivot_OnSelectionChanged does not check
                // _busy, so restoring the tab can still start one.
                _busy = true;
                // These keys and casts must match what NavigationHelper_SaveState writes; a
                // missing key or a different type throws here.
                SearchTextBox.Text = (string)e.PageState["key"];
                Pivot.SelectedIndex = (int)e.PageState["tab"];
                TimeFilterComboBox.SelectedIndex = (int)e.PageState["o1"];
                ResultOrderComboBox.SelectedIndex = (int)e.PageState["o2"];
                DurationComboBox.SelectedIndex = (int)e.PageState["o3"];
                QualityComboBox.SelectedIndex = (int)e.PageState["o4"];
                _busy = false;
            }
        }
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            e.PageState["tab"] = Pivot.SelectedIndex;
            e.PageState["key"] = SearchTextBox.Text;
            e.PageState["o1"] = TimeFilterComboBox.SelectedIndex;
            e.PageState["o2"] = ResultOrderComboBox.SelectedIndex;
            e.PageState["o3"] = DurationComboBox.SelectedIndex;
            e.PageState["o4"] = QualityComboBox.SelectedIndex;
        }
        #region Navigation
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            if (e.Parameter != null)
            {
                // A navigation parameter becomes the search text and starts a search at once.
                SearchTextBox.Text = e.Parameter.ToString();
                StartNewSearch();
            }

        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }
        #endregion
        private void Search_OnKeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter)
            {
                StartNewSearch();
            }
        }
        /// <summary>
        /// Tim kiem ket qua voi tu khoa moi
        /// </summary>
        private void StartNewSearch()
        {

            SearchTextBox.IsSuggestionListOpen = false;
            // Hiding the keyboard and moving focus to the Pivot wait 0.2 seconds, and this runs
            // after the rest of this method has started.
            Utils.RunDelay(0.2, () =>
            {
                InputPane.GetForCurrentView().TryHide();
                Pivot.Focus(FocusState.Programmatic);
            });


            // The trimmed keyword is kept in a field so load-more pages use the same query even if
            // the box text changes later.
            _keyword = SearchTextBox.Text.Trim();

            // Paging state is reset before the new YSeach objects are created, so the first
            // DoSearch asks for page 1 of the new keyword.
            _tab1Token = _tab2Token = _tab3Token = null;
            videos.Clear();
            playlists.Clear();
            channels.Clear();
            video_page = 1;

            playlistSeach = new YSeach(YSeach.SearchKind.Playlist, _keyword);
            channelSeach = new YSeach(YSeach.SearchKind.Channel, _keyword);


            // thiet lap danh sach playlist
            PlaylistListView.ItemsSource = playlistSeach.Videos;


            // thiet lap danh sach channel
            ChannelListView.ItemsSource = channelSeach.Videos;


            DoSearch();

        }
        /// <summary>
        /// Only the tab selected in the Pivot is loaded. Switching tabs starts a new search for
        /// that tab.
        /// </summary>
        private async Task DoSearch()
        {
            try
            {
                // Locks the containers while loading, the progress ring is shown until loading is finished
                // Khoa container chua du lieu can tim kiem, icon progress sẽ hiện lên trong khi đang tải, va se mo khoi khi tải xong
                _videoloading = _playlistloading = _channelloading = true;

                // perform a search, based on the tab you want to perform the search at the tab category
                SearchTextBox.IsSuggestionListOpen = false;
                ProgressRing.Visibility = Visibility.Visible;
                ProgressRing.IsActive = true;

                // neu la tab 0 chung toi se tim kiem videos trong tab video
                // if the tab is 0, then we perform the search on the tab video
                if (Pivot.SelectedIndex == 0)
                {

                    var youtube = new YoutubeClient();
                    // The YSeach instance serves as a marker for the current search:
                    // StartNewSearch replaces playlistSeach, so comparing it after the await tells
                    // whether these results belong to an older keyword.
                    var search = playlistSeach;

                    // Tìm kiếm trang hien tai
                    // search the current page
                    var res = await youtube.SearchVideosAsync(_keyword, 1, video_page);

                    // a new search started meanwhile: these results are stale
                    if (search != playlistSeach)
                        return;

                    // next page
                    video_page++;
                    // The token holds the next page number as text. After the first page,
                    // video_page is 2 and the token is "2". An empty page sets it to null, which
                    // stops further load-more requests for videos.
                    _tab1Token = res.Any() ? video_page.ToString() : null;

                    foreach (var vid in res)
                        videos.Add(vid);
                } 

                else if (Pivot.SelectedIndex == 1)
                {
                    //Search for playlists
                    await playlistSeach.LoadAsync();

                } 
                else
                {
                    //Search for channels
                    await channelSeach.LoadAsync();
                }


            } 
            catch (Exception)
            {
                // The dialog is not awaited, so the flags and progress ring below are reset while
                // it is still showing.
                new MessageDialog(loader.GetString("loaderror")).ShowAsync();
            }

            // The flags are cleared even after a failure, so scrolling to the last item can try
            // again.
            _videoloading = false;
            _playlistloading = false;
            _channelloading = false;

            ProgressRing.Visibility = Visibility.Collapsed;
            ProgressRing.IsActive = false;

        }
        /// <summary>
        /// Xay ra moi khi DataContext cua video item thay doi
        /// Co kha nang la load more request EVENT
        /// </summary>
        private async void VideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            try
            {
                // Load-more starts when the last video in the list receives its DataContext, which
                // means the list has reached its final item.
                if (!_videoloading && !string.IsNullOrEmpty(_tab1Token))
                    if (videos.Any() && videos.Last() == args.NewValue)
                    {
                        _videoloading = true;
                        await DoSearch();
                        _videoloading = false;
                    }
            }
            catch (Exception)
            {
            }
        }

        private void VideoItem_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // The tapped element's DataContext must be a Video, or the cast throws.
            PlayerPage.Open((Video)((FrameworkElement)sender).DataContext);
        }

        /// <summary>
        /// Xay ra moi khi DataContext cua playlist item thay doi
        /// Co kha nang la load more request
        /// </summary>
        private async void PlaylistItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            try
            {
                // For playlists and channels, paging state lives in YSeach.HasMore rather than in
                // a token.
                if (!_playlistloading && playlistSeach.HasMore)
                    if (playlistSeach.Videos.Any() && playlistSeach.Videos.Last() == args.NewValue)
                    {
                        _playlistloading = true;
                        await DoSearch();
                        _playlistloading = false;
                    }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Xay ra moi khi DataContext cua channel item thay doi
        /// Co kha nang la load more request event
        /// </summary>
        private async void ChannelItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            try
            {
                if (!_channelloading && channelSeach.HasMore)
                    if (channelSeach.Videos.Any() && channelSeach.Videos.Last() == args.NewValue)
                    {
                        _channelloading = true;
                        await DoSearch();
                        _channelloading = false;
                    }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Call Get Suggestion from Google service
        /// </summary>
        private async void SearchAutoSuggestBox_OnTextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            try
            {
                // only load suggestions for text typed by the user
                if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
                {

                    // suggestions for more than 2 characters
                    if (sender.Text.Length > 2)
                    {
                        List<string> suggestions = new List<string>();

                        // Google suggestion service
                        string response =
                            await
                                client.GetStringAsync(
                                    "http://suggestqueries.google.com/complete/search?client=youtube&ds=yt&q=" +
                                    WebUtility.UrlEncode(SearchTextBox.Text));

                        if (!string.IsNullOrEmpty(response))
                        {
                            // Keeps only the text from the first '[' to the last ']', so anything
                            // around the JSON array is dropped before JsonArray.Parse.
                            response = response.Substring(response.IndexOf("[", StringComparison.Ordinal));
                            response = response.Substring(0, response.LastIndexOf("]", StringComparison.Ordinal) + 1);

                            // Element 1 of the parsed array is the list of suggestion entries, and
                            // each entry is itself an array.
                            foreach (var item in JsonArray.Parse(response)[1].GetArray())
                            {
                                // the suggestion text is the first element of each item array
                                string str = item.GetArray().First().GetString();

                                suggestions.Add(str);
                            }

                            // The typed text is always offered as the first choice unless the
                            // service already returned it.
                            if (!suggestions.Contains(sender.Text))
                                suggestions.Insert(0, sender.Text);
                            sender.ItemsSource = suggestions;

                        }


                    }
                    else
                    {
                        // An empty list clears the suggestions shown for text that is too short.
                        sender.ItemsSource = new List<string>();
                    }

                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Tim kiem su kien, cu voi tu khoa moi
        /// </summary>
        private async void SearchAutoSuggestBox_OnSuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            // StartNewSearch reads SearchTextBox.Text, so the pause gives the box time to put the
            // chosen suggestion into Text first.
            if (args.SelectedItem != null)
                await Task.Delay(300);

            StartNewSearch();
        }

        /// <summary>
        /// Xoa noi dung tim kiem
        /// </summary>
        private void Clearbox_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            SearchTextBox.Text = "";
            SearchTextBox.Focus(FocusState.Programmatic);
            InputPane.GetForCurrentView().TryShow();
        }

        /// <summary>
        /// Thay doi trang click tren model Pivot
        /// </summary>
        private void Pivot_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The duration and quality filters are shown only on the video tab.
            DurationComboBox.Visibility = (Pivot.SelectedIndex == 0) ? Visibility.Visible : Visibility.Collapsed;
            QualityComboBox.Visibility = (Pivot.SelectedIndex == 0) ? Visibility.Visible : Visibility.Collapsed;
            // Changing tabs reruns the search because DoSearch fills only the selected tab.
            if (!string.IsNullOrEmpty(SearchTextBox.Text))
                StartNewSearch();
        }

        /// <summary>
        ///  Chuyen doi hien thi tuy chon luc an click vao option
        /// </summary>
        private void Optionbox_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            OptionsGrid.Visibility = OptionsGrid.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
        private void Option_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler can run before SearchTextBox is assigned, so that case must be skipped.
            if (!_busy && SearchTextBox != null && !string.IsNullOrEmpty(SearchTextBox.Text))
                StartNewSearch();
        }

        /// <summary>
        /// Lay ScrollViewer cua VideoList
        /// De an Option khi cuon.
        /// </summary>
        private void VideoListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the ViewChanged handler is attached only the
            // first time.
            if (_videoScrollViewer == null)
            {
                // First() throws if the list template contains no ScrollViewer.
                _videoScrollViewer = VideoListView.GetChildrenOfType<ScrollViewer>().First();
                _videoScrollViewer.ViewChanged += scrollViewer_ViewChanged;
            }
        }
        /// <summary>
        /// All three lists share this handler, so scrolling any of them hides the options panel.
        /// </summary>
        private void scrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            // An giao dien Option khi user cuon scroll view
            OptionsGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Same as VideoListView_OnLoaded for PlaylistList
        /// </summary>
        private void PlaylistListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_playlistScrollViewer == null)
            {
                _playlistScrollViewer = PlaylistListView.GetChildrenOfType<ScrollViewer>().First();
                _playlistScrollViewer.ViewChanged += scrollViewer_ViewChanged;
            }
        }
        private void ChannelListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_channelScrollViewer == null)
            {
                _channelScrollViewer = ChannelListView.GetChildrenOfType<ScrollViewer>().First();
                _channelScrollViewer.ViewChanged += scrollViewer_ViewChanged;
            }
        }

        private void SearchIcon_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            SearchTextBox.Focus(FocusState.Programmatic);
        }

        private void SearchTextBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Focus(FocusState.Programmatic);
        }
        

    }
}
