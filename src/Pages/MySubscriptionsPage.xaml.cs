using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PerfectTube.Common;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;

// The Basic Page item template is documented at http://go.microsoft.com/fwlink/?LinkID=390556

namespace PerfectTube.Pages
{
    public sealed partial class MySubscriptionsPage : BasicPage
    {
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        private ObservableCollection<YoutubeExplode.Models.Channel> channels = new ObservableCollection<YoutubeExplode.Models.Channel>();

        /// <summary>
        /// Stops overlapping page loads while a fetch is running, since several list items can be
        /// bound during one load.
        /// </summary>
        private bool _channelloading;
        /// <summary>
        /// Null or empty means no page has been fetched yet or the last page was reached. The
        /// scroll handler only loads more while this is non-empty.
        /// </summary>
        private string _nextPageToken = null;

        public MySubscriptionsPage()
        {
            InitializeComponent();

            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            ChannelListView.ItemsSource = channels;

            var loader = new Windows.ApplicationModel.Resources.ResourceLoader();

            TitleTextBlock.Text = loader.GetString("menusubscribeto").ToUpper();
            // Not awaited, so the constructor returns while the first page is fetched. LoadData
            // catches its own failures.
            LoadData();
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// Populates the page with content passed during navigation. Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        /// <param name="sender">
        /// The source of the event; typically <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">Event data that provides both the navigation parameter passed to
        /// <see cref="Frame.Navigate(Type, Object)"/> when this page was initially requested and
        /// a dictionary of state preserved by this page during an earlier
        /// session. The state will be null the first time a page is visited.</param>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        /// <summary>
        /// Preserves state associated with this page in case the application is suspended or the
        /// page is discarded from the navigation cache. Values must conform to the serialization
        /// requirements of <see cref="SuspensionManager.SessionState"/>.
        /// </summary>
        /// <param name="sender">The source of the event; typically <see cref="NavigationHelper"/></param>
        /// <param name="e">Event data that provides an empty dictionary to be populated with
        /// serializable state.</param>
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        #region NavigationHelper registration

        /// The methods provided in this section are simply used to allow
        /// NavigationHelper to respond to the page's navigation methods.
        /// 
        /// Page specific logic should be placed in event handlers for the  
        /// <see cref="NavigationHelper.LoadState"/>
        /// and <see cref="NavigationHelper.SaveState"/>.
        /// The navigation parameter is available in the LoadState method 
        /// in addition to page state preserved during an earlier session.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        #endregion

        /// <summary>
        /// Incremental loading: when the item being bound is the last channel in the list, the next
        /// page is fetched. The comparison is by reference against the list's own objects.
        /// </summary>
        private async void ChannelItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (!_channelloading && string.IsNullOrEmpty(_nextPageToken) == false)
            {
                if (channels.Any() && channels.Last() == args.NewValue)
                {
                    _channelloading = true;
                    await LoadData();
                    _channelloading = false;
                }
            }
        }

        /// <summary>
        /// Fetches one page of the signed-in user's subscriptions, then the channel details for
        /// that page in a second request. When not signed in, it navigates to the login page and
        /// returns before the progress ring is hidden.
        /// </summary>
        private async Task LoadData()
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }

            try
            {
                var youtube = await App.User.GetYouTubeService();

                var subscriptonListRequest = youtube.Subscriptions.List("snippet");
                subscriptonListRequest.Mine = true;
                // The first call sends no token, so the first page is returned.
                if (!string.IsNullOrEmpty(_nextPageToken))
                    subscriptonListRequest.PageToken = _nextPageToken;

                var subscriptions = await subscriptonListRequest.ExecuteAsync();
                // A null token in the response marks the last page, which stops further loads from
                // the scroll handler.
                _nextPageToken = subscriptions.NextPageToken;

                // An empty page makes no channel request.
                if (subscriptions.Items.Count > 0)
                {
                    var channelListRequest = youtube.Channels.List("snippet,statistics,brandingSettings");
                    // The channel ids are joined with commas so one request covers the whole page,
                    // e.g. ids A, B and C become "A,B,C".
                    var joinChannelIds = subscriptions.Items[0].Snippet.ResourceId.ChannelId;
                    for (var it = 1; it < subscriptions.Items.Count; it++)
                    {
                        joinChannelIds += "," + subscriptions.Items[it].Snippet.ResourceId.ChannelId;
                    }

                    channelListRequest.Id = joinChannelIds;
                    var channelResults = await channelListRequest.ExecuteAsync();

                    foreach (var item in channelResults.Items)
                    {
                        // A missing thumbnail set passes a null URL instead of throwing.
                        channels.Add(new YoutubeExplode.Models.Channel(item.Id, item.Snippet.Title, item.Snippet.Thumbnails?.High?.Url));
                    }
                }
            }
            catch (Exception)
            {
                new MessageDialog(new Windows.ApplicationModel.Resources.ResourceLoader().GetString("loaderror")).ShowAsync();
            }

            // Runs after both success and failure, so the ring is hidden either way.
            ChannelsProgressRing.IsActive = false;
            ChannelsProgressRing.Visibility = Visibility.Collapsed;
        }

        private void BrowseChannel_OnClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(ChannelCategoriesPage));
        }
    }
}
