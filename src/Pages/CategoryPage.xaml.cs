using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PerfectTube.Common;
using PerfectTube.Helpers.Componets;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Video = YoutubeExplode.Models.Video;
using VideoCategory = Google.Apis.YouTube.v3.Data.VideoCategory;

namespace PerfectTube.Pages
{
    public sealed partial class CategoryPage : BasicPage
    {
        public static VideoCategory Category;

        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private readonly ObservableCollection<Video> videos = new ObservableCollection<Video>();
        private YWebApi api;

        public CategoryPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            VideoListView.ItemsSource = videos;
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            if (Category != null && api == null)
            {
                HeaderTextBlock.Text = Category.Snippet.Title;
                api = new YWebApi();
                await LoadVideos();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private async Task LoadVideos()
        {
            ProgressRing.IsActive = true;
            ProgressRing.Visibility = Visibility.Visible;
            try
            {
                foreach (var video in await api.load(YWebApi.trendingLink, Category.Id))
                {
                    videos.Add(video);
                }
            }
            catch (Exception)
            {
            }
            ProgressRing.IsActive = false;
            ProgressRing.Visibility = Visibility.Collapsed;
        }

        private void VideoItem_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            PlayerPage.Open((Video)((FrameworkElement)sender).DataContext);
        }
    }
}
