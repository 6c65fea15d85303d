using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.PlayerFramework;
using PerfectTube.Helpers;
using PerfectTube.Pages;
using Windows.Globalization;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xunit;
using YoutubeExplode.Models;

namespace PerfectTube.Tests
{
    /// <summary>
    /// Player, preload, settings, upload and settings-file flows, each driven through private
    /// members by name.
    /// </summary>
    public class PagesTests
    {
        private const string VideoId = "gV7mQ2xLp0A";

        [Fact]
        public async Task PreloadsPageListsPreloadedVideoAndRemovesItAndCancelsRunningOne()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.Ui(() => PlayerPage.Open(new Video { Id = VideoId }));
                var player = AppSession.Field<PlayerPage>(typeof(PlayerPage), "_instance");
                // Preloading needs the stream source, so it waits for playback to start.
                await app.Until(() => AppSession.Field<MediaPlayer>(player, "MediaElement").Source != null, "the video plays");
                await app.Call(player, "Preload_OnClick", null, null);
                var folder = Path.Combine(KnownFolders.VideosLibrary.Path, "PerfectTube");
                await app.Until(() => MessageDialog.Shown.Any(d => d.Content.EndsWith("was preloaded")), "the preload completes");
                Assert.Equal("100%", await app.Ui(() => AppSession.Field<TextBlock>(player, "PreloadTextBlock").Text));
                var file = Directory.GetFiles(folder, "*" + VideoId + ".mp4").Single();
                var source = await app.Ui(() => AppSession.Field<MediaPlayer>(player, "MediaElement").Source);
                using (var http = new System.Net.Http.HttpClient())
                {
                    // The preloaded file must match the stream byte for byte.
                    Assert.Equal(await http.GetByteArrayAsync(source), File.ReadAllBytes(file));
                }

                var page = await app.NavigateAsync<PreloadPage>();
                var list = AppSession.Field<ListView>(page, "MainListView");
                await app.Until(() => list.Items.Count == 1, "the preload is listed");
                var item = (PreloadPage.DownloadData)list.Items[0];
                Assert.Equal("Morning Guitar Session", item.Video.Title);
                await app.Call(page, "RemoveFlyoutItem_OnClick", new MenuFlyoutItem { DataContext = item }, null);
                await app.Until(() => list.Items.Count == 0, "the preload is removed");
                // Removing the listed preload also deletes its file.
                Assert.False(File.Exists(file));

                // Another thread holds the server state's lock until serverFree is set, so the
                // download below cannot finish while it is listed and cancelled. Waiting on
                // serverHeld makes sure the lock is taken before the download starts.
                var serverFree = new ManualResetEventSlim();
                var serverHeld = new ManualResetEventSlim();
                new Thread(() =>
                {
                    lock (app.Server.State)
                    {
                        serverHeld.Set();
                        serverFree.Wait();
                    }
                }).Start();
                serverHeld.Wait();
                DownloadOperation download = null;
                try
                {
                    await app.Ui(async () =>
                    {
                        // The name ends in the video id plus ".mp4", the same pattern the earlier
                        // file lookup used.
                        var target = await (await KnownFolders.VideosLibrary.GetFolderAsync("PerfectTube")).CreateFileAsync("Morning - " + VideoId + ".mp4", CreationCollisionOption.ReplaceExisting);
                        download = new BackgroundDownloader().CreateDownload(source, target);
                        // Not awaited, since the held lock keeps the download from completing.
                        download.StartAsync();
                        await Helper(app, "PerfectTube.Helpers.DownloadManager", "AddToDownload", null, item.Video);
                    });
                    page = await app.NavigateAsync<PreloadPage>();
                    list = AppSession.Field<ListView>(page, "MainListView");
                    await app.Until(() => list.Items.Count == 1, "the running preload is listed");
                    Assert.Equal(BackgroundTransferStatus.Running, download.Progress.Status);
                    MessageDialog.NextAnswers.Enqueue("Yes");
                    await app.Call(page, "Cancel_OnTapped", new Grid { DataContext = list.Items[0] }, null);
                    // Cancelling must drop the list item, remove the partial file and cancel the
                    // transfer.
                    await app.Until(() => list.Items.Count == 0 && !Directory.GetFiles(folder).Any() && download.Progress.Status == BackgroundTransferStatus.Canceled, "the preload is cancelled");
                }
                finally
                {
                    serverFree.Set();
                }
                var saved = (ObservableCollection<Video>)await Helper(app, "PerfectTube.Helpers.DownloadManager", "Videos", null);
                Assert.Empty(saved);
            }
        }

        [Fact]
        public async Task SettingsArePersistedAndTakeEffect()
        {
            using (var app = await AppSession.StartAsync())
            {
                var values = ApplicationData.Current.LocalSettings.Values;
                // Region is stored during startup, before the settings page is opened.
                await app.Until(() => values.ContainsKey("Region"), "the region is found from the network at start");
                var page = await app.NavigateAsync<SettingsPage>();
                await app.Ui(() => PlayerPage.Open(new Video { Id = "dS1rB5aHk3D" }));
                var player = AppSession.Field<MediaPlayer>(AppSession.Field<PlayerPage>(typeof(PlayerPage), "_instance"), "MediaElement");
                await app.Until(() => player.Source?.ToString().Contains("itag=133&") == true, "the video plays in 240p");
                await app.Ui(() =>
                {
                    var quality = AppSession.Field<ComboBox>(page, "VideoQualityComboBox");
                    // Index 0 sets KeepVideoQuality; picking a fixed quality afterwards must clear
                    // it again and store index 1.
                    quality.SelectedIndex = 0;
                    Assert.True((bool)values["KeepVideoQuality"]);
                    quality.SelectedItem = "360p";
                    Pick(AppSession.Field<ComboBox>(page, "RegionComboBox"), "Australia");
                    Pick(AppSession.Field<ComboBox>(page, "LanguageComboBox"), "German");
                    AppSession.Field<ToggleSwitch>(page, "NotifySwitch").IsOn = false;
                    AppSession.Field<ToggleSwitch>(page, "StartFullScreenToggleSwich").IsOn = true;
                    AppSession.Field<ToggleSwitch>(page, "HideStatusToggleSwitch").IsOn = true;
                    AppSession.Field<CheckBox>(page, "ShareCheckBox").IsChecked = true;
                });
                Assert.False((bool)values["KeepVideoQuality"]);
                Assert.Equal(1, values["VideoQuality"]);
                Assert.Equal("AU", RegionControler.GetCurrentRegionCode());
                Assert.Equal("de", ApplicationLanguages.PrimaryLanguageOverride);
                Assert.Equal(2, values["NotifyMe"]);
                Assert.True((bool)values["shareOnGooglePlus"]);
                Assert.Equal(0, StatusBar.GetForCurrentView().OccludedRect.Height);

                await app.Ui(() => PlayerPage.Open(new Video { Id = VideoId }));
                await app.Until(() => player.Source.ToString().Contains("itag=18&"), "the video plays in 360p");
                // The StartFullScreen switch must apply to the next video opened.
                Assert.True(await app.Ui(() => player.IsFullScreen));

                // Stored as decimal A-R-G-B, so 0xE5 and 0x14 become "255-229-20-0".
                var accent = Color.FromArgb(255, 0xE5, 0x14, 0x00);
                await app.Call(page, "ColorTap", new Grid { Background = new SolidColorBrush(accent) }, null);
                Assert.Equal("255-229-20-0", values["themecolor"]);
                Assert.False((bool)values["systemcolor"]);
                Assert.Equal(accent, await app.Ui(() => ((SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"]).Color));
                Assert.Equal(accent, StatusBar.GetForCurrentView().BackgroundColor);
            }
        }

        [Fact]
        public async Task UploadSendsVideoFromLibraryToUserChannelAndPlaylist()
        {
            using (var app = await AppSession.StartSignedInAsync())
            {
                // The uploads page is opened first so that each "goes back" below lands on a
                // PlaylistDetailsPage.
                await app.NavigateAsync<PlaylistDetailsPage>(App.User.UploadsPlaylistId);
                await app.NavigateAsync<UploadPage>();
                await app.Until(() => app.Page<PlaylistDetailsPage>() != null && MessageDialog.Shown.Any(d => d.Title == "UPLOAD"), "with no videos the page says so and goes back");

                // Writes 12,000,000 zero bytes, standing in for a video file.
                File.WriteAllBytes(Path.Combine(KnownFolders.VideosLibrary.Path, "holiday.mp4"), new byte[12000000]);
                var page = await app.NavigateAsync<UploadPage>();
                var categories = AppSession.Field<ComboBox>(page, "CategoriesComboBox");
                var playlists = AppSession.Field<ComboBox>(page, "AddPlaylistComboBox");
                await app.Until(() => categories.Items.Count > 0 && playlists.Items.Count > 0, "categories and playlists load");
                await app.Ui(() =>
                {
                    var files = AppSession.Field<ComboBox>(page, "FilesComboBox");
                    files.SelectedIndex = 0;
                    // The default name is the file name without its extension.
                    Assert.Equal("holiday", AppSession.Field<TextBox>(page, "NameTextBox").Text);
                    AppSession.Field<TextBox>(page, "NameTextBox").Text = "Holiday at the lake";
                    AppSession.Field<TextBox>(page, "DescriptionTextBox").Text = "Swimming all day";
                    categories.SelectedItem = categories.Items.Cast<Google.Apis.YouTube.v3.Data.VideoCategory>().First(c => c.Id == "27");
                    // Index 2 is checked below as "unlisted".
                    AppSession.Field<ComboBox>(page, "PrivateComboBox").SelectedIndex = 2;
                    playlists.SelectedItem = playlists.Items.Cast<Google.Apis.YouTube.v3.Data.Playlist>().First(p => p.Snippet.Title == "Road Trip Songs");
                });
                await app.Call(page, "Upload_OnClick", null, null);
                await app.Until(() => app.Page<PlaylistDetailsPage>() != null, "the page goes back");
                var video = app.Server.State.Videos.Single(v => v.Title == "Holiday at the lake");
                Assert.Equal(("Swimming all day", "27", "unlisted", App.User.UserId), (video.Description, video.CategoryId, video.Privacy, video.ChannelId));
                Assert.Contains(app.Server.State.Playlists.Single(p => p.Title == "Road Trip Songs").Items, i => i.VideoId == video.Id);
                Assert.Equal("87%", await app.Ui(() => AppSession.Field<TextBlock>(page, "StatusTextBlock").Text));

                var uploads = await app.NavigateAsync<PlaylistDetailsPage>(App.User.UploadsPlaylistId);
                var list = AppSession.Field<ListView>(uploads, "MainListView");
                await app.Until(() => list.Items.Cast<Video>().Any(v => v.Id == video.Id), "the upload is listed in uploads");

                var library = KnownFolders.VideosLibrary.Path;
                // Replacing the library folder with a file of the same path makes the library
                // unreadable, so only the camera roll can supply a video.
                Directory.Delete(library, true);
                File.WriteAllText(library, "");
                File.WriteAllBytes(Path.Combine(KnownFolders.CameraRoll.Path, "lake.mp4"), new byte[4000]);
                page = await app.NavigateAsync<UploadPage>();
                playlists = AppSession.Field<ComboBox>(page, "AddPlaylistComboBox");
                await app.Until(() => playlists.Items.Count > 0, "with the library unreadable the camera roll's video is offered");
                await app.Ui(() =>
                {
                    AppSession.Field<ComboBox>(page, "FilesComboBox").SelectedIndex = 0;
                    playlists.SelectedItem = playlists.Items.Cast<Google.Apis.YouTube.v3.Data.Playlist>().First(p => p.Snippet.Title == "Road Trip Songs");
                });
                // The playlist is removed under the server's lock, so the add-to-playlist step
                // fails while the upload itself succeeds.
                lock (app.Server.State)
                {
                    app.Server.State.Playlists.RemoveAll(p => p.Title == "Road Trip Songs");
                }
                await app.Call(page, "Upload_OnClick", null, null);
                await app.Until(() => app.Page<PlaylistDetailsPage>() != null && MessageDialog.Shown.Any(d => d.Title == "ERROR"), "a failed playlist add is told and the page goes back");
                Assert.Contains(app.Server.State.Videos, v => v.Title == "lake");
                Assert.Empty(app.Crashes);
            }
        }

        [Fact]
        public async Task SettingFileRoundTripsVideoListAndMissingFileReadsAsNoValue()
        {
            using (var app = await AppSession.StartAsync())
            {
                var videos = new ObservableCollection<Video> { new Video { Id = VideoId, Title = "Morning Guitar Session", Duration = TimeSpan.FromSeconds(245) }, new Video { Id = "dS1rB5aHk3D" } };
                const string Utils = "PerfectTube.Helpers.SettingsUtils";
                Assert.Equal(true, await Helper(app, Utils, "SaveSetting", null, "testvideos", videos));
                // The setting is written to a file named after its key in the local folder.
                Assert.True(File.Exists(Path.Combine(ApplicationData.Current.LocalFolder.Path, "testvideos")));
                var read = await Helper(app, Utils, "ReadSetting", typeof(ObservableCollection<Video>), "testvideos");
                var list = AppSession.Field<ObservableCollection<Video>>(read, "Result");
                Assert.True(AppSession.Field<bool>(read, "Success"));
                Assert.Equal(new[] { VideoId, "dS1rB5aHk3D" }, list.Select(v => v.Id));
                Assert.Equal(("Morning Guitar Session", TimeSpan.FromSeconds(245)), (list[0].Title, list[0].Duration));

                // A missing key reads as success with a null Result, not as a failure.
                var missing = await Helper(app, Utils, "ReadSetting", typeof(ObservableCollection<Video>), "nosuchkey");
                Assert.True(AppSession.Field<bool>(missing, "Success"));
                Assert.Null(AppSession.Field<object>(missing, "Result"));
            }
        }

        private static void Pick(ComboBox box, string name)
        {
            // First throws if no country of that name is in the list.
            box.SelectedItem = box.Items.Cast<RegionControler.CountryInfo>().First(i => i.Name == name);
        }

        /// <summary>
        /// Calls a static helper by type and method name, public or not. Overloaded names make
        /// GetMethod throw. A generic method is given typeArgument, and the call runs on the UI
        /// thread.
        /// </summary>
        private static async Task<object> Helper(AppSession app, string type, string name, Type typeArgument, params object[] args)
        {
            var method = typeof(App).Assembly.GetType(type).GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            method = typeArgument == null ? method : method.MakeGenericMethod(typeArgument);
            // The outer await waits for Ui to run the lambda, and the inner one for the helper's
            // task. Result is read by reflection because each helper's return type differs.
            return await await app.Ui(async () =>
            {
                var task = (Task)method.Invoke(null, args);
                await task;
                return task.GetType().GetProperty("Result")?.GetValue(task);
            });
        }
    }
}
