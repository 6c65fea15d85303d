/*
 * Shows YouTube videos scraped from a YouTube web page whose path arrives as the navigation
 * parameter, and loads further pages as the user scrolls. LoadData fetches the page HTML, or a
 * JSON continuation, and collects video ids from data-video-ids attributes. It then resolves those
 * ids in batches through the YouTube Data API into the videos collection bound to the list.
 * _activityNextToken carries the next continuation URL between calls, and
 * VideoItem_OnDataContextChanged calls LoadData again when the last item is bound, guarded by
 * _loading. The static Title is read once by the constructor, and CurrentPlaylistVideos exposes
 * the same collection elsewhere.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Google.Apis.YouTube.v3.Data;
using Newtonsoft.Json.Linq;
using PerfectTube.Common;
using PerfectTube.Helpers;
using Google.Apis.YouTube.v3;
using HtmlAgilityPack;

namespace PerfectTube.Pages
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class FeedDetailsPage : BasicPage
    {
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private string _id;
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableCollection<Video> videos = new ObservableCollection<Video>();
        private bool _isHistory;
        /// <summary>
        /// Absolute URL of the next continuation page, or null when none is known; null also makes
        /// LoadData fetch the base page.
        /// </summary>
        private string _activityNextToken;

        /// <summary>
        /// Set to this page's collection in the constructor, so it refers to the most recently
        /// constructed instance.
        /// </summary>
        public static ObservableCollection<Video> CurrentPlaylistVideos;
        /// <summary>
        /// True while a scroll-triggered load runs, so another bind of the last item does not start
        /// an overlapping LoadData.
        /// </summary>
        private bool _loading;
        public static string Title;
        private AppBarButton pinbutton;
        private Dictionary<Video, string> IDs = new Dictionary<Video, string>();


        public FeedDetailsPage()
        {
            InitializeComponent();

            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += NavigationHelper_LoadState;
            this.navigationHelper.SaveState += NavigationHelper_SaveState;

            // Title is consumed and cleared here, so a later instance without a new Title keeps
            // the default header.
            if (!String.IsNullOrEmpty(Title))
            {
                HeaderTextBlock.Text = Title.ToUpper();
                Title = "";
            }
            MainListView.ItemsSource = videos;
            CurrentPlaylistVideos = videos;
            
            
        }

        /// <summary>
        /// Gets the <see cref="NavigationHelper"/> associated with this <see cref="Page"/>.
        /// </summary>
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

        #region NavigationHelper registration

        /// <summary>
        /// Populates the page with content passed during navigation.  Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        /// <param name="sender">
        /// The source of the event; typically <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">Event data that provides both the navigation parameter passed to
        /// <see cref="Frame.Navigate(Type, Object)"/> when this page was initially requested and
        /// a dictionary of state preserved by this page during an earlier
        /// session.  The state will be null the first time a page is visited.</param>
        void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
            // PageState is null on a first visit; when the page is recreated, the header saved by
            // NavigationHelper_SaveState is restored.
            if (e.PageState != null)
            {
                HeaderTextBlock.Text = (string) e.PageState["title"];
            }
        }
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            e.PageState["title"] = HeaderTextBlock.Text;
        }

        #endregion

        protected override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.
        /// This parameter is typically used to configure the page.</param>
        protected override async void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
            // Without a parameter nothing is loaded and the progress ring stays active.
            if (e.Parameter != null)
            {
                _id = e.Parameter.ToString();
                // Any failure in the first load only hides the ring, and videos added before the
                // failure stay listed.
                try
                {
                    await LoadData();
                }
                catch (Exception)
                {
                    ProgressRing.IsActive = false;
                    this.ProgressRing.Visibility = Visibility.Collapsed;
                }
            }
        }

        private async Task LoadData()
        {
            // The signed-in or visitor service is also used for the Videos.List requests further
            // down.
            var service = App.User.IsLogined ? await App.User.GetYouTubeService() : YoutubeService.GetVisitorYouTubeService();
            var activityRequest = service.Activities.List("id");
            activityRequest.Mine = true;
            if (App.User.IsLogined)
                await activityRequest.ExecuteAsync();
            Random rnd = new Random();
            // The first call fetches the base page; later calls fetch the continuation URL with a
            // random number appended, so each request URL differs.
            var result = await PerfectTube.Helpers.YouTube.HttpGetAsync(_activityNextToken == null ? "https://www.youtube.com" + this._id : _activityNextToken + "?rnd=" + rnd.Next(), true);
            if (_activityNextToken != null)
            {
                try
                {
                    // Cleared first, so if the JSON lacks the expected fields, no continuation
                    // remains unless the button search below finds one.
                    _activityNextToken = null;
                    Windows.Data.Json.JsonObject jsonObj = Windows.Data.Json.JsonObject.Parse(result);
                    result = jsonObj["content_html"].GetString();
                    var nextpage = jsonObj["load_more_widget_html"].GetString();
                    // Skips the attribute name plus the opening quote, and the next line cuts at
                    // the closing quote; data-uix-load-more-href="/p?x=1" yields "/p?x=1".
                    nextpage = nextpage.Substring(nextpage.IndexOf("data-uix-load-more-href=") + "data-uix-load-more-href=".Length + 1);
                    nextpage = nextpage.Substring(0, nextpage.IndexOf("\""));
                    _activityNextToken = "https://www.youtube.com" + nextpage;
                }
                catch (Exception)
                {
                }
                
            }

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(result);
            
            // Reached for the base page, or for a continuation without a next link; a button
            // carrying the load-more attribute supplies the next URL.
            if (_activityNextToken == null)
            {
                var loadMoreButtons = doc.DocumentNode.Descendants("button").Where(x => x.GetAttributeValue("data-uix-load-more-href", "") != "");
                if (loadMoreButtons.Any())
                {
                    _activityNextToken = "https://www.youtube.com" + loadMoreButtons.First().GetAttributeValue("data-uix-load-more-href", "");
                }
            }    

            var list = doc.DocumentNode.Descendants().
                Where(x => x.GetAttributeValue("data-video-ids", "") != "");
            var allIds = "";
            string idBatch = "";
            var idCount = 0;
            var idBatches = new List<string>();
            // Each new id is appended with a leading comma to both the running list of all ids and
            // the current batch, and ids already in allIds are skipped.
            foreach (var item in list)
            {
                
                var itemId = item.GetAttributeValue("data-video-ids", "");
                if (!allIds.Contains(itemId))
                {
                    allIds = allIds + "," + itemId;
                    idBatch = idBatch + "," + itemId;
                    idCount++;
                }
                // When the 41st new id is added, idCount becomes 41, which is more than 40, so
                // that batch is stored and a fresh one is started.
                if (idCount > 40)
                {
                    idBatches.Add(idBatch);
                    idBatch = "";
                    idCount = 0;
                }
            }
            // Stores the final partial batch, e.g. 7 leftover ids after one full batch of 41.
            if (!string.IsNullOrWhiteSpace(idBatch))
            {
                idBatches.Add(idBatch);
            }
            if (allIds.Length > 0)
                {
                    foreach (var batch in idBatches)
                    {
                        var request = service.Videos.List("snippet,statistics,contentDetails");
                        // Substring(1) drops the leading comma, turning ",a,b" into "a,b" for the
                        // API's comma-separated id list.
                        request.Id = batch.Substring(1);
                        var response = await request.ExecuteAsync();
                        foreach (var video in response.Items)
                        {
                            // Items are appended in response order, and because the collection is
                            // observable, the bound list updates as each one is added.
                            videos.Add(video);
                        }
                    }
                     
            }
            ProgressRing.IsActive = false;
            this.ProgressRing.Visibility = Visibility.Collapsed;
        }

        private void VideoItem_OnTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The tapped element's DataContext is a Video from the bound collection, converted by
            // YWebApi.ToVideo before PlayerPage opens.
            var video = (Video)((FrameworkElement)sender).DataContext;
            PlayerPage.Open(PerfectTube.Helpers.Componets.YWebApi.ToVideo(video));
        }

        private async void VideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Binding the last video means the list has scrolled to its end, and a continuation is
            // loaded only when a next URL is known.
            if (!string.IsNullOrEmpty(_activityNextToken) && videos.Any() && videos.Last() == args.NewValue)
            {
                if (!_loading)
                {
                    _loading = true;
                    // Failures are ignored, and _loading is reset afterwards, so the next bind of
                    // the last item can try again.
                    try
                    {
                        await LoadData();
                    }
                    catch (Exception)
                    {
                    }
                    _loading = false;
                }
            }
        }
    }
}
