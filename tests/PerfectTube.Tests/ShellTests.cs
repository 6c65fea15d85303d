using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Helpers;
using PerfectTube.MyApps;
using PerfectTube.Pages;
using PerfectTube.Stubs.Server;
using Windows.ApplicationModel.Background;
using Windows.ApplicationModel.Store;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Notifications;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Xunit;
using Video = YoutubeExplode.Models.Video;

namespace PerfectTube.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// Reads a named list's ItemsSource as a typed list. A null source gives an empty list
        /// instead of throwing, so polls can start before the list is bound.
        /// </summary>
        private static List<T> Items<T>(FrameworkElement page, string list)
        {
            return ((IEnumerable)((ItemsControl)page.FindName(list)).ItemsSource ?? new T[0]).Cast<T>().ToList();
        }

        /// <summary>
        /// Assumes every item is a YoutubeExplode Video, because Cast throws on any other item
        /// type.
        /// </summary>
        private static List<string> Ids(FrameworkElement page, string list)
        {
            return Items<Video>(page, list).Select(v => v.Id).ToList();
        }

        /// <summary>
        /// Assumes the window content is a Frame hosting MainPage; otherwise the casts throw.
        /// </summary>
        private static MainPage Shell()
        {
            return (MainPage)((Frame)Window.Current.Content).Content;
        }

        private static List<string> Trending(StandInServer server, string category = null, string region = null)
        {
            return server.State.Videos.Where(v => v.Privacy != "private" && (region == null || v.Regions.Contains(region)) && (category == null || v.CategoryId == category))
                .OrderByDescending(v => v.Views).Select(v => v.Id).ToList();
        }

        /// <summary>
        /// Expected subscription feed, newest first. The filter runs over videos, so a channel
        /// subscribed twice still yields each video once.
        /// </summary>
        private static List<string> SubscriptionFeed(StandInServer server)
        {
            var subs = server.State.Subscriptions.Select(s => s.ChannelId).ToList();
            return server.State.Videos.Where(v => subs.Contains(v.ChannelId)).OrderByDescending(v => v.Published).Select(v => v.Id).ToList();
        }

        /// <summary>
        /// Only navigations after this call are logged. The handler is never removed, so it keeps
        /// logging for the rest of the session.
        /// </summary>
        private static async Task<List<(Type Page, object Parameter)>> RecordNavigation(AppSession app)
        {
            var log = new List<(Type, object)>();
            await app.Ui(() => MainPage.StaticMainFrame.Navigated += (s, e) => log.Add((e.SourcePageType, e.Parameter)));
            return log;
        }

        [Fact]
        public async Task LaunchShowsHomeVisitorMenuAndRegistersNotifyTask()
        {
            // Clears every registration first, so the later check proves this launch registered
            // the task rather than an earlier run.
            foreach (var task in BackgroundTaskRegistration.AllTasks.Values)
            {
                task.Unregister(false);
            }
            using (var app = await AppSession.StartAsync())
            {
                await app.Until(() => app.Page<HomePage>() != null, "home opens");
                // A visitor's menu holds exactly one command.
                Assert.Equal(new[] { "sign in" }, await app.Ui(() => Items<MainPage.MyCommand>(Shell(), "MeListView").Select(c => c.Title).ToArray()));
                await app.Until(() => BackgroundTaskRegistration.AllTasks.Values.Any(t => t.Name == "TimeTriggeredTask"), "the notify task is registered");
                // Single fails if launch registered a second task under the same name.
                var registered = (BackgroundTaskRegistration)BackgroundTaskRegistration.AllTasks.Values.Single(t => t.Name == "TimeTriggeredTask");
                Assert.Equal("PerfectTube.BackgroundNotify81.BackgroundNotify", registered.TaskEntryPoint);
            }
        }

        [Fact]
        public async Task ProtocolSearchUriShowsResultsForDecodedKeyword()
        {
            using (var app = await AppSession.StartAsync())
            {
                // %20 must arrive as a space. The box is expected to hold the keyword lowercased.
                await ApplicationHost.ActivateAsync(new Uri("perfecttube:search=Morning%20Guitar"));
                await app.Until(() => app.Page<SearchPage>() != null && Ids(app.Page<SearchPage>(), "VideoListView").Count > 0, "search results show");
                var page = await app.Ui(() => app.Page<SearchPage>());
                Assert.Equal("morning guitar", await app.Ui(() => ((AutoSuggestBox)page.FindName("SearchTextBox")).Text));
                Assert.Equal(new[] { "gV7mQ2xLp0A" }, await app.Ui(() => Ids(page, "VideoListView")));
            }
        }

        [Fact]
        public async Task CategoryMenuListsAssignableCategoriesAndOpensCategoryVideos()
        {
            using (var app = await AppSession.StartAsync())
            {
                // Only assignable categories appear, in the server's order.
                var expected = app.Server.State.Categories.Where(c => c.Assignable).Select(c => c.Title).ToList();
                await app.Until(() => Items<VideoCategory>(Shell(), "CatListView").Count == expected.Count, "categories load");
                Assert.Equal(expected, await app.Ui(() => Items<VideoCategory>(Shell(), "CatListView").Select(c => c.Snippet.Title).ToList()));

                await app.Ui(() => ((ListView)Shell().FindName("CatListView")).SelectedItem = Items<VideoCategory>(Shell(), "CatListView").First(c => c.Snippet.Title == "Music"));
                // The test expects the Music entry to show the videos whose category id is "10".
                var music = Trending(app.Server, "10");
                // Waits for the full count rather than any items, so the list comparison below
                // does not race a partial load.
                await app.Until(() => app.Page<CategoryPage>() != null && Ids(app.Page<CategoryPage>(), "VideoListView").Count == music.Count, "the category's videos load");
                var page = await app.Ui(() => app.Page<CategoryPage>());
                Assert.Equal("Music", await app.Ui(() => ((TextBlock)page.FindName("HeaderTextBlock")).Text));
                Assert.Equal(music, await app.Ui(() => Ids(page, "VideoListView")));
            }
        }

        [Fact]
        public async Task MeMenuOpensUserPagesAndSignsOutOnlyAfterConfirm()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                // The signed-in menu has eight commands. The first seven navigate, and the eighth
                // is sign-out, tested separately below.
                await app.Until(() => Items<MainPage.MyCommand>(Shell(), "MeListView").Count == 8, "the signed-in menu shows");
                // Recording starts after the menu is ready, so the log holds only the seven menu
                // navigations.
                var log = await RecordNavigation(app);
                var commands = await app.Ui(() => Items<MainPage.MyCommand>(Shell(), "MeListView"));
                foreach (var command in commands.Take(7))
                {
                    await app.Ui(() => ((ListView)Shell().FindName("MeListView")).SelectedItem = command);
                }
                var user = app.Server.State.User.ChannelId;
                // Playlist ids are a two-letter prefix plus the channel id minus its first two
                // characters, e.g. "UCabc" gives suffix "abc" and "UUabc". "WL" takes no suffix.
                var suffix = user.Substring(2);
                Assert.Equal(new[] { typeof(ChannelPage), typeof(MyPlaylistPage), typeof(PlaylistDetailsPage), typeof(PlaylistDetailsPage), typeof(PlaylistDetailsPage), typeof(PlaylistDetailsPage), typeof(MySubscriptionsPage) },
                    log.Select(n => n.Page));
                Assert.Equal(new object[] { user, null, "FL" + suffix, "LL" + suffix, "WL", "UU" + suffix, null }, log.Select(n => n.Parameter));
                Assert.NotNull(await app.Ui(() => app.Page<MySubscriptionsPage>()));

                // The answer is queued before the dialog opens, and its label picks the button.
                // "cancel" must leave the user signed in.
                MessageDialog.NextAnswers.Enqueue("cancel");
                await app.Ui(() => ((ListView)Shell().FindName("MeListView")).SelectedItem = commands[7]);
                // Waits until the dialog has both been shown and consumed its answer.
                await app.Until(() => MessageDialog.Shown.Count == 1 && MessageDialog.NextAnswers.Count == 0, "the sign-out confirm is answered");
                // An empty UI call flushes work already queued on the UI thread before the asserts
                // read state.
                await app.Ui(() => { });
                Assert.Equal("SIGN OUT", MessageDialog.Shown[0].Title);
                Assert.True(App.User.IsLogined);

                MessageDialog.NextAnswers.Enqueue("sign out");
                await app.Ui(() => ((ListView)Shell().FindName("MeListView")).SelectedItem = commands[7]);
                await app.Until(() => Items<MainPage.MyCommand>(Shell(), "MeListView").Count == 1, "the visitor menu returns");
                Assert.False(App.User.IsLogined);
                Assert.Equal("sign in", await app.Ui(() => Items<MainPage.MyCommand>(Shell(), "MeListView")[0].Title));
                // Sign-out must also drop the stored user id, so reinitialising from settings does
                // not sign back in.
                Assert.False(ApplicationData.Current.LocalSettings.Values.ContainsKey("LogInUserID"));
                await app.Ui(() => App.User.InitialiseUser());
                Assert.False(App.User.IsLogined);
            }
        }

        [Fact]
        public async Task SignInStoresServerUserAndRefreshesExpiredToken()
        {
            using (var app = await AppSession.StartAsync())
            {
                // The live dictionary is read by reflection, so later counts see the server's
                // current codes.
                var codes = AppSession.Field<Dictionary<string, string>>(app.Server.State, "Codes");
                // Sign-in needs the client id saved first.
                await app.Until(() => ApplicationData.Current.LocalSettings.Values["SaveClientId"] != null, "the app has its api keys");
                await app.Ui(() => MainPage.StaticMainFrame.Navigate(typeof(LoginPage)));
                await app.Until(() => codes.Count == 1, "the sign-in page shows a code");
                // Locked on the server state while clearing, so a request being served does not
                // see the dictionary mid-change. Clearing invalidates the code on screen, and the
                // app must start a fresh sign-in; the 30 s timeout covers that second round.
                lock (app.Server.State)
                {
                    codes.Clear();
                }
                await app.Until(() => App.User.IsLogined && App.User.UserId != null, "a rejected code leads to a new sign-in that succeeds", 30000);
                var user = App.User;
                var channel = app.Server.State.User.ChannelId;
                Assert.Equal("Test User", user.Username);
                Assert.Equal(channel, user.UserId);
                Assert.Equal("UU" + channel.Substring(2), user.UploadsPlaylistId);
                await app.Until(() => app.Page<HomePage>() != null && Items<MainPage.MyCommand>(Shell(), "MeListView").Count == 8, "the login page closes and Logined updates the menu");

                // The outer await finishes the UI call and the inner one the token request. An
                // unexpired token must come back unchanged.
                var first = (await await app.Ui(() => user.GetTokenResponse())).AccessToken;
                Assert.Equal(first, (await await app.Ui(() => user.GetTokenResponse())).AccessToken);
                // An expiry an hour in the past must force a refresh that yields a new token and a
                // future expiry.
                await app.Ui(() => user.ExpiryTime = DateTime.UtcNow.AddHours(-1));
                var refreshed = (await await app.Ui(() => user.GetTokenResponse())).AccessToken;
                Assert.NotEqual(first, refreshed);
                Assert.True(user.ExpiryTime > DateTime.UtcNow);

                using (var http = new HttpClient())
                {
                    // The refreshed token must be accepted and resolve to the signed-in user's
                    // channel.
                    var request = new HttpRequestMessage(HttpMethod.Get, "https://www.googleapis.com/youtube/v3/channels?part=id&mine=true");
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", refreshed);
                    var response = await http.SendAsync(request);
                    Assert.True(response.IsSuccessStatusCode);
                    Assert.Contains(channel, await response.Content.ReadAsStringAsync());
                }
            }
        }

        [Fact]
        public async Task RemoveAdsAsksStoreAndHidesAdsOnlyWhenLicensed()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.Until(() => app.Page<HomePage>() != null, "home opens");
                var home = await app.Ui(() => app.Page<HomePage>());
                var main = await app.Ui(Shell);
                Func<Visibility> ads = () => ((FrameworkElement)main.FindName("AdsGrid")).Visibility;
                // Waits for the close button, so tapping it reaches the remove-ads prompt.
                await app.Until(() => ((FrameworkElement)main.FindName("RedButton")).Visibility == Visibility.Visible, "the ad close button shows once the timer finds no ad");

                // "Yes" asks the store, but with no license the ads stay. The fixed delay gives
                // the purchase path time to run, since the expected outcome is no change to wait
                // on.
                MessageDialog.NextAnswers.Enqueue("Yes");
                await app.Call(main, "AddCloseTapped", null, new TappedRoutedEventArgs());
                Assert.Equal("Remove ads", MessageDialog.Shown.Single().Title);
                await app.Call(home, "Removeads_OnClick", null, new RoutedEventArgs());
                await Task.Delay(300);
                Assert.False(App.IsFull());
                Assert.Equal(Visibility.Visible, await app.Ui(ads));

                // "No" collapses AdsLayout only, while the AdsGrid checked elsewhere is left as it
                // was.
                MessageDialog.NextAnswers.Enqueue("No");
                await app.Call(main, "AddCloseTapped", null, new TappedRoutedEventArgs());
                Assert.Equal(Visibility.Collapsed, await app.Ui(() => ((FrameworkElement)main.FindName("AdsLayout")).Visibility));

                // The store license is shared state. The finally block resets it, so later tests
                // do not start licensed.
                try
                {
                    CurrentApp.SetProductLicense(App.ProductId, true);
                    await app.Call(home, "Removeads_OnClick", null, new RoutedEventArgs());
                    await app.Until(() => ads() == Visibility.Collapsed, "the ads are hidden for a licensed user");
                    Assert.True(App.IsFull());
                }
                finally
                {
                    CurrentApp.SetProductLicense(App.ProductId, false);
                }
            }
        }

        [Fact]
        public async Task SavedThemeAppliesAtLaunchAndSuspendedPageStackIsRestored()
        {
            // Shows the bar before launch, so a zero occluded height proves the "hidestatusbar"
            // setting hid it.
            var bar = StatusBar.GetForCurrentView();
            await bar.ShowAsync();
            using (var app = await AppSession.StartAsync("", v =>
            {
                // Expected to apply as Color.FromArgb(255, 229, 20, 0) to both the accent brush
                // and the status bar.
                v["themecolor"] = "255-229-20-0";
                v["systemcolor"] = false;
                v["hidestatusbar"] = true;
            }))
            {
                var color = Color.FromArgb(255, 229, 20, 0);
                Func<Task<Color>> accent = () => app.Ui(() => ((SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"]).Color);
                Assert.Equal(color, await accent());
                Assert.Equal(color, bar.BackgroundColor);
                Assert.Equal(0, bar.OccludedRect.Height);

                await app.Until(() => app.Page<HomePage>() != null, "home opens");
                await app.NavigateAsync<SearchPage>("piano");
                // Relaunching must restore SearchPage with its parameter, and keep the back entry
                // to HomePage.
                await app.RestartAsync();
                await app.Until(() => app.Page<SearchPage>() != null, "the search page is restored");
                var page = await app.Ui(() => app.Page<SearchPage>());
                await app.Until(() => Ids(page, "VideoListView").Contains("gV8pN3yMq1B"), "the restored search runs again");
                Assert.Equal("piano", await app.Ui(() => ((AutoSuggestBox)page.FindName("SearchTextBox")).Text));
                Assert.True(await app.Ui(() => MainPage.StaticMainFrame.CanGoBack));
                await app.Ui(() => MainPage.StaticMainFrame.GoBack());
                Assert.NotNull(await app.Ui(() => app.Page<HomePage>()));

                // Reshows the bar, so the protocol launch must hide it and apply the theme on its
                // own path.
                await bar.ShowAsync();
                await app.RestartAsync(protocol: new Uri("perfecttube:search=moon"));
                await app.Until(() => app.Page<SearchPage>() != null, "the search link opens search");
                Assert.Equal(color, await accent());
                Assert.Equal(0, bar.OccludedRect.Height);

                var settings = await app.NavigateAsync<SettingsPage>();
                // With the system color switched on, the relaunch must use the fixed colour below
                // instead of the saved theme.
                await app.Ui(() => ((ToggleSwitch)settings.FindName("SystemColorToggleSwitch")).IsOn = true);
                await app.RestartAsync();
                var system = Color.FromArgb(255, 0x1B, 0xA1, 0xE2);
                Assert.Equal(system, await accent());
                Assert.Equal(system, bar.BackgroundColor);
            }
        }

        [Fact]
        public async Task ApiKeysComeFromMakerServerAndChangedClientSignsOut()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var values = ApplicationData.Current.LocalSettings.Values;
                // The server is expected to hold exactly one key set.
                var key = app.Server.State.Keys.Single();
                Assert.Equal(key.ClientId, values["SaveClientId"]);
                Assert.Equal(key.ClientSecret, values["SaveClientSecret"]);
                // The stored value only has to contain the key.
                Assert.Contains(key.ApiKey, (string)values["apikey"]);
                Assert.Equal(key.ApiKey, YoutubeService.ApiKey);

                // A changed client id is expected to save the new keys and sign the user out on
                // the next launch.
                app.Server.State.Keys[0] = new ApiKeyInfo { ClientId = "99-changed.apps.googleusercontent.com", ClientSecret = "changed-secret", ApiKey = "AIzaChangedKey" };
                await app.RestartAsync();
                await app.Until(() => values["SaveClientId"] as string == "99-changed.apps.googleusercontent.com", "the new client id is saved");
                await app.Until(() => !App.User.IsLogined && !values.ContainsKey("LogInUserID"), "the user is signed out");
                await app.Until(() => Items<MainPage.MyCommand>(Shell(), "MeListView").Select(c => c.Title).SequenceEqual(new[] { "sign in" }), "the Me menu offers sign in");
                Assert.Equal("AIzaChangedKey", YoutubeService.ApiKey);
            }
        }

        [Fact]
        public async Task NotifyTaskToastsNewSubscriptionVideosOnceAndOnlyWhenEnabled()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                // Relies on the registration made at launch.
                var task = (BackgroundTaskRegistration)BackgroundTaskRegistration.AllTasks.Values.First(t => t.Name == "TimeTriggeredTask");
                var values = ApplicationData.Current.LocalSettings.Values;
                // Clears history, so counts reflect only this test's runs.
                ToastNotificationManager.History.Clear();
                // A toast without a launch attribute yields an empty string here, since a failed
                // match's group value is empty.
                Func<List<string>> launches = () => ToastNotificationManager.History.GetHistory()
                    .Select(t => Regex.Match(t.Content.GetXml(), "launch=\"([^\"]*)\"").Groups[1].Value).ToList();

                // With NotifyMe at 2 the task must toast nothing; at 0 it toasts.
                values["NotifyMe"] = 2;
                await task.RunAsync();
                Assert.Empty(launches());

                values["NotifyMe"] = 0;
                await task.RunAsync();
                // One toast per feed video, in feed order, each launching "notify:" plus the video
                // id.
                Assert.Equal(SubscriptionFeed(app.Server).Select(id => "notify:" + id), launches());
                await task.RunAsync();
                // A second run adds nothing: a three-video feed still leaves three toasts.
                Assert.Equal(3, launches().Count);
            }
        }

        [Fact]
        public async Task TrendingTabShowsRegionTrendingAndRefreshReloads()
        {
            using (var app = await AppSession.StartAsync(settings: s => s["Region"] = "JP"))
            {
                var expected = Trending(app.Server, region: "JP");
                await app.Until(() => app.Page<HomePage>() != null && Ids(app.Page<HomePage>(), "MainListView").Count == expected.Count, "trending loads");
                var home = await app.Ui(() => app.Page<HomePage>());
                Assert.Equal(expected, await app.Ui(() => Ids(home, "MainListView")));

                // Raises the last video's views, so the refresh must reorder it to the top.
                app.Server.State.Videos.Single(v => v.Id == expected.Last()).Views = 90000000;
                await app.Call(home, "Refresh_Click", null, new RoutedEventArgs());
                await app.Until(() => Ids(home, "MainListView").Count == expected.Count && Ids(home, "MainListView")[0] == expected.Last(), "the refreshed list loads");
                Assert.Equal(Trending(app.Server, region: "JP"), await app.Ui(() => Ids(home, "MainListView")));

                // "Worldwide (All)" is expected to load US trending.
                foreach (var (name, code) in new[] { ("Worldwide (All)", "US"), ("Japan", "JP") })
                {
                    // Each round bumps that region's last video, so a reload is visible as a new
                    // order. The += lets it outrank a video already set to 90000000.
                    app.Server.State.Videos.Single(v => v.Id == Trending(app.Server, region: code).Last()).Views += 90000000;
                    var settings = await app.NavigateAsync<SettingsPage>();
                    await app.Ui(() =>
                    {
                        var box = (ComboBox)settings.FindName("RegionComboBox");
                        box.SelectedItem = box.Items.Cast<RegionControler.CountryInfo>().First(i => i.Name == name);
                        // Going back from settings is what triggers the reload.
                        MainPage.StaticMainFrame.GoBack();
                    });
                    await app.Until(() => Ids(home, "MainListView").SequenceEqual(Trending(app.Server, region: code)), name + "'s trending reloads");
                }
            }
        }

        [Fact]
        public async Task SubscriptionsTabShowsSubscribedVideosPageByPage()
        {
            using (var app = await AppSession.StartAsync())
            {
                var state = app.Server.State;
                // Subscriptions are added before sign-in, so the first feed load includes them.
                foreach (var channel in new[] { "UCdS4nCe7yKq2mWx8vTb1hJp", "UCkC9rNr5wLp4xZq7mTb3fGh" })
                {
                    state.Subscriptions.Add(new SubscriptionInfo { Id = "SB" + channel, ChannelId = channel });
                }
                var expected = SubscriptionFeed(app.Server);
                // Guards that the feed is long enough for the paging this test covers.
                Assert.True(expected.Count > 4);
                // 3725 seconds must come through as 1 h 2 min 5 s.
                state.Videos.Single(v => v.Id == expected[1]).Duration = 3725;
                await app.SignInAsync();
                await app.Until(() => app.Page<HomePage>() != null && Ids(app.Page<HomePage>(), "ActivityListView").Count == expected.Count, "all subscribed videos load");
                var home = await app.Ui(() => app.Page<HomePage>());
                Assert.Equal(expected, await app.Ui(() => Ids(home, "ActivityListView")));
                Assert.Equal(TimeSpan.FromSeconds(3725), await app.Ui(() => Items<Video>(home, "ActivityListView")[1].Duration));
                // After sign-in, home opens on the subscriptions tab.
                Assert.Equal(1, await app.Ui(() => ((Pivot)home.FindName("Pivot")).SelectedIndex));
            }
        }

        [Fact]
        public async Task HomeTabShowsShelvesExpandsAndOpensShelfTargets()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.Until(() => app.Page<HomePage>() != null, "home opens");
                var home = await app.Ui(() => app.Page<HomePage>());
                await app.Ui(() => ((Pivot)home.FindName("Pivot")).SelectedIndex = 3);
                var state = app.Server.State;
                // Expected shelves: two fixed ones, then every channel except the user's own, then
                // public "PL" playlists, in server order.
                var titles = new[] { "Recommended", "Trending" }.Concat(state.Channels.Where(c => c.Id != state.User.ChannelId).Select(c => c.Title))
                    .Concat(state.Playlists.Where(p => p.Id.StartsWith("PL") && p.Privacy == "public").Select(p => p.Title)).ToList();
                // Shelves arrive as the list scrolls, so waits for the full count.
                await app.Until(() => Items<HomeItem>(home, "HomeListView").Count == titles.Count, "all shelves load as the list scrolls");
                var shelves = await app.Ui(() => Items<HomeItem>(home, "HomeListView"));
                Assert.Equal(titles, shelves.Select(s => s.Title));

                var trending = shelves[1];
                Assert.Equal(Trending(app.Server), trending.AllVideos.Select(v => v.Id));
                // A shelf shows two videos until MoreClick expands it to all of them.
                Assert.Equal(2, trending.ShowVideos.Count);
                await app.Call(home, "MoreClick", await app.Ui(() => new Grid { DataContext = trending }), new TappedRoutedEventArgs());
                Assert.Equal(trending.AllVideos.Select(v => v.Id), trending.ShowVideos.Select(v => v.Id));

                var log = await RecordNavigation(app);
                // An unknown link must not navigate. Five taps leaving four log entries proves it.
                await app.Call(home, "HeaderTapped", await app.Ui(() => new Grid { DataContext = new HomeItem { Link = "/user/nobody" } }), new TappedRoutedEventArgs());
                // Taps are out of shelf order, so each shelf's own target is checked.
                foreach (var shelf in new[] { trending, shelves[2], shelves[5], shelves[3] })
                {
                    await app.Call(home, "HeaderTapped", await app.Ui(() => new Grid { DataContext = shelf }), new TappedRoutedEventArgs());
                }
                await app.Until(() => log.Count == 4, "each shelf header opens its page");
                Assert.Equal(new object[] { "/feed/trending", state.Channels[0].Id, state.Playlists[0].Id, state.Channels[1].Id }, log.Select(n => n.Parameter));
                Assert.Equal(new[] { typeof(FeedDetailsPage), typeof(ChannelPage), typeof(PlaylistDetailsPage), typeof(ChannelPage) }, log.Select(n => n.Page));
                // An offline refresh must stop the ring and not crash; Crashes is checked after.
                using (app.Offline())
                {
                    await app.Call(home, "Refresh_Click", null, new RoutedEventArgs());
                    await app.Until(() => !((ProgressRing)home.FindName("ProgressRing")).IsActive, "the failed refresh stops");
                }
                Assert.Empty(app.Crashes);
            }
        }

        [Fact]
        public async Task HomeMenuOpensSettingsMoreAppsTipsAndAbout()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.Until(() => app.Page<HomePage>() != null, "home opens");
                var home = await app.Ui(() => app.Page<HomePage>());
                await app.Call(home, "TipMenu_OnClick", null, new RoutedEventArgs());
                Assert.NotNull(await app.Ui(() => app.Page<TipsPage>()));
                // Back must be handled and return to home.
                Assert.True(await ApplicationHost.PressBackAsync());
                Assert.NotNull(await app.Ui(() => app.Page<HomePage>()));
                await app.Call(home, "Settings_OnClick", null, new RoutedEventArgs());
                Assert.NotNull(await app.Ui(() => app.Page<SettingsPage>()));
                await app.Call(home, "MoreApps_OnClick", null, new RoutedEventArgs());
                await app.Until(() => app.Page<AppListPage>() != null && Items<MoreApps.AppInfo>(app.Page<AppListPage>(), "AppListView").Count > 0, "the app list loads");
                Assert.Equal(app.Server.State.Apps.Select(a => a["Name"]), await app.Ui(() => Items<MoreApps.AppInfo>(app.Page<AppListPage>(), "AppListView").Select(a => a.Name)));
                await app.Call(home, "AboutMenu_OnClick", null, new RoutedEventArgs());
                Assert.NotNull(await app.Ui(() => app.Page<About>()));
            }
        }
    }
}
