using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.PlayerFramework;
using PerfectTube.Controls;
using PerfectTube.Helpers;
using PerfectTube.Pages;
using Windows.Devices.Sensors;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Input;
using Windows.UI.StartScreen;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Xunit;
using YoutubeExplode.Models;

namespace PerfectTube.Tests
{
    public class PlayerTests
    {
        private const string Guitar = "gV7mQ2xLp0A";

        /// <summary>
        /// Returns only once the video plays, so callers never act on a stream that is still
        /// loading.
        /// </summary>
        private static async Task<PlayerPage> OpenAsync(AppSession app, string id = Guitar)
        {
            await app.Ui(() => PlayerPage.Open(new Video { Id = id }));
            var page = await app.Ui(() => Player());
            await app.Until(() => Media(page).CurrentState == MediaElementState.Playing, "the video plays");
            return page;
        }

        private static PlayerPage Player()
        {
            // Reads the page's private static "_instance" field. It is null before any video has
            // been opened.
            return AppSession.Field<PlayerPage>(typeof(PlayerPage), "_instance");
        }

        private static Video Playing()
        {
            // Null when no player exists or its data context is not a Video.
            return Player()?.DataContext as Video;
        }

        private static MediaPlayer Media(PlayerPage page)
        {
            // The "MediaElement" field holds the framework's MediaPlayer, while "AudioElement" is
            // a plain MediaElement.
            return AppSession.Field<MediaPlayer>(page, "MediaElement");
        }

        private static T Get<T>(object page, string name)
        {
            return AppSession.Field<T>(page, name);
        }

        private static string Shown(PlayerPage page, string icon)
        {
            // The cast assumes each icon control's content is a TextBlock; any other content
            // throws.
            return ((TextBlock)Get<UserControl>(page, icon).Content).Text;
        }

        private static TappedRoutedEventArgs Tap()
        {
            return new TappedRoutedEventArgs();
        }

        /// <summary>
        /// Raises started, delta and completed in that order as one step, so the delta and
        /// cumulative translation are the same value.
        /// </summary>
        private static async Task Swipe(AppSession app, PlayerPage page, Point move)
        {
            var delta = new ManipulationDelta { Translation = move };
            await app.Call(page, "TransportControlGrid_OnManipulationStarted", null, new ManipulationStartedRoutedEventArgs());
            await app.Call(page, "MediaElement_OnManipulationDelta", null, new ManipulationDeltaRoutedEventArgs { Cumulative = delta, Delta = delta });
            await app.Call(page, "TransportControlGrid_OnManipulationCompleted", null, new ManipulationCompletedRoutedEventArgs { Cumulative = delta });
        }

        [Fact]
        public async Task TileAndNotificationArgumentsOpenTheVideo()
        {
            using (var app = await AppSession.StartAsync("notify:dS1rB5aHk3D"))
            {
                await app.Until(() => Playing()?.Title == "How Rainbows Form", "the notified video plays");
                await ApplicationHost.LaunchAsync("video:kC1pE8dLn6G", "kC1pE8dLn6G");
                await app.Until(() => Playing()?.Title == "Quick Pasta Dinner" && PlayerPage.IsShow, "the pinned video plays");
                // The check repeats after a pause, so a state that holds only briefly fails the
                // test.
                await Task.Delay(1500);
                await app.Ui(() => Assert.True(Playing().Title == "Quick Pasta Dinner" && MainPage.StaticPlayerFrame.Content == Player()));
            }
        }

        [Fact]
        public async Task OpenPlaysBestStreamWithDetailsAndSeparateAudio()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                await app.Ui(() =>
                {
                    Assert.Contains("itag=22", Media(page).Source.ToString());
                    Assert.Null(Get<MediaElement>(page, "AudioElement").Source);
                    Assert.True(PlayerPage.IsShow);
                    Assert.Equal(Guitar, PlayerPage.Queues.Single().Id);
                    var video = (Video)page.DataContext;
                    Assert.Equal("Morning Guitar Session", video.Title);
                    Assert.Equal("Green Valley Music", video.Author);
                    Assert.Equal(4210, video.Statistics.LikeCount);
                    Assert.Contains("calm acoustic guitar", Get<MyToolkit.Controls.FixedHtmlTextBlock>(page, "DescriptionHtml").Html);
                });
                await OpenAsync(app, "gV9dR4zNr2C");
                await app.Ui(() =>
                {
                    // This video is served as separate video and audio streams, so the audio
                    // element gets its own source. The first video uses one combined stream and
                    // leaves the audio source null.
                    Assert.Contains("itag=136", Media(page).Source.ToString());
                    Assert.Contains("itag=140", Get<MediaElement>(page, "AudioElement").Source.ToString());
                });
                // Itags above 22 are dropped for this video and quality setting 5 is stored. The
                // player is then expected to fall back to itag 18.
                app.Server.State.Videos.First(v => v.Id == "dS1rB5aHk3D").Itags.RemoveAll(i => i > 22);
                ApplicationData.Current.LocalSettings.Values["VideoQuality"] = 5;
                await OpenAsync(app, "dS1rB5aHk3D");
                await app.Ui(() => Assert.Contains("itag=18", Media(page).Source.ToString()));
            }
        }

        [Fact]
        public async Task UnavailableVideoIsReportedAndNotPlayed()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.Ui(() => PlayerPage.Open(new Video { Id = "xX0missing0" }));
                // There is no wait here: Open is expected to have shown the dialog by the time its
                // UI call returns.
                Assert.Contains(MessageDialog.Shown, m => m.Content == "Cannot load this video.");
                Assert.Null(await app.Ui(() => Media(Player()).Source));
            }
        }

        [Fact]
        public async Task TransportButtonsDriveThePlayer()
        {
            using (var app = await AppSession.StartAsync(settings: s => s["StartFullScreen"] = true))
            {
                var page = await OpenAsync(app);
                var media = Media(page);
                await app.Ui(() => Assert.True(media.IsFullScreen));
                await app.Call(page, "IconFull_OnTapped", null, Tap());
                await app.Ui(() => Assert.True(!media.IsFullScreen && Shown(page, "IconFull") == "full screen"));
                await app.Call(page, "IconFull_OnTapped", null, Tap());
                await app.Ui(() => Assert.True(media.IsFullScreen && Shown(page, "IconFull") == "exit full screen"));
                await app.Call(page, "Playpause_OnTapped", null, Tap());
                await app.Ui(() =>
                {
                    Assert.Equal(MediaElementState.Paused, media.CurrentState);
                    Assert.Equal(245, media.Duration.TotalSeconds);
                    media.Position = TimeSpan.FromSeconds(100);
                });
                await app.Call(page, "IconNext_OnTapped", null, Tap());
                // From 100 s, one tap on next lands at 130 s, a 30 s jump forward.
                await app.Ui(() => Assert.Equal(130, media.Position.TotalSeconds));
                await app.Call(page, "IconPrevious_OnTapped", null, Tap());
                await app.Call(page, "IconPrevious_OnTapped", null, Tap());
                // Two taps on previous take 130 s down to 70 s, 30 s each.
                await app.Ui(() => Assert.Equal(70, media.Position.TotalSeconds));
                await Swipe(app, page, new Point(media.ActualWidth / 4, 0));
                await app.Ui(() =>
                {
                    // The quarter-width swipe from 70 s lands at 131.25 s. That is 70 + 245 / 4,
                    // so a horizontal swipe seeks by the same share of the duration as its share
                    // of the player's width.
                    Assert.Equal(131.25, media.Position.TotalSeconds);
                    media.Volume = 0.5;
                });
                await Swipe(app, page, new Point(0, -media.ActualHeight / 4));
                // The upward swipe of a quarter of the height raises the volume from 0.5 by 0.25.
                // Volume is compared to three decimal places because it is a double.
                await app.Ui(() => Assert.Equal(0.75, media.Volume, 3));
                await app.Call(page, "Playpause_OnTapped", null, Tap());
                // Requiring more than 132 s proves playback went on past the 131.25 s seek and is
                // not merely reported as playing.
                await app.Until(() => media.CurrentState == MediaElementState.Playing && media.Position.TotalSeconds > 132, "the video plays on");
                await app.Call(page, "TransportControlGrid_OnTapped", null, Tap());
                await app.Ui(() => Assert.Equal(Visibility.Visible, Get<Grid>(page, "ButtonsGrid").Visibility));
                // Three timer ticks are expected to hide the controls. The wait allows the hiding
                // to finish after the last tick.
                for (var i = 0; i < 3; i++)
                {
                    await app.Call(page, "timer_Tick", null, null);
                }
                await app.Until(() => Get<Grid>(page, "ButtonsGrid").Visibility == Visibility.Collapsed, "the controls hide");
                await app.Call(page, "IconRepeat_OnTapped", null, Tap());
                await app.Call(page, "AutoRotationTapped", null, Tap());
                var settings = ApplicationData.Current.LocalSettings.Values;
                Assert.True((bool)settings["repeatone"] && (bool)settings["AutoRotation"]);
                await app.Ui(() => Assert.Equal("repeat one", Shown(page, "IconRepeat")));
                // With auto rotation on and the default orientation, a tick keeps the player out
                // of full screen.
                await app.Call(page, "OrientationTimerOnTick", null, null);
                await app.Ui(() => Assert.False(media.IsFullScreen));
                // Turning the sensor to a landscape orientation makes the next tick enter full
                // screen.
                SimpleOrientationSensor.GetDefault().Orientation = SimpleOrientation.Rotated90DegreesCounterclockwise;
                await app.Call(page, "OrientationTimerOnTick", null, null);
                await app.Ui(() => Assert.True(media.IsFullScreen));
            }
        }

        [Fact]
        public async Task ChosenQualityPlaysAndIsKept()
        {
            using (var app = await AppSession.StartAsync(settings: s => s["KeepVideoQuality"] = true))
            {
                var page = await OpenAsync(app);
                // The fourth quality entry is the one expected to map to itag 18 and to store
                // quality value 1.
                var quality360 = await app.Ui(() => Get<StackPanel>(page, "QualityStackPanel").Children[3]);
                await app.Ui(() => Media(page).Position = TimeSpan.FromSeconds(60));
                await app.Call(page, "Quality_OnTapped", quality360, Tap());
                await app.Ui(() => Assert.Contains("itag=18", Media(page).Source.ToString()));
                // Switching quality must go on from the earlier position, not from the start.
                await app.Until(() => Media(page).CurrentState == MediaElementState.Playing && Media(page).Position >= TimeSpan.FromSeconds(60), "the new stream goes on at 60 s");
                Assert.Equal(1, ApplicationData.Current.LocalSettings.Values["VideoQuality"]);
                await app.Ui(() => PlayerPage.Open(new Video { Id = "dS1rB5aHk3D" }));
                // The next video keeps the chosen itag 18 because KeepVideoQuality is on. The 60 s
                // position is not carried over.
                await app.Until(() => Media(page).Source.ToString().Contains("id=dS1rB5aHk3D") && Media(page).CurrentState == MediaElementState.Playing, "the next video plays");
                await app.Ui(() => Assert.True(Media(page).Source.ToString().Contains("itag=18") && Media(page).Position < TimeSpan.FromSeconds(30)));
            }
        }

        [Fact]
        public async Task SubtitleTrackShowsTimedLineInChosenFontAndTurnsOff()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                var combo = await app.Ui(() => Get<ComboBox>(page, "ComboLang"));
                await app.Ui(() =>
                {
                    // "off" always comes first, so index 1 is the first language. The page selects
                    // it on load.
                    Assert.Equal("off,en,de,fr,vi", string.Join(",", combo.Items.Cast<ComboItemViewModel>().Select(i => i.value)));
                    Assert.Equal(1, combo.SelectedIndex);
                });
                await app.Until(() => Get<object>(page, "currentSubtitle") != null, "the track loads");
                var folder = Path.Combine(ApplicationData.Current.LocalFolder.Path, "Subtitles");
                Assert.Equal(folder, Path.GetDirectoryName(Get<Models.Subtitle>(page, "currentSubtitle").LocalPath));
                // Text is the last field in the ASS format, so the comma inside "Hello, lake"
                // stays part of the line. 2 s falls inside the 1 to 3 s dialogue range.
                File.WriteAllText(Path.Combine(folder, "lake.ass"), "[Events]\nFormat: Layer, Start, End, Style, Text\nDialogue: 0,0:00:01.00,0:00:03.00,Default,Hello, lake\n");
                await Models.Subtitle.CacheSubtitle(Guitar, Path.Combine(folder, "lake.ass"));
                Assert.Equal("Hello, lake", (await Models.Subtitle.GetCacheSubtitle(Guitar)).GetTextForTime(TimeSpan.FromSeconds(2)));
                await app.Ui(() => Media(page).Position = TimeSpan.FromSeconds(1.5));
                await app.Call(page, "SubtitleTimer_Tick", null, null);
                // The tick shows the line from the track loaded for the page, not from the file
                // cached just above.
                await app.Ui(() => Assert.Equal("Good morning everyone", Get<TextBlock>(page, "SubTextBlock").Text));
                // Switching to the second language and back waits each time for a new subtitle
                // object, so the same line must show again afterwards.
                foreach (var index in new[] { 2, 1 })
                {
                    var before = await app.Ui(() => Get<object>(page, "currentSubtitle"));
                    await app.Ui(() => combo.SelectedIndex = index);
                    await app.Until(() => Get<object>(page, "currentSubtitle") != before, "the chosen track loads");
                }
                await app.Call(page, "SubtitleTimer_Tick", null, null);
                await app.Ui(() => Assert.Equal("Good morning everyone", Get<TextBlock>(page, "SubTextBlock").Text));
                await app.Ui(() =>
                {
                    // The font picker is the third child of the cc button's flyout panel. Index 1
                    // is expected to be Arial and to be saved under "fontfamily".
                    var fonts = (ComboBox)((StackPanel)((Flyout)Get<Button>(page, "ccbutton").Flyout).Content).Children[2];
                    fonts.SelectedIndex = 1;
                    Assert.Equal("Arial", Get<TextBlock>(page, "SubTextBlock").FontFamily.Source);
                    // Index 0 is "off", which must collapse the subtitle grid.
                    combo.SelectedIndex = 0;
                });
                Assert.Equal("Arial", ApplicationData.Current.LocalSettings.Values["fontfamily"]);
                await app.Until(() => Get<Grid>(page, "SubtitleGrid").Visibility == Visibility.Collapsed, "the subtitles go off");
            }
        }

        [Fact]
        public async Task VisitorIsSentToSignInThenLikeAndDislikeRateOnServer()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                // While signed out, liking is expected to open the sign-in page instead of rating.
                await app.Call(page, "Like", null, null);
                await app.Until(() => app.Page<LoginPage>() != null, "sign in opens");
                await app.SignInAsync();
                await app.Call(page, "Like", null, null);
                await app.Until(() => Get<bool>(page, "_liked"), "the video is liked");
                // The like count moves from 4210 to 4211 on a successful like.
                await app.Ui(() => Assert.True(Shown(page, "IconLike") == "liked" && Playing().Statistics.LikeCount == 4211));
                Assert.Equal("like", app.Server.State.Ratings[Guitar]);
                await app.Call(page, "Dislike", null, null);
                // Disliking must also clear the liked flag, and the server's rating is replaced,
                // not added.
                await app.Until(() => Get<bool>(page, "_disLiked") && !Get<bool>(page, "_liked"), "the video is disliked");
                Assert.Equal("dislike", app.Server.State.Ratings[Guitar]);
            }
        }

        [Fact]
        public async Task SubscribeAndUnsubscribeToTheAuthor()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var page = await OpenAsync(app, "kC1pE8dLn6G");
                var before = await app.Ui(() => Get<TextBlock>(page, "SubscribeTextBlock").Text);
                await app.Call(page, "Subscribe", null, null);
                await app.Until(() => Get<bool>(page, "_subscribe"), "subscribed");
                Assert.Contains(app.Server.State.Subscriptions, s => s.ChannelId == "UCkC9rNr5wLp4xZq7mTb3fGh");
                await app.Ui(() => Assert.NotEqual(before, Get<TextBlock>(page, "SubscribeTextBlock").Text));
                await app.Call(page, "Subscribe", null, null);
                // The second call undoes the subscription and restores the original button text.
                await app.Until(() => !Get<bool>(page, "_subscribe") && Get<TextBlock>(page, "SubscribeTextBlock").Text == before, "unsubscribed");
                Assert.DoesNotContain(app.Server.State.Subscriptions, s => s.ChannelId == "UCkC9rNr5wLp4xZq7mTb3fGh");
            }
        }

        [Fact]
        public async Task CommentsLoadMoreAndReplies()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                var comments = await app.Ui(() => Get<ObservableCollection<YComment.Comment>>(page, "comments"));
                // The first page loads on opening. Showing its last comment loads the next page,
                // for 6 comments in all.
                await app.Until(() => comments.Count == 6, "the next comments load as the last one shows");
                Assert.Equal(new[] { "Anna Berg", "Tom Reed", "Mia Lund", "Leo Park", "Ida Holm", "Sam Frost" }, await app.Ui(() => comments.Select(c => c.Author).ToArray()));
                var item = await app.Ui(() => Get<ListView>(page, "CommentsListView").ContainerFromIndex(0).GetChildrenOfType<CommentItemControl>().First());
                await app.Call(item, "ShowReplies_OnTapped", null, Tap());
                await app.Until(() => comments[0].Comments.Any(c => c.Message == "Thanks Anna"), "the replies load");
                await app.Call(page, "Order_OnClick", null, null);
                await app.Until(() => ContentDialog.Current?.Content is CommentOrderByControl, "the order dialog opens");
                await app.Ui(() =>
                {
                    Get<ListView>(ContentDialog.Current.Content, "MainListView").SelectedIndex = 1;
                    ContentDialog.Current.PressPrimary();
                });
                // The second order option puts the newest comment first.
                await app.Until(() => comments.Count == 6 && comments[0].Author == "Sam Frost", "the newest comments load");
                Assert.Equal(new[] { "Sam Frost", "Anna Berg", "Tom Reed", "Mia Lund", "Leo Park", "Ida Holm" }, await app.Ui(() => comments.Select(c => c.Author).ToArray()));
                IDisposable offline = null;
                // The handler takes the network down once, when the refreshed list reaches 5
                // comments. The refresh's first page then arrives, and the following page request
                // fails.
                await app.Ui(() => comments.CollectionChanged += (s, e) =>
                {
                    if (comments.Count == 5 && offline == null)
                        offline = app.Offline();
                });
                await app.Call(page, "RefreshComments_OnClick", null, null);
                await app.Until(() => offline != null, "the first page loads before the network goes");
                // Checking for crashes too lets the wait end early when a crash happens, so the
                // assertion below reports it instead of a timeout.
                await app.Until(() => app.Crashes.Any() || !Get<bool>(page, "_loading"), "the next page fails");
                // The network is restored before asserting, so a failed assertion still leaves the
                // session online.
                offline.Dispose();
                Assert.Empty(app.Crashes);
            }
        }

        [Fact]
        public async Task PostedCommentAndReplyShowAndReachServer()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var page = await OpenAsync(app);
                var comments = await app.Ui(() => Get<ObservableCollection<YComment.Comment>>(page, "comments"));
                await app.Ui(() => Get<TextBox>(page, "CommentTextBox").Text = "Lovely tune");
                await app.Call(page, "SendComment", null, null);
                await app.Until(() => comments[0].Message == "Lovely tune", "the comment shows");
                Assert.Contains(app.Server.State.Comments, c => c.VideoId == Guitar && c.Text == "Lovely tune");
                // The new comment now sits at index 0, so index 1 is the comment that was first
                // before posting. The reply is therefore expected under comments[1].
                var item = await app.Ui(() => Get<ListView>(page, "CommentsListView").ContainerFromIndex(1).GetChildrenOfType<CommentItemControl>().First());
                await app.Ui(() => Get<TextBox>(item, "SubCommentTextBox").Text = "Thanks");
                using (app.Offline())
                {
                    await app.Call(item, "DoCommentButton_OnTapped", null, Tap());
                    await app.Until(() => MessageDialog.Shown.Any(m => m.Content == "Could not post your reply. Try again later."), "the error shows");
                }
                Assert.Empty(app.Crashes);
                await app.Call(item, "DoCommentButton_OnTapped", null, Tap());
                await app.Until(() => comments[1].Comments.FirstOrDefault()?.Message == "Thanks", "the reply shows");
                var parent = await app.Ui(() => comments[1].id);
                Assert.Contains(app.Server.State.Comments.First(c => c.Id == parent).Replies, r => r.Text == "Thanks");
            }
        }

        [Fact]
        public async Task AddToChosenPlaylistFavouritesAndWatchLater()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                var page = await OpenAsync(app);
                await app.Call(page, "AddPlaylist_OnClick", null, null);
                await app.Until(() => ContentDialog.Current?.Content is PlaylistSelectorControl, "the playlist picker opens");
                var list = await app.Ui(() => Get<ListView>(ContentDialog.Current.Content, "MainListView"));
                await app.Until(() => list.Items.Count > 0, "my playlists load");
                await app.Ui(() =>
                {
                    list.SelectedItem = list.Items.Cast<Google.Apis.YouTube.v3.Data.Playlist>().First(p => p.Snippet.Title == "Road Trip Songs");
                    ContentDialog.Current.PressPrimary();
                });
                await app.Call(page, "favorite_OnClick", null, null);
                await app.Call(page, "watchlater_OnClick", null, null);
                Func<string, bool> holds = id => app.Server.State.Playlists.First(p => p.Id == id).Items.Any(i => i.VideoId == Guitar);
                foreach (var id in new[] { "PLtU5erQ9kU0Ve3yUwcZxz1ATrip01", "FLtU5erQ9kU0Ve3yUwcZxz1A", "WL" })
                {
                    await app.Until(() => holds(id), "the video is in " + id);
                }
                await app.Call(page, "favorite_OnClick", null, null);
                // Only favourites toggle on a second tap; watch later keeps the video.
                await app.Until(() => !holds("FLtU5erQ9kU0Ve3yUwcZxz1A"), "a second tap removes the video from favourites");
                Assert.True(holds("WL"));
            }
        }

        [Fact]
        public async Task RelatedVideoOpensInThePlayer()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                var videos = await app.Ui(() => Get<ObservableCollection<Video>>(page, "videos").ToList());
                Assert.NotEmpty(videos);
                // Every related video must exist on the server and never be the one playing.
                Assert.All(videos, v => Assert.Contains(app.Server.State.Videos, c => c.Id == v.Id && c.Id != Guitar));
                var next = videos[0];
                await app.Call(page, "SuggestedVideoItem_OnItemClick", null, new ItemClickEventArgs { ClickedItem = next });
                await app.Until(() => Playing()?.Id == next.Id && Media(page).Source.ToString().Contains(next.Id), "the related video plays");
            }
        }

        [Fact]
        public async Task AuthorChannelOpensAndPlayerGoesMini()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                await app.Call(page, "GotoChannel");
                await app.Until(() => app.Page<ChannelPage>() != null && !PlayerPage.IsShow, "the channel opens");
                Assert.Equal("UCgVm1Qx7aZk3pLw9cTr2bYd", await app.Ui(() => Get<string>(app.Page<ChannelPage>(), "_id")));
            }
        }

        [Fact]
        public async Task PreloadPlaysFromCacheAndIsRemoved()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                using (app.Offline())
                {
                    await app.Call(page, "Preload_OnClick", null, null);
                    await app.Until(() => MessageDialog.Shown.Any(m => m.Content == "Could not preload this video. Try again later."), "the failed preload is reported");
                }
                // A failed preload must leave nothing in the cache.
                Assert.Null(await PlayerPage.GetCache(Guitar));
                await app.Call(page, "Preload_OnClick", null, null);
                await app.Until(() => MessageDialog.Shown.Any(m => m.Content.Contains("was preloaded")), "the preload completes");
                await app.Ui(() => Assert.Equal("100%", Get<TextBlock>(page, "PreloadTextBlock").Text));
                var file = await PlayerPage.GetCache(Guitar);
                // The cached file is named "title - id.mp4", and a thumbnail "id.jpg" is written
                // to the local folder.
                Assert.Equal("Morning Guitar Session - " + Guitar + ".mp4", file.Name);
                Assert.True(new System.IO.FileInfo(file.Path).Length > 0 && System.IO.File.Exists(System.IO.Path.Combine(ApplicationData.Current.LocalFolder.Path, Guitar + ".jpg")));
                await OpenAsync(app);
                // Reopening a preloaded video plays it from the cache.
                Assert.True(await app.Ui(() => Get<bool>(page, "preloadplaying")));
                var comments = await app.Ui(() => Get<ObservableCollection<YComment.Comment>>(page, "comments"));
                await app.Until(() => comments.Count == 6, "the comments load");
                using (app.Offline())
                {
                    await app.Call(page, "RemoveFromCache", null, null);
                    // Removing from the cache offline must finish without a crash, leaving no
                    // comments and the progress ring stopped.
                    await app.Until(() => app.Crashes.Any() || comments.Count == 0 && !Get<ProgressRing>(page, "CommentsProgressRing").IsActive, "the removal ends offline");
                }
                Assert.Empty(app.Crashes);
                await app.Call(page, "RemoveFromCache", null, null);
                // Once removed online, the video streams again and the cache entry is gone.
                await app.Until(() => !Get<bool>(page, "preloadplaying"), "the video streams again");
                Assert.Null(await PlayerPage.GetCache(Guitar));
            }
        }

        [Fact]
        public async Task PinAndUnpinTheVideo()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                await app.Call(page, "pinButton_Click", null, null);
                await app.Until(() => SecondaryTile.Exists(Guitar), "the tile is pinned");
                // After pinning, the last primary command's label switches to "unpin".
                await app.Ui(() => Assert.Equal("unpin", ((AppBarButton)((CommandBar)page.BottomAppBar).PrimaryCommands.Last()).Label));
                await app.Call(page, "pinButton_Click", null, null);
                await app.Until(() => !SecondaryTile.Exists(Guitar), "the tile is unpinned");
            }
        }

        [Fact]
        public async Task MiniPlayerRestoresAndQueueAdvancesUnlessRepeatOne()
        {
            using (var app = await AppSession.StartAsync())
            {
                var page = await OpenAsync(app);
                await app.Call(page, "NowplayingTapped", null, Tap());
                await app.Until(() => !PlayerPage.IsShow && Get<Grid>(page, "TopGrid").Visibility == Visibility.Visible, "the player goes mini");
                await app.Call(page, "TopGrid_OnTapped", null, Tap());
                await app.Ui(() => Assert.True(PlayerPage.IsShow && Get<Grid>(page, "TopGrid").Visibility == Visibility.Collapsed));
                await app.Ui(() =>
                {
                    PlayerPage.Queues.Add(new Video { Id = "dS2mC6bJl4E" });
                    ApplicationData.Current.LocalSettings.Values["repeatone"] = true;
                    // Seeking to one second before the end reaches the end quickly. The 5000 ms
                    // limit covers that second plus the restart.
                    Media(page).Position = Media(page).Duration - TimeSpan.FromSeconds(1);
                });
                // A position under one second on the same video shows it restarted instead of
                // moving to the queue.
                await app.Until(() => Media(page).CurrentState == MediaElementState.Playing && Media(page).Position < TimeSpan.FromSeconds(1), "the video repeats", 5000);
                Assert.Equal(Guitar, await app.Ui(() => Playing().Id));
                await app.Ui(() =>
                {
                    // With repeat one off, reaching the end must advance to the queued video
                    // instead of restarting.
                    ApplicationData.Current.LocalSettings.Values["repeatone"] = false;
                    Media(page).Position = Media(page).Duration - TimeSpan.FromSeconds(1);
                });
                await app.Until(() => Playing()?.Title == "The Moon in Ten Minutes", "the next video plays");
            }
        }
    }
}
