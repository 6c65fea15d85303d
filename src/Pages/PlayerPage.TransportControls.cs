/*
 * Code-behind for the player page's on-screen controls: play/pause, 30-second seeks, full screen,
 * repeat, auto-rotation, quality switching, the like/subscribe/playlist buttons and comment
 * ordering. Most control handlers reset the shared countdown _countHideControl to 3 (buffering
 * sets it to 2). MediaElement plays the picture and, when the chosen stream has no sound,
 * AudioElement plays _bestaudio alongside it; MediaElement_OnCurrentStateChanged keeps the two in
 * step. The static Pause and CurrentMediaPlayer members reach the live page through _instance and
 * do nothing or return null when there is none.
 */
using GoogleAnalytics;
using System;
using Windows.Storage;
using PerfectTube.Helpers;
using Windows.ApplicationModel.Resources;
using Windows.UI.Popups;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;
using MyToolkit.Controls;
using MyToolkit.Controls.Html;
using Microsoft.Advertising.WinRT.UI;
using System.Globalization;
using Windows.Graphics.Display;
using Windows.System;
using Windows.UI;
using Windows.UI.ViewManagement;
using PerfectTube.Models;
using PerfectTube.Controls;


namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage
    {
        private void ReloadLikeButtons()
        {
            // Clearing DataContext before assigning _video again makes the bindings re-evaluate
            // even when _video is the same object as before.
            LikeButtonSectionGrid.DataContext = null;
            LikeButtonSectionGrid.DataContext = _video;
            IconLike.SetLike(_liked);
            IconDislike.SetDisLike(_disLiked);
            // The label offers the opposite action: a subscribed user sees the remove text, anyone
            // else sees the add text.
            if (_subscribe)
            {
                SubscribeTextBlock.Text = loader.GetString("detailsremovescribe");
            }
            else
            {
                SubscribeTextBlock.Text = loader.GetString("detailsaddsubscribe");
            }
        }
        private async void Subscribe_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            Subscribe(sender, e);
        }

        private async void AddPlaylist_OnClick(object sender, RoutedEventArgs e)
        {
            AddToPlaylist(sender, e);

        }

        /// <summary>
        /// Any exception from the toggle, whether from the network or the playlist service, ends in
        /// the same error dialog, which is shown without waiting for it to close.
        /// </summary>
        private async void favorite_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await ToggleVideoInPlaylist(App.User.FavouritesPlaylistId, loader.GetString("menufavorite"));
            }
            catch (Exception)
            {
                new MessageDialog(loader.GetString("playlisterror")).ShowAsync();
            }

        }

        private async void watchlater_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await ToggleVideoInPlaylist(App.User.WatchLaterPlaylistId, loader.GetString("menuwatchlater"));
            }
            catch (Exception)
            {
                new MessageDialog(loader.GetString("playlisterror")).ShowAsync();
            }
        }

        /// <summary>
        /// For a logged-in user, reads the playlist in pages of 50 and deletes the first entry
        /// whose video id matches _video.Id, then returns. If no page matches, or the user is not
        /// logged in, it falls through to AddVideoToPlaylist. Example: a 120-item playlist with the
        /// video at item 110 takes three requests (50, 50, 20) and removes it on the third.
        /// </summary>
        private async Task ToggleVideoInPlaylist(string playlistId, string title)
        {
            if (App.User.IsLogined)
            {
                var youtubeService = await App.User.GetYouTubeService();
                var request = youtubeService.PlaylistItems.List("snippet");
                request.PlaylistId = playlistId;
                request.MaxResults = 50;
                do
                {
                    var response = await request.ExecuteAsync();
                    // Only the first match on a page is deleted, so a playlist holding the video
                    // twice keeps one copy.
                    var item = response.Items.FirstOrDefault(x => x.Snippet.ResourceId.VideoId == _video.Id);
                    if (item != null)
                    {
                        await youtubeService.PlaylistItems.Delete(item.Id).ExecuteAsync();
                        return;
                    }
                    // The last page has no NextPageToken, which ends the loop.
                    request.PageToken = response.NextPageToken;
                } while (request.PageToken != null);
            }
            await AddVideoToPlaylist(playlistId, title);
        }

        private void CommentsListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The ScrollViewer is looked up and hooked only once. First throws if the list
            // template has no ScrollViewer. The starting offset becomes the baseline for the
            // direction checks in scrollViewer_ViewChanged.
            if (_scrollViewer == null)
            {
                _scrollViewer = CommentsListView.GetChildrenOfType<ScrollViewer>().First();
                _scrollViewer.ViewChanged += scrollViewer_ViewChanged;
                _lastOffset = _scrollViewer.VerticalOffset;
            }
        }

        private bool _IsPlayingVideo
        {
            // True only while a source is set and the player reports Playing; Buffering or Paused
            // count as not playing.
            get { return MediaElement.Source != null && MediaElement.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing; }
        }



        public static Microsoft.PlayerFramework.MediaPlayer CurrentMediaPlayer
        {
            get
            {
                if (_instance == null)
                {
                    return null;
                }
                return _instance._CurrentMediaPlayer;
            }
        }

        public Microsoft.PlayerFramework.MediaPlayer _CurrentMediaPlayer
        {
            get { return MediaElement; }
        }


        /// <summary>
        /// Compares the new offset with the previous one to track direction. Scrolling down clears
        /// _bottomShow and scrolling up sets it; an unchanged offset leaves it as it was.
        /// </summary>
        private void scrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {

            if (_bottomShow && _scrollViewer.VerticalOffset > _lastOffset)
            {
                _bottomShow = false;
            }
            if (!_bottomShow && _scrollViewer.VerticalOffset < _lastOffset)
            {
                _bottomShow = true;
            }
            var time = DateTime.Now;
            // _lastDateTime is updated on every event, so the keyboard is hidden and focus taken
            // only when more than one second has passed since the previous scroll event, which is
            // once per new scroll gesture rather than on every frame.
            if (time.Subtract(_lastDateTime).TotalSeconds > 1)
            {

                InputPane.GetForCurrentView().TryHide();
                Focus(FocusState.Programmatic);
            }
            _lastOffset = _scrollViewer.VerticalOffset;
            _lastDateTime = time;

        }







        private void Playpause_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            _countHideControl = 3;
            // Only Paused, Stopped and Playing are acted on; in states such as Buffering or
            // Opening a tap changes nothing, including the icon.
            if (MediaElement.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Paused || MediaElement.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Stopped)
            {
                MediaElement.Play();
                IconPlay.setPlay(true);
            }
            else if (MediaElement.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing)
            {
                MediaElement.Pause();
                IconPlay.setPlay(false);
            }
            // Marking the tap handled stops it from routing on to the elements that contain the
            // button.
            e.Handled = true;
        }

        private void IconFull_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            _countHideControl = 3;
            MediaElement.IsFullScreen = !MediaElement.IsFullScreen;
            IconFull.SetFull(MediaElement.IsFullScreen);
            e.Handled = true;
        }

        private async void IconPrevious_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            _countHideControl = 3;
            // Seeks back only when at least 30 seconds have played; at 0:00:20 the result would be
            // -10 s, so the position stays put instead of clamping to zero.
            if (MediaElement.Position.Subtract(TimeSpan.FromSeconds(30)).TotalSeconds >= 0)
            {
                MediaElement.Position = MediaElement.Position.Subtract(TimeSpan.FromSeconds(30));
            }
            e.Handled = true;
        }

        private async void IconNext_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            _countHideControl = 3;

            // Seeks forward only when the target stays strictly before the end: at 1:50 in a 2:00
            // video the target 2:20 is rejected and nothing happens. A null e is tolerated so the
            // method can be called directly.
            if (MediaElement.Position.Add(TimeSpan.FromSeconds(30)).TotalSeconds < MediaElement.Duration.TotalSeconds)
            {
                MediaElement.Position = MediaElement.Position.Add(TimeSpan.FromSeconds(30));
            }
            if (e != null)
            {
                e.Handled = true;
            }
        }

        private void IconRepeat_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
            // A missing "repeatone" key counts as false. The toggled value is saved under the same
            // key, which MediaElement_OnMediaEnded reads.
            bool isrepeat = localSettings.Values.ContainsKey("repeatone") && (bool)localSettings.Values["repeatone"];
            isrepeat = !isrepeat;
            IconRepeat.setRepeat(isrepeat);
            localSettings.Values["repeatone"] = isrepeat;

            _countHideControl = 3;
            e.Handled = true;
        }


        private void TransportControlGrid_OnPointerMoved(object sender, PointerRoutedEventArgs e)
        {
        }

        private async void CommentsOrderBy_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Waits for the user to pick an order, then reloads comments if yComment exists.
            // Reload errors are swallowed so the page stays usable.
            await CommentOrderByControl.SelectCommentOrderAsync();
            try
            {
                if (yComment != null)
                    await yComment.ReloadComment();
            }
            catch (Exception) { }

        }



        /// <summary>
        /// Runs only when a separate audio track is loaded or preloadplaying is set. When the video
        /// is Playing and the audio is not, the audio jumps to the video position and starts; in
        /// any other video state the audio is paused unless it already is. It is also called with
        /// null arguments from MediaElement_OnMediaFailed.
        /// </summary>
        private void MediaElement_OnCurrentStateChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (AudioElement.Source != null || preloadplaying)
                {
                    if (MediaElement.CurrentState == Windows.UI.Xaml.Media.MediaElementState.Playing)
                    {
                        if (AudioElement.CurrentState != Windows.UI.Xaml.Media.MediaElementState.Playing)
                        {
                            try
                            {
                                // A failed seek is ignored and the audio still starts from
                                // wherever it is.
                                AudioElement.Position = MediaElement.Position;
                            }
                            catch (Exception)
                            {
                            }

                            AudioElement.Play();
                        }
                    }
                    if (MediaElement.CurrentState != Windows.UI.Xaml.Media.MediaElementState.Playing)
                        if (AudioElement.CurrentState != Windows.UI.Xaml.Media.MediaElementState.Paused)
                        {
                            AudioElement.Pause();
                        }
                }
            }
            catch (Exception)
            {
            }
        }




        private void Quality_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
            // The numeric quality code is read from the Tag of the tapped Grid's first child Grid;
            // a non-numeric Tag makes int.Parse throw.
            var quality = int.Parse(((Grid)((Grid)sender).Children.First()).Tag.ToString());

            // A stream matches when its VideoQuality value equals the code or, for streams with
            // NotAvailable quality, when its Itag equals it.
            var uri = _urllist.FirstOrDefault(x => (short)x.VideoQuality == quality || (x.VideoQuality == YouTubeQuality.NotAvailable && x.Itag == quality));
            if (uri != null)
            {
                ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
                // The saved setting is the stream's position in qualities, not the code itself,
                // and it is written only when KeepVideoQuality is on.
                int index = qualities.ToList().IndexOf((short)uri.VideoQuality);
                if (localSettings.Values.ContainsKey("KeepVideoQuality") && (bool)localSettings.Values["KeepVideoQuality"])
                {
                    ApplicationData.Current.LocalSettings.Values["VideoQuality"] = index;
                }


                // StartupPosition is set before Source so the new stream resumes where the old one
                // was instead of restarting.
                _lastPosition = MediaElement.Position;
                MediaElement.StartupPosition = _lastPosition;
                MediaElement.Source = uri.Uri;
                _currentQuality = uri.VideoQuality;
                // Streams that carry sound clear the separate audio. Video-only streams use
                // _bestaudio, and if that is null AudioElement keeps whatever source it already
                // had.
                if (uri.HasAudio)
                {
                    AudioElement.Source = null;
                }
                else
                {
                    if (_bestaudio != null)
                    {
                        AudioElement.Source = _bestaudio.Uri;
                    }
                }

                // Each child must be a Grid whose first child is a tagged Grid. The chosen quality
                // is drawn at full opacity and the others at 0.5; codes with no matching stream
                // are collapsed.
                foreach (UIElement child in QualityStackPanel.Children)
                {
                    Grid qualityGrid = (Grid)((Grid)child).Children.First();
                    var innerQuality = int.Parse(qualityGrid.Tag.ToString());
                    child.Opacity = (quality == innerQuality) ? 1 : 0.5;

                    var count = _urllist.Count(x => (short)x.VideoQuality == innerQuality || (x.VideoQuality == YouTubeQuality.NotAvailable && x.Itag == innerQuality));
                    if (count > 0)
                    {
                        child.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        child.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }




        private void Order_OnClick(object sender, RoutedEventArgs e)
        {
            // Called with null arguments, which is fine because CommentsOrderBy_OnTapped never
            // reads them.
            CommentsOrderBy_OnTapped(null, null);
        }

        /// <summary>
        /// Reports the end to analytics, then either replays after Utils.RunDelay with 1f when
        /// repeat is on, or opens the next queue entry. With five queued videos, ending index 2
        /// opens Queues[3]; ending index 4, or a video not in the queue (index -1), opens nothing.
        /// </summary>
        private void MediaElement_OnMediaEnded(object sender, Microsoft.PlayerFramework.MediaPlayerActionEventArgs e)
        {
            EasyTracker.GetTracker().SendEvent("Video", "Ended", "True", 1L);
            ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
            if (localSettings.Values.ContainsKey("repeatone")
&& (bool)localSettings.Values["repeatone"])
            {
                Utils.RunDelay(1f, () => MediaElement.Play());
            }
            else
            {
                var index = Queues.FindIndex(x => x.Id == _video.Id);
                if (index >= 0 && index < Queues.Count - 1)
                    Open(Queues[index + 1]);
            }
        }

        private void Html_OnLoaded(object sender, RoutedEventArgs e)
        {
            var control = (FixedHtmlTextBlock)sender;
            // Replaces the generator for "a" elements with MyLinkGenerator coloured by
            // PhoneAccentBrush; this runs again on every Loaded.
            control.Generators["a"] = new MyLinkGenerator()
            {
                Foreground = (Brush)Application.Current.Resources["PhoneAccentBrush"],
            };

        }



        private async void MediaElement_OnMediaStarted(object sender, RoutedEventArgs e)
        {
            try
            {

                BottomControlGrid.Opacity = 1;
                BottomControlGrid.Visibility = Visibility.Visible;
                SeekInfoGrid.Visibility = Visibility.Collapsed;
                ReloadStateControl();
                // Times use h:mm:ss, so three minutes seven seconds shows as 0:03:07.
                this.PositionTextBlock.Text = this.MediaElement.Position.ToString(@"h\:mm\:ss", CultureInfo.CurrentCulture);
                this.DurationTextBlock.Text = this.MediaElement.Duration.ToString(@"h\:mm\:ss", CultureInfo.CurrentCulture);

                Focus(FocusState.Programmatic);
            }
            catch (Exception g)
            {
            }



        }

        private void IconPrevious_OnHolding(object sender, HoldingRoutedEventArgs e)
        {
            // Acting only on the Started state gives one navigation per hold instead of another on
            // completion or cancel.
            if (e.HoldingState == Windows.UI.Input.HoldingState.Started)
            {
                MainPage.StaticMainFrame.Navigate(typeof(PlaylistDetailsPage), "NOWPLAYING");
            }
        }

        private void Media_OnDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            MediaElement.IsFullScreen = !MediaElement.IsFullScreen;
        }


        private void MediaPlayer_OnBufferingProgressChanged(object sender, RoutedEventArgs e)
        {

            _countHideControl = 2;
            // The 0 to 1 fraction becomes a truncated percentage: 0.997 shows "99%", and the
            // overlay is hidden only at exactly 100.
            var progress = MediaElement.BufferingProgress * 100;
            int percent = (int)progress;
            if (percent == 100)
            {
                SeekInfoGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                SeekInfoGrid.Visibility = Visibility.Visible;
                SeekTextBlock.Text = percent + "%";
            }
        }

        private void AutoRotationTapped(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
            _countHideControl = 3;
            // Flips the stored AutoRotation flag, starts or stops OrientationTimer to match, and
            // dims the button to 0.5 while rotation is off.
            bool set = GetAutoRotation();
            set = !set;
            ApplicationData.Current.LocalSettings.Values["AutoRotation"] = set;
            if (set)
            {
                OrientationTimer.Start();
                AutoRotationButton.Opacity = 1;
            }
            else
            {
                OrientationTimer.Stop();
                AutoRotationButton.Opacity = .5;
            }
        }

        private void MediaPlayer_OnDownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            // The buffered bar is the same fraction of DurationGrid as the download: a 400-pixel
            // track at 0.25 progress gives a 100-pixel bar.
            BufferGrid.Width = DurationGrid.ActualWidth * MediaElement.DownloadProgress;
        }

        private async void MediaElement_OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // A failure with no source set is ignored.
            if (MediaElement.Source == null)
            {
                return;
            }

            _disableNextBack = true;
            // Passing nulls reuses the sync logic, which pauses the separate audio because the
            // video is no longer Playing.
            MediaElement_OnCurrentStateChanged(null, null);
            var state = false;
            // _isLoad is read on the UI dispatcher and copied out through the captured local.
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                state = _isLoad;
            });

            // The Refresh button is added only once, detected by its Label, so repeated failures
            // do not stack buttons.
            if (this.AppBarButtons.Count(x => x.Label == "Refresh") == 0)
            {
                var refresh = new AppBarButton()
                {
                    Name = "RefreshButton", Label = "Refresh", Icon = new SymbolIcon(Symbol.Refresh)
                };
                // A retry reloads the current video; if that throws, the comments spinner is
                // stopped and hidden and the suggested-video list is refreshed instead.
                refresh.Click += async (s, a) =>
                {
                    try
                    {
                        await ReloadForVideo(_video);
                    }
                    catch (Exception)
                    {
                        CommentsProgressRing.IsActive = false;
                        CommentsProgressRing.Visibility = Visibility.Collapsed;
                        await SuggestedVideoItemChanged();
                    }
                };
                AddButton(this.AppBarButtons, refresh);
            }


            // When _isLoad was set, the newest back-stack entry is removed.
            if (state)
            {
                MainPage.StaticMainFrame.BackStack.RemoveAt(
                    MainPage.StaticMainFrame.BackStack.Count - 1);
            }

        }

        public static void Pause()
        {
            _instance?._Pause();
        }

        private void _Pause()
        {
            MediaElement?.Pause();
        }
    }
}
