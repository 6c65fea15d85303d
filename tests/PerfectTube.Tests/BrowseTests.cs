using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Controls;
using PerfectTube.Helpers;
using PerfectTube.MyApps;
using PerfectTube.Pages;
using PerfectTube.Stubs.Server;
using Windows.Storage;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;
using Video = YoutubeExplode.Models.Video;

namespace PerfectTube.Tests
{
    /// <summary>
    /// End-to-end browsing flows. Each test runs its own AppSession against app.Server.State, which
    /// the tests seed and inspect directly. Page fields and event handlers are private, so they are
    /// reached by name through AppSession.Field and app.Call, and those names must match the pages
    /// exactly.
    /// </summary>
    public class BrowseTests
    {
        /// <summary>
        /// These ids must match entries already present in the server state, because the tests look
        /// them up by value.
        /// </summary>
        private const string GreenValley = "UCgVm1Qx7aZk3pLw9cTr2bYd";
        private const string RoadTrip = "PLtU5erQ9kU0Ve3yUwcZxz1ATrip01";

        /// <summary>
        /// Items are either API objects whose Title sits under Snippet, or objects with Title
        /// directly on them. Reflection lets one helper read both kinds. An item with neither shape
        /// throws rather than being skipped.
        /// </summary>
        private static List<string> Titles(ItemsControl list)
        {
            return list.Items.Cast<object>().Select(i => i.GetType().GetProperty("Snippet")?.GetValue(i) ?? i).Select(i => (string)i.GetType().GetProperty("Title").GetValue(i)).ToList();
        }

        /// <summary>
        /// T must be the list's item type or Cast throws. A missing title throws from First instead
        /// of returning null.
        /// </summary>
        private static T Item<T>(ItemsControl list, string title)
        {
            return list.Items.Cast<T>().First(i => (string)i.GetType().GetProperty("Title").GetValue(i) == title);
        }

        /// <summary>
        /// The player instance is static and stays null until a video is first opened, so callers
        /// chain with ?. on the result.
        /// </summary>
        private static Video Playing()
        {
            var player = AppSession.Field<PlayerPage>(typeof(PlayerPage), "_instance");
            return player == null ? null : AppSession.Field<Video>(player, "_video");
        }

        private static T F<T>(object element, string name)
        {
            return AppSession.Field<T>(element, name);
        }

        /// <summary>
        /// Reads the first item on the UI thread. It throws on an empty list, so call it only after
        /// a wait that proves the list is filled.
        /// </summary>
        private static Task<object> ItemOf(AppSession app, Page page, string list)
        {
            return app.Ui(() => F<ListView>(page, list).Items[0]);
        }

        /// <summary>
        /// Item controls appear only after the list renders, so the call has to wait for one. The
        /// handler is then called on that control with null sender and args.
        /// </summary>
        private static async Task TapFirst<T>(AppSession app, Page page, string handler) where T : FrameworkElement
        {
            await app.Until(() => page.GetChildrenOfType<T>().Any(), "the item shows");
            await app.Call(await app.Ui(() => page.GetChildrenOfType<T>().First()), handler, null, null);
        }

        [Fact]
        public async Task SearchListsMatchingVideosPagesOnScrollAndOpensPlayer()
        {
            using (var app = await AppSession.StartAsync())
            {
                // The ids are padded to nine digits, so i = 7 gives "mu000000007", eleven
                // characters like the other video ids. These 22 extra matches push the results
                // past a single page.
                for (var i = 0; i < 22; i++)
                {
                    app.Server.State.Videos.Add(new VideoInfo { Id = "mu" + i.ToString("D9"), Title = "Music Extra " + i, Description = "", ChannelId = GreenValley, Duration = 60, Published = "2026-01-01T00:00:00Z" });
                }
                var page = await app.NavigateAsync<SearchPage>("music");
                var list = F<ListView>(page, "VideoListView");
                // 25 is the 3 seeded "music" matches plus the 22 added ones. That count is reached
                // only once the second page of results has loaded.
                await app.Until(() => list.Items.Count == 25, "both result pages load");
                var titles = await app.Ui(() => Titles(list));
                Assert.Contains("Morning Guitar Session", titles);
                Assert.Contains("Music Extra 21", titles);
                Assert.DoesNotContain("Volcano Facts", titles);
                var video = await app.Ui(() => Item<Video>(list, "Piano Night Live"));
                // The handler reads the video from the sender's DataContext, so any element
                // carrying it works as sender.
                await app.Call(page, "VideoItem_OnTapped", new Grid { DataContext = video }, null);
                await app.Until(() => PlayerPage.IsShow && Playing()?.Id == "gV8pN3yMq1B", "the player shows the video");
            }
        }

        [Fact]
        public async Task SearchPlaylistAndChannelTabsListMatchesAndOpenTheirPages()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await app.NavigateAsync<SearchPage>("music");
                await app.Until(() => F<ListView>(page, "VideoListView").Items.Count == 3, "the video results show");
                // Pivot index 1 is the playlist tab and index 2 the channel tab.
                await app.Ui(() => F<Pivot>(page, "Pivot").SelectedIndex = 1);
                var playlists = F<ListView>(page, "PlaylistListView");
                await app.Until(() => Titles(playlists).SequenceEqual(new[] { "Green Valley Favourites" }), "the playlist results show");
                await TapFirst<YoutubePlaylistItemControl>(app, page, "YoutubeItemControl_Tapped");
                await app.Until(() => AppSession.Field<string>(app.Page<PlaylistDetailsPage>(), "_id") == "PLgVm1Qx7aZk3pLw9cTr2bYdBest01", "the playlist opens");

                // Opening the playlist left the search page, so a fresh search is needed before
                // trying the channel tab.
                page = await app.NavigateAsync<SearchPage>("music");
                await app.Until(() => F<ListView>(page, "VideoListView").Items.Count == 3, "the video results show again");
                await app.Ui(() => F<Pivot>(page, "Pivot").SelectedIndex = 2);
                var channels = F<ListView>(page, "ChannelListView");
                await app.Until(() => Titles(channels).SequenceEqual(new[] { "Green Valley Music" }), "the channel results show");
                await TapFirst<ChannelItemControl>(app, page, "ChannelItemControl_Tapped");
                await app.Until(() => app.Page<ChannelPage>() is ChannelPage c && F<Pivot>(c, "Pivot").Title as string == "Green Valley Music", "the channel opens");
            }
        }

        [Fact]
        public async Task TypingSuggestsMatchingTitlesAndChoosingOneSearches()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await app.NavigateAsync<SearchPage>();
                var box = F<AutoSuggestBox>(page, "SearchTextBox");
                // The same UserInput args are reused for both edits below, standing in for text
                // the user typed.
                var typed = new AutoSuggestBoxTextChangedEventArgs { Reason = AutoSuggestionBoxTextChangeReason.UserInput };
                await app.Ui(() => box.Text = "gui");
                await app.Call(page, "SearchAutoSuggestBox_OnTextChanged", box, typed);
                // The expected list starts with the typed text itself, followed by matching titles
                // in lower case.
                await app.Until(() => box.ItemsSource is List<string> s && s.SequenceEqual(new[] { "gui", "morning guitar session" }), "the suggestions show");

                await app.Ui(() => box.Text = "gu");
                await app.Call(page, "SearchAutoSuggestBox_OnTextChanged", box, typed);
                // Two characters ("gu") must leave an empty list rather than the earlier
                // suggestions, while three ("gui") produce suggestions.
                await app.Until(() => box.ItemsSource is List<string> s && s.Count == 0, "short text clears the suggestions");

                await app.Ui(() => box.Text = "morning guitar session");
                await app.Call(page, "SearchAutoSuggestBox_OnSuggestionChosen", box, new AutoSuggestBoxSuggestionChosenEventArgs { SelectedItem = "morning guitar session" });
                await app.Until(() => Titles(F<ListView>(page, "VideoListView")).SequenceEqual(new[] { "Morning Guitar Session" }), "the chosen suggestion is searched");
            }
        }

        [Fact]
        public async Task FeedDetailsListsTheTrendingFeedAndEveryPageOfSubscriptions()
        {
            using (var app = await AppSession.StartAsync())
            {
                var state = app.Server.State;
                // The trending feed is expected in descending view count.
                var expected = state.Videos.OrderByDescending(v => v.Views).Select(v => v.Title).ToList();
                FeedDetailsPage page;
                // The first visit happens offline. The page must stop its ring without crashing,
                // which the Crashes check after the block confirms. The second visit then shows
                // recovery.
                using (app.Offline())
                {
                    page = await app.NavigateAsync<FeedDetailsPage>("/feed/trending");
                    await app.Until(() => !F<ProgressRing>(page, "ProgressRing").IsActive, "the failed feed stops loading");
                }
                Assert.Empty(app.Crashes);
                page = await app.NavigateAsync<FeedDetailsPage>("/feed/trending");
                await app.Until(() => Titles(F<ListView>(page, "MainListView")).SequenceEqual(expected), "the trending videos show");

                // A second subscription is added so that the subscription feed is long enough to
                // span several pages.
                state.Subscriptions.Add(new SubscriptionInfo { Id = "SBscience", ChannelId = "UCdS4nCe7yKq2mWx8vTb1hJp" });
                var subscribed = state.Subscriptions.Select(s => s.ChannelId).ToList();
                // Published values are ISO 8601 UTC strings in one format, so string order matches
                // time order.
                expected = state.Videos.Where(v => subscribed.Contains(v.ChannelId)).OrderByDescending(v => v.Published).Select(v => v.Title).ToList();
                // Keeps the test from passing trivially on a short list.
                Assert.True(expected.Count > 4);
                // Signing in after the state change means the feed is built from both
                // subscriptions.
                await app.SignInAsync();
                page = await app.NavigateAsync<FeedDetailsPage>("/feed/subscriptions");
                await app.Until(() => Titles(F<ListView>(page, "MainListView")).SequenceEqual(expected), "every page of subscribed videos shows");
            }
        }

        [Fact]
        public async Task ChannelPageShowsDetailsTogglesSubscriptionAndListsUploadsAndPlaylists()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                // Reads the server state on every call, so each wait sees the current
                // subscriptions.
                Func<bool> subscribed = () => app.Server.State.Subscriptions.Any(s => s.ChannelId == GreenValley);
                var page = await app.NavigateAsync<ChannelPage>(GreenValley);
                // The signed-in session starts subscribed to this channel, which the button shows
                // as "unsubscribe".
                await app.Until(() => F<Pivot>(page, "Pivot").Title as string == "Green Valley Music" && F<TextBlock>(page, "SubscribeTextBlock").Text == "unsubscribe", "the channel shows as subscribed");
                Assert.Equal("Live acoustic music every week", await app.Ui(() => page.GetChildrenOfType<MyToolkit.Controls.FixedHtmlTextBlock>().Single().Html));
                // Each tap is checked in both the label and the server state, so a change that is
                // only cosmetic fails the test.
                await app.Call(page, "subscribe_OnTapped", null, null);
                await app.Until(() => F<TextBlock>(page, "SubscribeTextBlock").Text == "subscribe" && !subscribed(), "the subscription is removed");
                await app.Call(page, "subscribe_OnTapped", null, null);
                await app.Until(() => F<TextBlock>(page, "SubscribeTextBlock").Text == "unsubscribe" && subscribed(), "the subscription is added");

                await app.Ui(() => F<Pivot>(page, "Pivot").SelectedIndex = 1);
                var uploads = new[] { "Morning Guitar Session", "Piano Night Live", "Drum Basics for Beginners" };
                await app.Until(() => Titles(F<ListView>(page, "VideosListView")).SequenceEqual(uploads), "the uploads show newest first");
                await app.Call(page, "Order_OnClick", null, null);
                // The dialog opens asynchronously, so it is awaited before its list is touched.
                await app.Until(() => ContentDialog.Current?.Content is VideoOrderByControl, "the order dialog opens");
                await app.Ui(() =>
                {
                    // In the order list, index 2 gives oldest first, the reverse of the default
                    // newest-first order.
                    F<ListView>(ContentDialog.Current.Content, "MainListView").SelectedIndex = 2;
                    ContentDialog.Current.PressPrimary();
                });
                await app.Until(() => Titles(F<ListView>(page, "VideosListView")).SequenceEqual(uploads.Reverse()), "the uploads show oldest first");

                await app.Ui(() => F<Pivot>(page, "Pivot").SelectedIndex = 2);
                await app.Until(() => Titles(F<ListView>(page, "PlaylistListView")).SequenceEqual(new[] { "Green Valley Favourites" }), "the channel's playlists show");

                // An unknown channel must stop the page ring and also the ring on each tab once
                // that tab is selected. Crashes must stay empty throughout.
                page = await app.NavigateAsync<ChannelPage>("UCnoSuchChannel000000000");
                await app.Until(() => !F<ProgressRing>(page, "ProgressRing").IsActive, "a missing channel stops loading");
                foreach (var (tab, ring) in new[] { (1, "VideosProgressRing"), (2, "PlaylistProgressRing") })
                {
                    await app.Ui(() => F<Pivot>(page, "Pivot").SelectedIndex = tab);
                    await app.Until(() => !F<ProgressRing>(page, ring).IsActive, "its tab " + tab + " stops loading");
                }
                Assert.Empty(app.Crashes);
            }
        }

        [Fact]
        public async Task VisitorIsSentToSignInToSubscribeOrListSubscriptions()
        {
            using (var app = await AppSession.StartAsync())
            {
                // Without sign-in the channel shows "subscribe"; tapping it must open sign-in
                // instead of subscribing.
                var page = await app.NavigateAsync<ChannelPage>(GreenValley);
                await app.Until(() => F<TextBlock>(page, "SubscribeTextBlock").Text == "subscribe", "the channel loads");
                await app.Call(page, "subscribe_OnTapped", null, null);
                await app.Until(() => app.Page<LoginPage>() != null, "the sign-in page opens from subscribe");
                await app.NavigateAsync<MySubscriptionsPage>();
                await app.Until(() => app.Page<LoginPage>() != null, "the sign-in page opens from my subscriptions");
                // The server state still holds only its one starting subscription, so neither path
                // changed it.
                Assert.Single(app.Server.State.Subscriptions);
            }
        }

        [Fact]
        public async Task ChannelCategoryOpensItsChannels()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await app.NavigateAsync<ChannelCategoriesPage>();
                var list = F<ListView>(page, "CategoryListView");
                await app.Until(() => list.Items.Count == 3, "the categories show");
                var science = await app.Ui(() => list.Items.Cast<GuideCategory>().First(c => c.Snippet.Title == "Science"));
                await app.Call(page, "Category_OnTapped", new TextBlock { DataContext = science }, null);
                // Sorted because the test does not fix the channel order, only the set. "Test
                // User" is listed under Science too.
                await app.Until(() => app.Page<ChannelListPage>() is ChannelListPage p && Titles(F<ListView>(p, "ChannelListView")).OrderBy(t => t).SequenceEqual(new[] { "Daily Science", "Test User" }), "the category's channels show");
            }
        }

        [Fact]
        public async Task BackReturnsToCategoriesAndAnotherCategoryListsItsOwnChannels()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.NavigateAsync<ChannelCategoriesPage>();
                // Expected channels are written as one sorted, comma-joined string so they compare
                // with the joined titles below.
                foreach (var (category, channels) in new[] { ("Science", "Daily Science,Test User"), ("Music", "Green Valley Music") })
                {
                    await app.Until(() => app.Page<ChannelCategoriesPage>() is ChannelCategoriesPage p && F<ListView>(p, "CategoryListView").Items.Count == 3, "the categories show");
                    // Fetched again each round, so the loop uses whichever instance Back returned
                    // to.
                    var page = await app.Ui(() => app.Page<ChannelCategoriesPage>());
                    var item = await app.Ui(() => F<ListView>(page, "CategoryListView").Items.Cast<GuideCategory>().First(c => c.Snippet.Title == category));
                    await app.Call(page, "Category_OnTapped", new TextBlock { DataContext = item }, null);
                    await app.Until(() => app.Page<ChannelListPage>() is ChannelListPage p && string.Join(",", Titles(F<ListView>(p, "ChannelListView")).OrderBy(t => t)) == channels, category + "'s channels show");
                    // PressBackAsync must report that Back was handled, otherwise the next round
                    // would not find the categories page.
                    Assert.True(await ApplicationHost.PressBackAsync());
                }
            }
        }

        [Fact]
        public async Task PlaylistDetailsRemoveItemsAndUploadsClearTheQueueAndLeadToUpload()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var page = await app.NavigateAsync<PlaylistDetailsPage>(RoadTrip);
                // Also waits for IDs to hold its one entry, so the removal below does not run
                // before the page has filled it.
                await app.Until(() => Titles(F<ListView>(page, "MainListView")).SequenceEqual(new[] { "Piano Night Live" }) && AppSession.Field<Dictionary<Video, string>>(page, "IDs").Count == 1, "the playlist shows");
                var video = (Video)await ItemOf(app, page, "MainListView");
                await app.Call(page, "VideoItem_OnTapped", new StackPanel { DataContext = video }, null);
                await app.Until(() => Playing()?.Id == video.Id, "the video plays");
                await app.Call(page, "RemoveFlyoutItem_OnClick", new Grid { DataContext = video }, null);
                // Removal must empty both the list on screen and the playlist on the server.
                await app.Until(() => F<ListView>(page, "MainListView").Items.Count == 0 && app.Server.State.Playlists.First(p => p.Id == RoadTrip).Items.Count == 0, "the item is removed");

                // Playing the video put it in the queue, which this page lists.
                page = await app.NavigateAsync<PlaylistDetailsPage>("NOWPLAYING");
                Assert.Contains(video.Id, await app.Ui(() => F<ListView>(page, "MainListView").Items.Cast<Video>().Select(v => v.Id).ToList()));
                await app.Call(page, "btnClear_Click", null, null);
                // Checked without waiting, so the clear must complete within the handler call.
                Assert.Empty(PlayerPage.Queues);
                Assert.Empty(await app.Ui(() => F<ListView>(page, "MainListView").Items));

                page = await app.NavigateAsync<PlaylistDetailsPage>(App.User.UploadsPlaylistId);
                await app.Until(() => Titles(F<ListView>(page, "MainListView")).SequenceEqual(new[] { "My First Upload" }), "the uploads show");
                await app.Call(page, "RemoveFlyoutItem_OnClick", new Grid { DataContext = await ItemOf(app, page, "MainListView") }, null);
                // Removing from the user's own uploads deletes the video itself from the server
                // state.
                await app.Until(() => F<ListView>(page, "MainListView").Items.Count == 0 && app.Server.State.Videos.All(v => v.Id != "tU1sH1gOq9K"), "the upload is deleted");
                // The upload page goes back when the library holds no videos, so a file must exist
                // before the upload button is pressed.
                await KnownFolders.VideosLibrary.CreateFileAsync("clip.mp4", CreationCollisionOption.ReplaceExisting);
                var upload = await app.Ui(() => ((CommandBar)page.BottomAppBar).PrimaryCommands.OfType<AppBarButton>().First(b => b.Label == "upload"));
                // The button's Click delegate is invoked directly, since no real click is raised.
                await app.Ui(() => AppSession.Field<RoutedEventHandler>(upload, "Click")(upload, null));
                await app.Until(() => app.Page<UploadPage>() != null, "the upload page opens");
            }
        }

        [Fact]
        public async Task RemovingFromSomeoneElsesPlaylistShowsErrorAndKeepsIt()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var page = await app.NavigateAsync<PlaylistDetailsPage>("PLgVm1Qx7aZk3pLw9cTr2bYdBest01");
                await app.Until(() => AppSession.Field<Dictionary<Video, string>>(page, "IDs").Count == 3, "the playlist shows");
                // The playlist belongs to another channel, so removal must fail, show an error,
                // and leave all 3 items in both the list and the server state.
                await app.Call(page, "RemoveFlyoutItem_OnClick", new Grid { DataContext = await ItemOf(app, page, "MainListView") }, null);
                await app.Until(() => MessageDialog.Shown.Any(d => d.Content.StartsWith("Could not remove the video")), "the error shows");
                Assert.Equal(3, await app.Ui(() => F<ListView>(page, "MainListView").Items.Count));
                Assert.Equal(3, app.Server.State.Playlists.First(p => p.Id == "PLgVm1Qx7aZk3pLw9cTr2bYdBest01").Items.Count);

                // An unknown playlist must stop loading and say so rather than spin forever.
                page = await app.NavigateAsync<PlaylistDetailsPage>("PLnoSuchList");
                await app.Until(() => !F<ProgressRing>(page, "ProgressRing").IsActive && MessageDialog.Shown.Any(d => d.Content.StartsWith("Could not load")), "a missing playlist stops loading and says so");
            }
        }

        [Fact]
        public async Task MyPlaylistsListOpenAndDelete()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                // A failed load must stop its ring without crashing; the later visit proves the
                // page recovers.
                using (app.Offline())
                {
                    var offline = await app.NavigateAsync<MyPlaylistPage>();
                    await app.Until(() => !F<ProgressRing>(offline, "PlaylistProgressRing").IsActive, "the failed load stops");
                }
                Assert.Empty(app.Crashes);
                var page = await app.NavigateAsync<MyPlaylistPage>();
                await app.Until(() => Titles(F<ListView>(page, "PlaylistListView")).SequenceEqual(new[] { "Road Trip Songs" }), "my playlists show");
                await TapFirst<YoutubePlaylistItemControl>(app, page, "YoutubeItemControl_Tapped");
                await app.Until(() => app.Page<PlaylistDetailsPage>() is PlaylistDetailsPage p && Titles(F<ListView>(p, "MainListView")).SequenceEqual(new[] { "Piano Night Live" }), "the playlist opens");

                await app.Ui(() => MainPage.StaticMainFrame.GoBack());
                page = await app.Ui(() => app.Page<MyPlaylistPage>());
                await app.Until(() => F<ListView>(page, "PlaylistListView").Items.Count == 1, "my playlists show again");
                // The answer must be queued before the call, because the delete waits on the
                // confirm dialog.
                MessageDialog.NextAnswers.Enqueue("OK");
                await app.Call(page, "RemoveFlyoutItem_OnClick", new Grid { DataContext = await ItemOf(app, page, "PlaylistListView") }, null);
                await app.Until(() => F<ListView>(page, "PlaylistListView").Items.Count == 0 && app.Server.State.Playlists.All(p => p.Id != RoadTrip), "the playlist is deleted");
            }
        }

        [Fact]
        public async Task MySubscriptionsListOpenAChannelAndBrowseCategories()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var page = await app.NavigateAsync<MySubscriptionsPage>();
                await app.Until(() => Titles(F<ListView>(page, "ChannelListView")).SequenceEqual(new[] { "Green Valley Music" }), "my subscriptions show");
                await TapFirst<ChannelItemControl>(app, page, "ChannelItemControl_Tapped");
                await app.Until(() => app.Page<ChannelPage>() is ChannelPage c && F<Pivot>(c, "Pivot").Title as string == "Green Valley Music", "the channel opens");
                await app.Ui(() => MainPage.StaticMainFrame.GoBack());
                await app.Call(await app.Ui(() => app.Page<MySubscriptionsPage>()), "BrowseChannel_OnClick", null, null);
                await app.Until(() => app.Page<ChannelCategoriesPage>() != null, "the channel categories open");
            }
        }

        [Fact]
        public async Task PromoteAndAppListOfferTheMakersAppsInTheStore()
        {
            // promote_count is seeded as 1; with that value the promotion is expected on the home
            // page.
            using (var app = await AppSession.StartAsync("", s => s["promote_count"] = 1))
            {
                var store = "ms-windows-store:navigate?appid=5d1e6f0b-9a7c-4e2d-8b3a-1c2f3e4d5a6b";
                // Launched is shared, so it is cleared under its lock; afterwards Last and the
                // count below reflect only this test.
                lock (Launcher.Launched)
                {
                    Launcher.Launched.Clear();
                }
                var promote = await app.Ui(() => app.Page<HomePage>().GetChildrenOfType<PromoteControl>().First());
                await app.Until(() => (promote.DataContext as MoreApps.AppInfo)?.Name == "Perfect Music" && promote.Visibility == Visibility.Visible, "the promotion shows");
                await app.Call(promote, "AppShow_Tapped", null, null);
                Assert.Equal(store, Launcher.Launched.Last().OriginalString);
                using (app.Offline())
                {
                    // A control built while offline must still show the app, taken from the
                    // bundled list.
                    var offline = await app.Ui(() => new PromoteControl());
                    await app.Call(offline, "Show");
                    await app.Until(() => (offline.DataContext as MoreApps.AppInfo)?.Name == "Perfect Music", "offline the promotion comes from the bundled list");
                }
                Assert.Empty(app.Crashes);

                var page = await app.NavigateAsync<AppListPage>();
                await app.Until(() => F<ListView>(page, "AppListView").Items.Count == 1, "the app list shows");
                await app.Call(page, "App_OnTapped", new StackPanel { DataContext = await ItemOf(app, page, "AppListView") }, null);
                // Two launches in total: one from the promotion and one from the app list, both to
                // the same store link.
                Assert.Equal(2, Launcher.Launched.Count(u => u.OriginalString == store));
            }
        }
    }
}
