/*
 * Shows a promotional tile for another app taken from a JSON app list, on a schedule driven by a
 * launch counter kept in local settings. On load the counter is bumped and tested against
 * RunToShow to decide whether Show runs. Show takes the list from the cached field or a web
 * download, falling back to a settings copy and then a bundled asset, and binds a random entry
 * that matches no package installed from the same publisher. Tap handlers toggle a details panel
 * with storyboards, and the store tap opens the chosen app's store page.
 */
using System;
using System.Threading.Tasks;
using PerfectTube;
using PerfectTube.MyApps;
using Windows.ApplicationModel.Resources;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Newtonsoft.Json;
using System.Net.Http;
using Windows.ApplicationModel;
using Windows.Phone.Management.Deployment;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace PerfectTube.MyApps
{
    public partial class PromoteControl : UserControl
    {

        private bool _firstTime;
        private Random rnd;
        private IPropertySet settings;

        private int _runToShow;
        /// <summary>
        /// Holds the last list text so later Show calls skip the download.
        /// </summary>
        private string _appListJson;

        public PromoteControl()
        {
            InitializeComponent();
            settings = ApplicationData.Current.LocalSettings.Values;
            rnd = new Random();
            Loaded += PromoteControl_Loaded;
        }

        /// <summary>
        /// Divisor for the display schedule in the Loaded handler, so it must be set before the
        /// control loads.
        /// </summary>
        public int RunToShow
        {
            get
            {
                return _runToShow;
            }
            set
            {
                _runToShow = value;
            }
        }

        private void PromoteControl_Loaded(object sender, RoutedEventArgs e)
        {
            _firstTime = false;
            // The counter lives in local settings, so it keeps counting across app launches.
            var count = settings.ContainsKey("promote_count") ? (int)settings["promote_count"] : 0;
            count++;
            settings["promote_count"] = count;

            // && binds tighter than ||, so this shows when RunToShow is below 3 and count divides
            // evenly, or when count leaves remainder 2. With RunToShow 5, counts 2, 7 and 12 show;
            // with RunToShow 2, every even count shows.
            if ((RunToShow < 3) && (count % RunToShow == 0)
                || (count % RunToShow == 2)
                )
                Show();
        }

        public async void Show()
        {
            if (Windows.ApplicationModel.DesignMode.DesignModeEnabled)
                return;
            

            using var http = new HttpClient();
            // Any language value containing "vi" selects the vi list; with no stored language the
            // default is "en-US". A random number below 100 is appended so the request URL varies.
            var language = settings.ContainsKey("language") ? (string) settings["language"] : "en-US";
            string content;

            if (!string.IsNullOrEmpty(_appListJson))
            {
                content = _appListJson;
            }
            else
            {
                try
                {
                    content =
                        await http.GetStringAsync(
                        language.Contains("vi") ?
                            new Uri("http://apps.example/applist.vi.json?rnd=" + new Random().Next(100)) :
                            new Uri("http://apps.example/applist.json?rnd=" + new Random().Next(100)));
                }
                catch (Exception)
                {
                    // Any download failure drops through to the stored copies below.
                    content = null;
                }
            }

            if (string.IsNullOrEmpty(content))
            {
                if (settings.ContainsKey("applist.json"))
                    content = (string) settings["applist.json"];
                else
                    content = await ReadFile("applist.json");
            }
            // The result is cached even when empty, so the next Show tries the download again.
            _appListJson = content;
            if (!string.IsNullOrEmpty(content))
            {
                var packages = InstallationManager.FindPackagesForCurrentPublisher();
                var listApps = JsonConvert.DeserializeObject<MoreApps.AppInfo[]>(content);
                // Up to 20 random draws, which may repeat; if every draw is an installed app,
                // nothing is bound and visibility is left unchanged.
                for (int i = 0; i < 20; i++)
                {
                    var app = listApps[rnd.Next(listApps.Length)];

                    var found = false;
                    foreach (var package in packages)
                    {
                        // Package product ids carry braces, so they are stripped and both sides
                        // lowercased before comparing.
                        var packageAppId = package.Id.ProductId.Replace("{", "").Replace("}", "").ToLower();
                        if (app.AppId.ToLower() == packageAppId)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Binding the app as DataContext feeds the tile's bindings and is what
                        // AppShow_Tapped reads back.
                        DataContext = app;
                        Visibility = Visibility.Visible;

                        SwingStoryboard.Begin();
                        settings["promotelastshow"] = DateTime.Now.Ticks;
                        settings["promotelastshow_"+app.AppId] = DateTime.Now.Ticks;
                        break;
                    }
                }

            }


        }

        /// <summary>
        /// filePath is resolved inside the package's Assets folder.
        /// </summary>
        public async Task<string> ReadFile(string filePath)
        {
            var folder = await Package.Current.InstalledLocation.GetFolderAsync("Assets");
            return await FileIO.ReadTextAsync(await folder.GetFileAsync(filePath));
        }



        /// <summary>
        /// Lets the page close an open details panel on back instead of navigating.
        /// </summary>
        public void BackKeyPressed()
        {
            if (DetailsGrid.Visibility == Visibility.Visible)
            {
                AlphaGrid_OnTapped(null, null);
            }
        }

        public bool IsShow()
        {
            return (DetailsGrid.Visibility == Visibility.Visible);
        }

        private void AlphaGrid_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            HideDetailsStoryboard.Begin();
            // The handler removes itself, so repeated taps don't stack subscriptions.
            HideDetailsStoryboard.Completed += HideDetailsStoryboard_Completed;
        }

        private void HideDetailsStoryboard_Completed(object sender, object e)
        {
            HideDetailsStoryboard.Completed -= HideDetailsStoryboard_Completed;
            DetailsGrid.Visibility = Visibility.Collapsed;
            AlphaGrid.Visibility = Visibility.Collapsed;
            PromoteClose.Visibility = Visibility.Collapsed;
            PromoteIcon.Visibility = Visibility.Visible;
        }

        public static void RunDelay(TimeSpan delay, Action action)
        {

            var timer = new DispatcherTimer();
            timer.Interval = delay;
            // The action runs once after the delay and then the timer stops.
            timer.Tick += (sender, args) =>
            {
                action();
                timer.Stop();
                timer = null;
            };
            timer.Start();
        }

        private void UIElement_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Tapping while details are open hides the whole control after one second, giving
            // HideForeverDetailsStoryboard time to play.
            if (DetailsGrid.Visibility == Visibility.Visible)
            {
                RunDelay(TimeSpan.FromSeconds(1), () =>
                {
                    Visibility = Visibility.Collapsed;
                });
                HideForeverDetailsStoryboard.Begin();
            }
            else
            {
                ShowDetailsStoryboard.Begin();
            }
        
            // Flips details; close button and overlay then follow its new state, so opening shows
            // details, close and overlay and hides the icon.
            DetailsGrid.Visibility = DetailsGrid.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            PromoteIcon.Visibility = PromoteIcon.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
            PromoteClose.Visibility = DetailsGrid.Visibility;
            AlphaGrid.Visibility = DetailsGrid.Visibility;
        }

        private void AppShow_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var app = DataContext as MoreApps.AppInfo;
            if (app != null)
            {
                settings["promotelastclick"] = DateTime.Now.Ticks;
                // Opens the store page for the bound app using its lowercased id.
                Launcher.LaunchUriAsync(
                    new Uri("ms-windows-store:navigate?appid=" + app.AppId.ToLower()));
            }
        }
    }
}
