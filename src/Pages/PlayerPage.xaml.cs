/*
 * Runs a video player page that exists as one shared instance, reached through a static field, so
 * static calls such as Open, ShowVideo, GoMini, Stop and GetVideoHeight act on the most recently
 * constructed page. Open adds a video to the queue, saves the queue as a setting, reloads the page
 * for that video and then reveals the player, while GoMini shrinks it back and stashes the app
 * bar. Three dispatcher timers, started on Loaded and stopped on Unloaded, count down the hiding
 * of transport controls, refresh subtitle text and switch fullscreen from the orientation sensor.
 * Touch drags on the transport area seek when horizontal and change volume when vertical, and a
 * separate audio element is pulled back to the video position when it drifts. Local settings
 * decide repeat, auto-rotation, starting in fullscreen and the subtitle font.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.System;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.StartScreen;
using HtmlAgilityPack;
using Microsoft.PlayerFramework;
using Windows.Networking.BackgroundTransfer;
using Microsoft.Advertising.WinRT.UI;
using PerfectTube.Common;
using Windows.Devices.Sensors;
using Windows.UI.Input;
using Windows.UI.ViewManagement;
using PerfectTube.Helpers;
using PerfectTube.Pages;
using YoutubeExplode;
using YoutubeExplode.Models;


namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage : Page
    {
        /// <summary>
        /// Last page built by the constructor; every static forwarding member dereferences it, so
        /// those calls need a page to exist first.
        /// </summary>
        private static PlayerPage _instance;
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private readonly ResourceLoader loader = new ResourceLoader();
        /// <summary>
        /// Ticks once a second to count down _countHideControl and to reset the player's
        /// interactive flag.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Polls every 200 ms so the subtitle text follows the playback position.
        /// </summary>
        private readonly DispatcherTimer subtitleTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        /// <summary>
        /// Checks the orientation sensor once a second while auto-rotation is on.
        /// </summary>
        private readonly DispatcherTimer OrientationTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private readonly ObservableCollection<ComboItemViewModel> ComboLangSource = new ObservableCollection<ComboItemViewModel>();
        private readonly ObservableCollection<YComment.Comment> comments = new ObservableCollection<YComment.Comment>();
        private readonly ObservableCollection<Video> videos = new ObservableCollection<Video>();
        private readonly IList<AppBarButton> AppBarButtons = new List<AppBarButton>();
        private readonly int[] qualities = { 240, 360, 480, 720, 1080, 144, 0, 4 };
        private Video _video;
        private YComment yComment;
        private List<Models.Subtitle> _subtitles;
        private Models.Subtitle currentSubtitle;
        private List<YouTubeUri> _urllist;
        private YouTubeUri _bestaudio;
        private YouTubeQuality _currentQuality;
        /// <summary>
        /// _chooseTimeSpan is the seek target previewed during a horizontal drag; it is only
        /// applied when the manipulation completes.
        /// </summary>
        private TimeSpan _lastPosition, _chooseTimeSpan;
        private TranslateTransform _posLineTransform;
        private AppBar _savedAppBar;
        private ScrollViewer _scrollViewer;
        private DateTime lastTapTime, _lastDateTime;
        private string lasttext, _subscribeid, channelId, _nextRelatedPageToken;
        /// <summary>
        /// _countHideControl holds timer ticks left before controls hide, with 0 meaning no hide is
        /// pending; fontsize is the subtitle size level, 1 by default; _translateOrientation is 0
        /// until a drag direction is chosen, then 1 for horizontal and -1 for vertical.
        /// </summary>
        private int _countHideControl, fontsize = 1, _videoheight, _translateOrientation, _loaded, _screenwidth;
        /// <summary>
        /// currentvolume is kept between 0 and 1 and is shared by the video and audio elements.
        /// </summary>
        private double _totalDelta, _lastOffset, currentvolume = 1;
        private bool _showControl, preloadplaying, _liked, _disLiked, _subscribe, _bottomShow, _isLoad, _disableNextBack;
        private bool _loading, _loadcomment, _loadsuggest, _loading_suggest;

        public static bool IsShow { get; set; }

        public static bool WaitForPause { get; set; }

        public PlayerPage()
        {
            // Required cache mode keeps this instance across navigations, so _instance stays the
            // page that is shown.
            InitializeComponent();
            _instance = this;
            NavigationCacheMode = NavigationCacheMode.Required;
            navigationHelper = new NavigationHelper(this);
            navigationHelper.LoadState += NavigationHelper_LoadState;
            navigationHelper.SaveState += NavigationHelper_SaveState;
            timer.Tick += timer_Tick;
            subtitleTimer.Tick += SubtitleTimer_Tick;
            OrientationTimer.Tick += OrientationTimerOnTick;
            CommentsListView.ItemsSource = comments;
            SuggestedVideoItem.ItemsSource = videos;
            // Video area height at 16:9; for a width of 400 this gives 225, and it is recomputed
            // whenever the page resizes.
            _videoheight = (int)(Window.Current.Bounds.Width * 9 / 16);
            SizeChanged += (sender, e) => _videoheight = (int)(ActualWidth * 9 / 16);
        }

        public static async Task Open(Video video)
        {
            // A null video is ignored before any queue or navigation work.
            if (video == null)
                return;
            // The lines after this dereference _instance, so they rely on this navigation having
            // run the constructor.
            if (_instance == null)
                MainPage.StaticPlayerFrame.Navigate(typeof(PlayerPage));
            // Queue entries are matched by Id, so opening the same video twice does not add a
            // duplicate.
            if (!Queues.Any(x => x.Id == video.Id))
                Queues.Add(video);
            await SettingsUtils.SaveSetting("nowplayinglist", Queues);
            try
            {
                await _instance.ReloadForVideo(video);
            }
            catch (Exception)
            {
                new MessageDialog(_instance.loader.GetString("cannotloadvideo")).ShowAsync();
            }
            ShowVideo();
        }

        private bool GetAutoRotation()
        {
            // A missing key means auto-rotation is off; a stored value must be a bool for the cast
            // to work.
            var settings = ApplicationData.Current.LocalSettings.Values;
            return settings.ContainsKey("AutoRotation") && (bool)settings["AutoRotation"];
        }

        private void OrientationTimerOnTick(object sender, object e)
        {
            var sensor = SimpleOrientationSensor.GetDefault();
            // With no sensor or with auto-rotation off the tick does nothing.
            if (sensor == null || !GetAutoRotation())
                return;
            var orientation = sensor.GetCurrentOrientation();
            // Either of the two sideways rotations counts as landscape and maps to fullscreen.
            var landscape = orientation == SimpleOrientation.Rotated90DegreesCounterclockwise || orientation == SimpleOrientation.Rotated270DegreesCounterclockwise;
            // Writes only on a change, so fullscreen change handling is not run again every
            // second.
            if (landscape != MediaElement.IsFullScreen)
                MediaElement.IsFullScreen = landscape;
        }

        private async void pinButton_Click(object sender, RoutedEventArgs e)
        {
            // The tile is keyed by video id, so a second click removes the tile the first one
            // created; the "video:" argument is what the tile passes back on launch.
            if (SecondaryTile.Exists(_video.Id))
                await new SecondaryTile(_video.Id).RequestDeleteAsync();
            else
                await new SecondaryTile(_video.Id, _video.Title, "video:" + _video.Id, new Uri("ms-appx:///Assets/Logo.png"), TileSize.Square150x150).RequestCreateAsync();
            // The button is rebuilt so its label and icon show the new pin state.
            ReloadPinButton();
        }

        private void ReloadStateControl()
        {
            IconPlay.setPlay(MediaElement.CurrentState == MediaElementState.Playing);
            IconFull.SetFull(MediaElement.IsFullScreen);
            var localSettings = ApplicationData.Current.LocalSettings.Values;
            IconRepeat.setRepeat(localSettings.ContainsKey("repeatone") && (bool)localSettings["repeatone"]);
        }

        private void AddButton(IList<AppBarButton> buttons, AppBarButton button)
        {
            // The button is always recorded; when the page is in mini mode BottomAppBar is null,
            // so it goes onto the saved bar instead.
            buttons.Add(button);
            var appb = (BottomAppBar ?? _savedAppBar) as CommandBar;
            if (appb != null)
                appb.SecondaryCommands.Add(button);
        }

        private async Task SuggestedVideoItemChanged()
        {
            SuggestedProgressRing.IsActive = false;
            SuggestedProgressRing.Visibility = Visibility.Collapsed;
        }

        private async void SuggestedVideoItem_OnItemClick(object sender, ItemClickEventArgs e)
        {
            var video = e.ClickedItem as Video;
            if (video != null)
                await Open(video);
        }

        private void ComboLang_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // extraData is either a subtitle link or "off", and is passed on as it stands.
            var item = ComboLang.SelectedItem as ComboItemViewModel;
            if (item != null)
                LoadSubtitleInLanguage(item.extraData);
        }

        private void Preload_OnClick(object sender, RoutedEventArgs e)
        {
            PreloadVideo();
        }

        private void DownloadProgress(DownloadOperation operation)
        {
            // Percent is computed in whole numbers with the multiply first: 2,500,000 of
            // 10,000,000 bytes gives 25%; an unknown or zero total shows empty text.
            var total = operation.Progress.TotalBytesToReceive;
            PreloadTextBlock.Text = total > 0 ? (operation.Progress.BytesReceived * 100 / total) + "%" : "";
        }

        private async void RefreshComments_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a loaded comment source nothing is reloaded, and any error from the
                // reload is swallowed.
                if (yComment != null)
                    await yComment.ReloadComment();
            }
            catch (Exception) { }
        }

        private async Task AddVideoToPlaylist(string playlistId, string title)
        {
            // A user who is not logged in is sent to the login page and nothing is inserted.
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }
            try
            {
                var youtubeService = await App.User.GetYouTubeService();
                // The playlist item carries only a snippet naming the playlist and the current
                // video id, and is inserted with the "snippet" part.
                Google.Apis.YouTube.v3.Data.PlaylistItem playlistItem = new Google.Apis.YouTube.v3.Data.PlaylistItem();
                playlistItem.Snippet = new Google.Apis.YouTube.v3.Data.PlaylistItemSnippet();
                playlistItem.Snippet.PlaylistId = playlistId;
                playlistItem.Snippet.ResourceId = new Google.Apis.YouTube.v3.Data.ResourceId();
                playlistItem.Snippet.ResourceId.Kind = "youtube#video";
                playlistItem.Snippet.ResourceId.VideoId = _video.Id;
                await youtubeService.PlaylistItems.Insert( playlistItem, "snippet").ExecuteAsync();

                // title is used only in the confirmation text.
                MessageDialog messageDialog = new MessageDialog(string.Format(loader.GetString("VideoAdded"), title), loader.GetString("ADDED"));
                messageDialog.Commands.Add(new UICommand(loader.GetString("OK")));
                messageDialog.ShowAsync();
            }
            catch (Exception)
            {
                // Any failure, from getting the service or from the insert, ends in the same error
                // dialog.
                new MessageDialog(loader.GetString("playlisterror")).ShowAsync();
            }
        }
        private void ReloadPinButton()
        {
            // Label and icon both come from whether a tile for this video already exists.
            var btn = new AppBarButton
            {
                Label = SecondaryTile.Exists(_video.Id) ? "unpin" : "pin",
                Icon =
                    new SymbolIcon(SecondaryTile.Exists(_video.Id)
                        ? Symbol.UnPin
                        : Symbol.Pin)
            };
            btn.Click += pinButton_Click;
            var appb = (CommandBar)BottomAppBar;
            if (appb != null)
            {
                // The first three primary commands are kept and anything after them is removed, so
                // repeated calls replace the pin button rather than stack it: with 5 commands, two
                // removals leave 3, then the new button makes 4.
                while (appb.PrimaryCommands.Count > 3)
                    appb.PrimaryCommands.RemoveAt(3);
                appb.PrimaryCommands.Add(btn);
            }
        }

        private void HideTransportControlStoryboard_Completed(object sender, object e)
        {
            // Collapses the controls once the hide animation ends, so they stop taking taps.
            ButtonsGrid.Visibility = Visibility.Collapsed;
            SeekInfoGrid.Visibility = Visibility.Collapsed;
            BottomControlGrid.Visibility = Visibility.Collapsed;
            SemiTransparentGrid.Visibility = Visibility.Collapsed;
            QualityStackPanel.Visibility = Visibility.Collapsed;

            _showControl = false;
            // The seek bar stays visible in windowed mode and is hidden only in fullscreen.
            if (MediaElement.IsFullScreen)
            {
                SeekBarGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void timer_Tick(object sender, object e)
        {
            // A tap sets the count to 3, so the controls hide on the third tick, about three
            // seconds later; a count of 0 leaves them alone.
            if (_countHideControl > 0)
            {
                _countHideControl--;
                if (_countHideControl == 0)
                {
                    HideTransportControlStoryboard.Begin();
                    if (MediaElement.IsFullScreen)
                    {
                        _hideTopBar();
                    }
                    _showControl = false;
                }
            }

            // The player's own interactive state is switched off each second, leaving this page's
            // countdown in charge of showing and hiding controls.
            if (MediaElement.IsInteractive)
            {
                MediaElement.IsInteractive = false;
            }
        }

        private void PlayerPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping all timers keeps them from touching the page while it is unloaded.
            timer.Stop();
            OrientationTimer.Stop();
            AutoRotationButton.Opacity = 0.5;
            subtitleTimer.Stop();
        }

        private void PlayerPage_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
            // The auto-rotation button is dimmed to 0.5 when the setting is off and shown fully
            // when it is on.
            if (GetAutoRotation())
            {
                OrientationTimer.Start();
                AutoRotationButton.Opacity = 1;
            }
            else
            {
                OrientationTimer.Stop();
                AutoRotationButton.Opacity = 0.5;
            }
            subtitleTimer.Start();
        }

        private void MediaElement_PositionChanged(object sender, RoutedPropertyChangedEventArgs<TimeSpan> e)
        {
            try
            {

                // Bar width in proportion to progress: a 300-wide bar at 60 s of 240 s gives 75.
                var positionX = (DurationGrid.ActualWidth * MediaElement.Position.TotalSeconds) /
                              MediaElement.Duration.TotalSeconds;

                // While a drag shows the seek preview, the bar keeps the previewed width instead
                // of the live position.
                if (SeekInfoGrid.Visibility == Visibility.Collapsed || SeekInfoGrid.Opacity == 0)
                    PositionGrid.Width = positionX;

                PositionTextBlock.Text = FormatTimeSpan(MediaElement.Position);
                DurationTextBlock.Text = FormatTimeSpan(MediaElement.Duration);

                if (_posLineTransform == null)
                    _posLineTransform = PositionLineGrid.RenderTransform as TranslateTransform;
                if (_posLineTransform != null)
                    _posLineTransform.X = positionX;

                // Runs when a separate audio stream is playing or a preloaded file is in use.
                if (AudioElement.Source != null || preloadplaying)
                {
                    // Drift over half a second while playing snaps the audio to the video
                    // position; smaller drift is left alone to avoid constant seeking.
                    if (Math.Abs(MediaElement.Position.TotalSeconds - AudioElement.Position.TotalSeconds) > 0.5 && MediaElement.CurrentState == MediaElementState.Playing)
                    {
                        AudioElement.Position = MediaElement.Position;
                    }
                }
            }
            catch
            {
            }
        }

        public static void GoMini()
        {
            _instance._GoMini();
        }

        private void _GoMini()
        {
            // Fullscreen is left first so the mini layout applies to the windowed player.
            if (MediaElement.IsFullScreen)
                MediaElement.IsFullScreen = false;

            MediaElement.Visibility = Visibility.Visible;
            // TopGrid becomes visible as the tap target that restores the full player through
            // TopGrid_OnTapped.
            TopGrid.Visibility = Visibility.Visible;
            WatchTextBlock.Opacity = 0;
            CommentsTextBlock.Opacity = 0;
            SuggestedTextBlock.Opacity = 0;

            InformationGrid.Opacity = 0;
            Pivot.SelectedIndex = 0;
            MainPage.ClosePlayer();
            // IsShow turns false half a second later rather than at once.
            Utils.RunDelay(0.5, () => { IsShow = false; });
            // The bar is stashed so _ShowVideo can put it back; AddButton also adds buttons to
            // this saved bar.
            if (BottomAppBar != null)
                _savedAppBar = BottomAppBar;
            BottomAppBar = null;
        }
        private async Task LoadData()
        {
            IsShow = true;
            // Playback starts only after LoadVideo completes.
            await LoadVideo();
            MediaElement.InvalidateMeasure();
            MediaElement.Play();
            // WaitForPause is used once: it is cleared and the video is paused right after Play.
            if (WaitForPause)
            {
                WaitForPause = false;
                MediaElement.Pause();
            }
            var settings = ApplicationData.Current.LocalSettings.Values;
            // The StartFullScreen setting must hold a bool when present; a missing key leaves the
            // windowed layout.
            if (settings.ContainsKey("StartFullScreen") && (bool)settings["StartFullScreen"])
                MediaElement.IsFullScreen = true;
        }

        private async Task LoadSubtitle()
        {
            try
            {
                // Old languages are cleared first, so with no captions the combo box ends up
                // empty.
                ComboLangSource.Clear();
                await LoadCloseCaptions();
                if (_subtitles == null || _subtitles.Count == 0)
                    return;

                // The "off" entry sits at index 0, so index 1 is the first real track.
                ComboLangSource.Add(new ComboItemViewModel() { value = "off", extraData = "off" });
                foreach (var sub in _subtitles)
                {
                    ComboLangSource.Add(new ComboItemViewModel()
                    {
                        value = sub.ToString().Trim(),
                        extraData = sub.Link
                    });
                }
                ComboLang.ItemsSource = ComboLangSource;
                // Going through -1 raises a selection change even when index 1 was already
                // selected, so the first track is loaded every time.
                ComboLang.SelectedIndex = -1;
                ComboLang.SelectedIndex = 1;

               
                ReloadTextFont();
            }
            catch
            {
                // Any error while building the language list is only logged.
                Debug.WriteLine("---YouTube Subtitle System changed----");
            }
        }
        private void ReloadTextFont()
        {
            var settings = ApplicationData.Current.LocalSettings.Values;
            // A stored value must be an int; missing means level 1, the base size.
            fontsize = (settings.ContainsKey("fontsize"))
                ? (int) settings["fontsize"]
                : 1;
            var fontFamily = (string) ((settings.ContainsKey("fontfamily")) ? settings["fontfamily"] : null);
            // Without a saved family the subtitle font is left unchanged.
            if (fontFamily != null)
                SubTextBlock.FontFamily = new FontFamily(fontFamily);

            ResetFrame();
        }
        private void ResetFrame()
        {
            var height = MediaElement.ActualHeight;
            var width = MediaElement.ActualWidth;
            var realHeight = MediaElement.AspectRatioHeight;
            var realWidth = MediaElement.AspectRatioWidth;
            // With no aspect ratio known yet the font size is left unchanged.
            if (realHeight == 0 || realWidth == 0)
                return;
            // Fits the video inside the element: for 400 by 300 at 16:9, 300*16 exceeds 9*400, so
            // height becomes 9*400/16 = 225 and width stays 400.
            if (height * realWidth > realHeight * width)
                height = realHeight * width / realWidth;
            else
                width = height * realWidth / realHeight;
            // Base size is width divided by 32, clamped to 20..60: a width of 400 gives 12, raised
            // to 20.
            var subtitleSize = (int)(width / 32);
            if (subtitleSize > 60)
                subtitleSize = 60;
            if (subtitleSize < 20)
                subtitleSize = 20;

            // Each level above 1 adds 30%: level 2 turns 20 into 26, level 3 into 32.
            subtitleSize = (int)(subtitleSize * (1 + (fontsize - 1) * 0.3));
            SubTextBlock.FontSize = subtitleSize;
        }
        private void SubtitleTimer_Tick(object sender, object e)
        {
            // With no subtitle selected the text is cleared each tick.
            if (currentSubtitle == null)
            {
                SubTextBlock.Text = "";
                return;
            }
            var text = currentSubtitle.GetTextForTime(MediaElement.Position);
            // A time with no cue gives null, which is shown as empty text.
            if (text == null)
                text = "";
            SubTextBlock.Text = StripTagsCharArray(text);
            if (lasttext != text)
            {
                lasttext = text;
            }
        }
        /// <summary>
        /// Removes everything from each '&lt;' to the next '&gt;', both included:
        /// "&lt;i&gt;Hi&lt;/i&gt; there" becomes "Hi there".
        /// </summary>
        public static string StripTagsCharArray(string source)
        {
            // Output is never longer than the input, so an array of the input's length is enough.
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                // A '>' is dropped even outside a tag, and a '<' with no closing '>' drops the
                // rest of the string.
                if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }
            }
            return new string(array, 0, arrayIndex);
        }
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }
        public static bool IsPlayingVideo
        {
            get
            {
                // Reads the shown page's flag, so a page must exist.
                return _instance._IsPlayingVideo;
            }
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {

        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        public static void ShowVideo()
        {
            _instance._ShowVideo();
        }
        private void _ShowVideo()
        {
            // Puts back the bar stashed by _GoMini when the page was minimized.
            if (BottomAppBar == null && _savedAppBar != null)
                BottomAppBar = _savedAppBar;
            IsShow = true;
            WatchTextBlock.Opacity = 1;
            CommentsTextBlock.Opacity = 1;
            SuggestedTextBlock.Opacity = 1;
            InformationGrid.Opacity = 1;
            // Makes the player frame visible and lets MainPage show the player UI.
            MainPage.StaticPlayerFrame.Visibility = Visibility.Visible;
            MainPage.ShowPlayerUi();
        }

        private void TopGrid_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // The restore target is hidden again once the full player is shown.
            TopGrid.Visibility = Visibility.Collapsed;
            _ShowVideo();
        }


        public static int GetVideoHeight()
        {
            return _instance._GetVideoHeight();
        }

        public int _GetVideoHeight()
        {
            // Caps the height at 300: a width of 600 gives 337, so 300 is returned.
            return Math.Min(300, _videoheight);
        }

        public static void Stop()
        {
            _instance._Stop();
        }

        private void _Stop()
        {
            // Clearing both sources stops video and separate audio together.
            MediaElement.Source = null;
            AudioElement.Source = null;
        }

        private void MediaElement_OnIsFullScreenChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            var statusBar = StatusBar.GetForCurrentView();
            // Leaving fullscreen locks portrait, restores the capped height with 60 margins, and
            // shows the status bar, top bar, app bar and seek bar.
            if (e.NewValue == false)
            {
                DisplayInformation.AutoRotationPreferences = DisplayOrientations.Portrait;
                MediaElementParentGrid.Height = Math.Min(300, _videoheight);
                MediaElementParentGrid.VerticalAlignment = VerticalAlignment.Top;
                MediaElementParentGrid.Margin = new Thickness(0, 60, 0, 60);
                statusBar.ShowAsync();
                _showTopBar();

                if (BottomAppBar != null)
                    BottomAppBar.Visibility = Visibility.Visible;
                QualityStackPanel.Margin = new Thickness(0, 0, 0, 0);
                SeekBarGrid.Visibility = Visibility.Visible;
                MediaElement.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                // A video taller than wide stays portrait in fullscreen.
                if (MediaElement.NaturalVideoHeight>MediaElement.NaturalVideoWidth)
                {
                    DisplayInformation.AutoRotationPreferences = DisplayOrientations.Portrait;
                }
                else
                {
                    var sensor = SimpleOrientationSensor.GetDefault();
                    // Without a sensor the rotation preference is left as it was; with one, a 270
                    // degree counterclockwise rotation picks flipped landscape.
                    if (sensor!=null)
                    {
                        var currentOrientation = sensor.GetCurrentOrientation();
                        DisplayInformation.AutoRotationPreferences = currentOrientation == SimpleOrientation.Rotated270DegreesCounterclockwise
                        ? DisplayOrientations.LandscapeFlipped
                        : DisplayOrientations.Landscape;
                    }
                }
                // NaN height lets the grid stretch to fill the page; the -50 top margin lets the
                // video reach the top edge.
                MediaElementParentGrid.Height = double.NaN;
                MediaElementParentGrid.VerticalAlignment = VerticalAlignment.Stretch;
                MediaElementParentGrid.Margin = new Thickness(0, -50, 0, 0);
                statusBar.HideAsync();
                _hideTopBar();
                if (BottomAppBar != null)
                    BottomAppBar.Visibility = Visibility.Collapsed;
                QualityStackPanel.Margin = new Thickness(0, 50, 0, 0);
                MediaElement.Margin = new Thickness(0, 0, 0, -5);
            }
            // MainPage is told about every change, entering or leaving.
            MainPage.OnFullScreen(e.NewValue);
        }

        private string FormatTimeSpan(TimeSpan time)
        {
            // 75 seconds gives "01:15" and 3725 seconds gives "01:02:05"; hh holds only the hours
            // part, so whole days are not shown.
            var ret = time.ToString("mm\\:ss");
            if (time >= TimeSpan.FromHours(1))
                ret = time.ToString("hh\\:mm\\:ss");
            // Custom TimeSpan formats leave out the sign, so a negative value gets "-" added by
            // hand.
            return time >= TimeSpan.Zero ? ret : "-" + ret;
        }

        private async Task LoadSuggestions()
        {
            try
            {
                _loading_suggest = true;
                // When related videos are not loaded, the full video is fetched and replaces
                // _video.
                if (_video.RelatedVideos == null)
                    _video = await new YoutubeClient().GetVideoAsync(_video.Id);
                foreach (var relatedvideo in _video.RelatedVideos)
                {
                    // Related videos already in the list, matched by Id, are skipped.
                    if (!videos.Any(x => x.Id == relatedvideo.Id))
                        videos.Add(relatedvideo);
                }
            }
            finally
            {
                _loading_suggest = false;
                _loaded = 1;
                await SuggestedVideoItemChanged();
            }
        }
        private async void SuggestedVideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            // Assigned again because a new data context can replace the list source.
            SuggestedVideoItem.ItemsSource = videos;
            await SuggestedVideoItemChanged();
        }

        private void MediaElement_OnIsInteractiveChanged(object sender, RoutedEventArgs e)
        {
            // The storyboards follow the player's interactive state; the top bar is switched only
            // in fullscreen.
            if (!MediaElement.IsInteractive)
            {
                HideTransportControlStoryboard.Begin();
            }
            else
            {
                ShowTransportControlStoryboard.Begin();
            }
            if (MediaElement.IsFullScreen)
            {
                if (!MediaElement.IsInteractive)
                {
                    _hideTopBar();
                }
                else
                {
                    _showTopBar();
                }
            }
        }
        private void _showTopBar()
        {
            MainPage.ShowTopMenu();
        }

        private void _hideTopBar()
        {
            MainPage.HideTopMenu();
        }
        private void TextBlock_SelectionChanged(object sender, RoutedEventArgs e)
        {
           

        }

        private void TransportControlGrid_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Marking the tap handled keeps it from reaching elements below.
            if (e != null) e.Handled = true;
            var sinceLastTap = DateTime.Now.Subtract(lastTapTime).TotalSeconds;
            // A second tap within half a second toggles fullscreen instead of the controls.
            if (sinceLastTap < 0.5)
            {
                MediaElement.IsFullScreen = !MediaElement.IsFullScreen;
            }
            else
            {
                lastTapTime = DateTime.Now;
                _showControl = !_showControl;
                if (_showControl)
                    ShowTransportControlStoryboard.Begin();
                else
                    HideTransportControlStoryboard.Begin();
                // Showing controls also dims next or previous to 0.5 when the current video is the
                // last or first item in the queue, compared by reference.
                if (_showControl)
                {
                    ButtonsGrid.Visibility = Visibility.Visible;
                    SeekInfoGrid.Visibility = Visibility.Collapsed;
                    BottomControlGrid.Visibility = Visibility.Visible;
                    SemiTransparentGrid.Visibility = Visibility.Visible;
                    QualityStackPanel.Visibility = Visibility.Visible;
                    IconNext.Opacity = (Queues.LastOrDefault() == _video) ? 0.5 : 1;
                    IconPrevious.Opacity = (Queues.FirstOrDefault() == _video) ? 0.5 : 1;
                }
                IconPlay.setPlay(MediaElement.CurrentState == MediaElementState.Playing);
                IconFull.SetFull(MediaElement.IsFullScreen);
                var localSettings = ApplicationData.Current.LocalSettings.Values;
                var repeat = localSettings.ContainsKey("repeatone") && (bool)localSettings["repeatone"];
                IconRepeat.setRepeat(repeat);
                // Restarts the three-tick hide countdown.
                _countHideControl = 3;
            }
        }

        private void TransportControlGrid_OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            // A seek is applied only when a horizontal drag showed the seek preview.
            if (SeekInfoGrid.Visibility == Visibility.Visible && _translateOrientation == 1)
            {
                try
                {
                    MediaElement.Position = _chooseTimeSpan;
                    ButtonsGrid.Visibility = Visibility.Collapsed;
                    SeekInfoGrid.Visibility = Visibility.Collapsed;
                    BottomControlGrid.Visibility = Visibility.Collapsed;
                    SemiTransparentGrid.Visibility = Visibility.Collapsed;

                    _showControl = false;
                }
                catch
                {
                }
            }
            // Volume is applied here as well because during a drag it is only written on changes
            // over 0.1.
            MediaElement.Volume = currentvolume;
            AudioElement.Volume = currentvolume;
            if (MediaElement.IsFullScreen)
            {
                SeekBarGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void MediaElement_OnManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            // Direction is chosen on the first delta of a drag and kept until the next drag
            // starts.
            if (_translateOrientation == 0)
            {
                if (Math.Abs(e.Cumulative.Translation.X) > Math.Abs(e.Cumulative.Translation.Y))
                    _translateOrientation = 1;
                else
                    _translateOrientation = -1;
            }

            if (_translateOrientation == 1)
            {
                // The full width stands for the full duration: dragging 100 on a 400-wide player
                // is 25%, so a 200 s video moves 50 s from the current position.
                var percent = e.Cumulative.Translation.X * 100 / MediaElement.ActualWidth;
                var offset = TimeSpan.FromSeconds(MediaElement.Duration.TotalSeconds * percent / 100);
                _chooseTimeSpan = MediaElement.Position.Add(offset);
                // The target is clamped: below zero it becomes zero, past the end it becomes 5 s
                // before the end.
                if (_chooseTimeSpan < TimeSpan.Zero)
                    _chooseTimeSpan = TimeSpan.Zero;
                if (_chooseTimeSpan > MediaElement.Duration)
                    _chooseTimeSpan = MediaElement.Duration.Add(TimeSpan.FromSeconds(-5));

                SeekTextBlock.Text = FormatTimeSpan(_chooseTimeSpan);
                PositionGrid.Width = DurationGrid.ActualWidth * _chooseTimeSpan.TotalSeconds /
                                     MediaElement.Duration.TotalSeconds;
                SeekInfoGrid.Visibility = Visibility.Visible;
                ButtonsGrid.Visibility = Visibility.Collapsed;
                BottomControlGrid.Visibility = Visibility.Visible;
                SemiTransparentGrid.Visibility = Visibility.Visible;
                TransportControlGrid.Opacity = 1;
                _countHideControl = 3;
                if (MediaElement.IsFullScreen)
                {
                    SeekBarGrid.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // _totalDelta is reset at the end of each call, so only this event's vertical
                // movement counts; moving down lowers volume.
                _totalDelta += e.Delta.Translation.Y;
                // Example: a 30 downward move on a 300-high player gives 0.1, so volume 1 becomes
                // 90%.
                var ratio = _totalDelta / MediaElement.ActualHeight;
                var volume = (currentvolume - ratio) * 100;
                // The result is clamped to 0..100.
                if (volume > 100)
                {
                    volume = 100;
                    _totalDelta = 0;
                }
                if (volume < 0)
                {
                    volume = 0;
                    _totalDelta = 0;
                }
                currentvolume = volume / 100;
                // The elements are updated only for changes over 0.1; the completed handler
                // applies the final value.
                if (Math.Abs(MediaElement.Volume - currentvolume) > 0.1)
                {
                    MediaElement.Volume = currentvolume;
                    AudioElement.Volume = currentvolume;
                }
                SeekInfoGrid.Visibility = Visibility.Visible;
                // The volume readout hides after two ticks, sooner than the three used after
                // seeking.
                _countHideControl = 2;
                SeekTextBlock.Text = "🔊" + (int)volume + "%";
                SemiTransparentGrid.Visibility = Visibility.Visible;
                SemiTransparentGrid.Opacity = 0.5;
                TransportControlGrid.Opacity = 1;
                _totalDelta = 0;
            }
        }

        private void TransportControlGrid_OnManipulationStarted(object sender, ManipulationStartedRoutedEventArgs e)
        {
            // Each drag starts with no direction and takes the element's current volume as its
            // base.
            _translateOrientation = 0;
            _totalDelta = 0;
            currentvolume = MediaElement.Volume;
        }


        private async void Channel_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            GotoChannel();
        }

        private async void DoCommentButton_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            SendComment(sender, null);
        }

        private async void LikeVideo_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            Like(sender, e);
        }

        private async void DisLikeVideo_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            Dislike(sender, e);
        }
    }

    /// <summary>
    /// Entry for the subtitle language combo box: value is the shown text and extraData is the
    /// subtitle link or "off".
    /// </summary>
    public class ComboItemViewModel
    {
        public string value { get; set; }
        public string extraData { get; set; }

        public override string ToString()
        {
            // The combo box shows value as the item's text.
            return value;
        }
    }
}
