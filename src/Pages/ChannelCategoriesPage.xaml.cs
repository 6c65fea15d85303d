using System;
using System.Collections.ObjectModel;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Common;
using PerfectTube.Helpers;
using Windows.ApplicationModel.Resources;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.Pages
{
    public sealed partial class ChannelCategoriesPage : BasicPage
    {
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private readonly ObservableCollection<GuideCategory> categories = new ObservableCollection<GuideCategory>();

        public ChannelCategoriesPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            CategoryListView.ItemsSource = categories;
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
            // Categories are kept on this page instance, so navigating back here does not refetch
            // them.
            if (categories.Count > 0)
            {
                return;
            }
            try
            {
                // A signed-in user gets their own service. Otherwise the visitor service is used.
                YouTubeService service = App.User.IsLogined ? await App.User.GetYouTubeService() : YoutubeService.GetVisitorYouTubeService();
                var request = service.GuideCategories.List("snippet");
                // Region and display language come from RegionControler, so category names follow
                // the user's settings.
                request.RegionCode = RegionControler.GetCurrentRegionCode();
                request.Hl = RegionControler.GetCurrentLanguageCodeForGooogle();
                var response = await request.ExecuteAsync();
                foreach (var item in response.Items)
                {
                    categories.Add(item);
                }
            }
            catch (Exception)
            {
                // The dialog is not awaited, so the ring below is hidden while it shows.
                new MessageDialog(new ResourceLoader().GetString("loaderror")).ShowAsync();
            }
            ProgressRing.IsActive = false;
            ProgressRing.Visibility = Visibility.Collapsed;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private void Category_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            var category = ((FrameworkElement)sender).DataContext as GuideCategory;
            if (category != null)
            {
                // ChannelListPage reads this category Id as its navigation parameter.
                Frame.Navigate(typeof(ChannelListPage), category.Id);
            }
        }
    }
}
