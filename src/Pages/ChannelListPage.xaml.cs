/*
 * Shows a scrolling list of YouTube channels for a category id passed in as the navigation
 * parameter, fetching more pages as the user reaches the end. OnNavigatedTo stores the id once and
 * starts the first fetch. As item containers are bound, ChannelItem_OnDataContextChanged spots the
 * last channel and asks LoadData for the next page while a page token remains. LoadData picks a
 * signed-in or visitor service, appends the results to the collection bound to the list view,
 * keeps the next token and hides the progress ring.
 */
using PerfectTube.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;

// The Basic Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=234237

namespace PerfectTube.Pages
{
	/// <summary>
	/// A basic page that provides characteristics common to most applications.
	/// </summary>
	public sealed partial class ChannelListPage : BasicPage
	{

        #region 变量
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        private ObservableCollection<Channel> channels = new ObservableCollection<Channel>();
        private bool _channelloading = false;
        private string _nextPageToken = null;
        private string _id = null;//分类ID
         #endregion

        public ChannelListPage()
        {
            this.InitializeComponent();
            // The cached instance keeps _id and the loaded channels, so coming back to this page
            // does not fetch again.
            NavigationCacheMode = NavigationCacheMode.Required;

            this.navigationHelper = new NavigationHelper(this);
            this.NavigationHelper.GoBackCommand = new RelayCommand(() =>
            {
                if (PlayerPage.IsShow)
                    return;
                // Turning caching off before leaving means the next visit builds a fresh page with
                // a null _id, so another category starts from its first page.
                NavigationCacheMode = NavigationCacheMode.Disabled;
                if (this.Frame.CanGoBack)
                    this.Frame.GoBack();
            });
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            // The list view is bound once here, so each Add in LoadData shows up on screen as it
            // happens.
            this.ChannelListView.ItemsSource = channels;
        }


        #region NavigationHelper 注册
       
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// Gets the view model for this <see cref="Page"/>.
        /// This can be changed to a strongly typed view model.
        /// </summary>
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

        #endregion

        #region Navigation
        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.  The Parameter
        /// property is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            // _id is null only on the first visit to this instance; a cached revisit skips the
            // reload.
            if (_id == null)
            {
                _id = (string)e.Parameter;
                // Not awaited, so navigation finishes while the first page downloads.
                LoadData();
            }
            
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        #endregion

        /// <summary>
        /// 数据加载
        /// </summary>
        private async void ChannelItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Stops overlapping requests when several containers are rebound while a page is still
            // loading.
            if (_channelloading)
                return;

            // The token is null until the first response arrives and is empty or null after the
            // last page, so no paging happens in either case.
            if (string.IsNullOrEmpty(_nextPageToken))
                return;

            // Only the container bound to the last channel (by reference) triggers paging; with 20
            // channels loaded, binding the 20th asks for the next page.
            if ((channels?.Any() == true) && (ReferenceEquals(channels.Last(), args.NewValue)))
            {
                _channelloading = true;
                await LoadData();
                // LoadData catches its own exceptions, so this flag is reset even when a request
                // fails.
                _channelloading = false;
            }
        }

        private async Task LoadData()
        {
            try
            {
                YouTubeService youtubeService;
                if (App.User.IsLogined)
                    youtubeService = await App.User.GetYouTubeService();
                else
                    youtubeService = Helpers.YoutubeService.GetVisitorYouTubeService();

                var channellistRequest = youtubeService.Channels.List("snippet,statistics");
                channellistRequest.CategoryId = _id;
                if (!string.IsNullOrEmpty(_nextPageToken))
                    channellistRequest.PageToken = _nextPageToken;
                var response = await channellistRequest.ExecuteAsync();
                // Saved before items are added; a null token on the final page stops further
                // paging.
                _nextPageToken = response.NextPageToken;
                foreach (var item in response.Items)
                {
                    channels.Add(item);
                }
            }
            catch (Exception)
            {
                new MessageDialog(new ResourceLoader().GetString("loaderror")).ShowAsync();
            }
            // Runs after both success and failure, so the ring is gone after the first load and
            // stays hidden while later pages load.
            ChannelsProgressRing.IsActive = false;
            ChannelsProgressRing.Visibility = Visibility.Collapsed;

        }
    }
}
