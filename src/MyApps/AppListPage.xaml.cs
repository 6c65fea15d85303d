using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using PerfectTube.Common;
using PerfectTube.Pages;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.MyApps
{
    public sealed partial class AppListPage : BasicPage
    {
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private readonly ObservableCollection<MoreApps.AppInfo> apps = new ObservableCollection<MoreApps.AppInfo>();

        public AppListPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            AppListView.ItemsSource = apps;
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
            // The list belongs to this page instance, so it is fetched only once. After a failed
            // fetch the list is still empty, and the next visit tries again.
            if (apps.Count > 0)
            {
                return;
            }
            try
            {
                var settings = ApplicationData.Current.LocalSettings.Values;
                // Any stored language containing "vi" selects the Vietnamese list. A missing
                // setting falls back to en-US.
                var language = settings.ContainsKey("language") ? (string)settings["language"] : "en-US";
                // The random 0-99 query value varies the URL, so a repeat visit is less likely to
                // get a cached copy.
                var content = await new HttpClient().GetStringAsync((language.Contains("vi")
                    ? "http://apps.example/applist.vi.json?rnd="
                    : "http://apps.example/applist.json?rnd=") + new Random().Next(100));
                foreach (var app in JsonConvert.DeserializeObject<MoreApps.AppInfo[]>(content))
                {
                    apps.Add(app);
                }
            }
            catch (Exception)
            {
            }
            // The ring is hidden whether or not the fetch worked. Errors just leave the list
            // empty.
            ProgressRing.IsActive = false;
            ProgressRing.Visibility = Visibility.Collapsed;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private async void App_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            var app = ((FrameworkElement)sender).DataContext as MoreApps.AppInfo;
            if (app != null)
            {
                // Opens the Store page for the tapped app's AppId.
                await Launcher.LaunchUriAsync(new Uri("ms-windows-store:navigate?appid=" + app.AppId));
            }
        }
    }
}
