using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.Resources;
using Windows.Data.Xml.Dom;
using Windows.Devices.Enumeration;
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
using Microsoft.Advertising.WinRT.UI;
using PerfectTube.Common;
using PerfectTube.Converter;
using Windows.Devices.Sensors;
using Windows.UI.Input;
using Windows.UI.ViewManagement;
using PerfectTube.Helpers;
using PerfectTube.JSClasses;
using PerfectTube.Plugins;
using PerfectTube.Sources;
using PerfectTube.Pages;
using YoutubeExplode.Models;


namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage : Page
    {
        private async Task ReloadForVideo(Video aVideo)
        {
            if (aVideo == null)
                return;
            _video = await Source.DownloadVidInfo(aVideo);
            if (_video == null)
                return;

            var btn = new AppBarButton
            {
                Label = SecondaryTile.Exists(_video.Id) ? "unpin" : "pin",
                Icon =
                    new SymbolIcon(SecondaryTile.Exists(_video.Id)
                        ? Symbol.UnPin
                        : Symbol.Pin)
            };
            btn.Click += pinButton_Click;
            var appb = (CommandBar) BottomAppBar;
            if (appb != null)
            {
                while (appb.PrimaryCommands.Count > 3)
                    appb.PrimaryCommands.RemoveAt(3);
                appb.PrimaryCommands.Add(btn);
            }

            Task.Factory.StartNew(async () =>
            {
                _subtitles = await _video.Subtitles();
            }).ContinueWith(t =>
            {
                History.Add(_video);
            });
            await LoadData();
        }
        private void ReloadPinButton()
        {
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
                while (appb.PrimaryCommands.Count > 3)
                    appb.PrimaryCommands.RemoveAt(3);
                appb.PrimaryCommands.Add(btn);
            }
        }

        private void HideTransportControlStoryboard_Completed(object sender, object e)
        {
            ButtonsGrid.Visibility = Visibility.Collapsed;
            SeekInfoGrid.Visibility = Visibility.Collapsed;
            BottomControlGrid.Visibility = Visibility.Collapsed;
            SemiTransparentGrid.Visibility = Visibility.Collapsed;
            QualityStackPanel.Visibility = Visibility.Collapsed;

            _showControl = false;
            if (MediaElement.IsFullScreen)
            {
                SeekBarGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void timer_Tick(object sender, object e)
        {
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

            if (MediaElement.IsInteractive)
            {
                MediaElement.IsInteractive = false;
            }
        }

        private void PlayerPage_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            OrientationTimer.Stop();
            AutoRotaleButton.Opacity = 0.5;
            subtitleTimer.Stop();
        }

        private void PlayerPage_Loaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
            if (GetAutoRotale())
            {
                OrientationTimer.Start();
                AutoRotaleButton.Opacity = 1;
            }
            else
            {
                OrientationTimer.Stop();
                AutoRotaleButton.Opacity = 0.5;
            }
            subtitleTimer.Start();
        }

        private void MediaElement_PositionChanged(object sender, RoutedPropertyChangedEventArgs<TimeSpan> e)
        {
            try
            {

                var posPerc = (DurationGrid.ActualWidth * MediaElement.Position.TotalSeconds) /
                              MediaElement.Duration.TotalSeconds;

                if (SeekInfoGrid.Visibility == Visibility.Collapsed || SeekInfoGrid.Opacity == 0)
                    PositionGrid.Width = posPerc;

                PositionTextBlock.Text = FormatTimeSpan(MediaElement.Position);
                DurationTextBlock.Text = FormatTimeSpan(MediaElement.Duration);

                if (_posLineTransform == null)
                    _posLineTransform = PositionLineGrid.RenderTransform as TranslateTransform;
                if (_posLineTransform != null)
                    _posLineTransform.X = posPerc;

                if (AudioElement.Source != null || preloadplaying)
                {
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
            if (MediaElement.IsFullScreen)
                MediaElement.IsFullScreen = false;

            MediaElement.Visibility = Visibility.Visible;
            TopGrid.Visibility = Visibility.Visible;
            WatchTextBlock.Opacity = 0;
            CommentsTextBlock.Opacity = 0;
            SuggestedTextBlock.Opacity = 0;

            InformationGrid.Opacity = 0;
            Pivot.SelectedIndex = 0;
            MainPage.ClosePlayer();
            Utils.RunDelay(0.5, () => { IsShow = false; });
            if (BottomAppBar != null)
                _savedAppBar = BottomAppBar;
            BottomAppBar = null;
        }
        private async Task LoadData()
        {
            IsShow = true;
            MediaElement.Source = new Uri(await _video.Stream());
            MediaElement.InvalidateMeasure();
            MediaElement.Play();
            await Task.WhenAll(LoadSubtitle(), LoadComments(), LoadSuggestions());
        }

        private async Task LoadSubtitle()
        {
            try
            {
                ComboLangSource.Clear();
                if (_subtitles == null || _subtitles.Count == 0)
                    return;

                currentSubtitle = _subtitles[0];
                LoadSubtitleInLanguage(currentSubtitle.Link);
                foreach (var sub in _subtitles)
                {
                    ComboLangSource.Add(new ComboItemViewModel()
                    {
                        value = sub.DisplayName,
                        extraData = sub.Link
                    });
                }
                ComboLang.ItemsSource = ComboLangSource;

               
                ReloadTextFont();
                OrientationTimer.Tick += OrientationTimerOnTick;
            }
            catch
            {
                Debug.WriteLine("---YouTube Subtitle System changed----");
            }
        }
        private void ReloadTextFont()
        {
            var localFolder = ApplicationData.Current.LocalSettings.Values;
            fontsize = (localFolder.ContainsKey("fontsize"))
                ? (int) localFolder["fontsize"]
                : 1;
            var fastfont = (string) ((localFolder.ContainsKey("fontfamily")) ? localFolder["fontfamily"] : null);
            if (fastfont != null)
                SubTextBlock.FontFamily = new FontFamily(fastfont);

            ResetFrame();
        }
        private void ResetFrame()
        {
            var height = MediaElement.ActualHeight;
            var width = MediaElement.ActualWidth;
            var realWidth = MediaElement.AspectRatioHeight;
            var realHeight = MediaElement.AspectRatioWidth;
            if (realWidth == 0 || realHeight == 0)
                return;
            if (height * realHeight > realWidth * width)
                height = realWidth * width / realHeight;
            else
                width = height * realHeight / realWidth;
            var maxrange = (int)(width / 32);
            if (maxrange > 60)
                maxrange = 60;
            if (maxrange < 20)
                maxrange = 20;

            maxrange = (int)(maxrange * (1 + (fontsize - 1) * 0.3));
            SubTextBlock.FontSize = maxrange;
        }
        private async void LoadSubtitleInLanguage(string linkSRT)
        {
            try
            {
                var link = await _video.GetSubtitleURL(linkSRT);
                var req = (HttpWebRequest)WebRequest.Create(link);
                req.UserAgent =
                    "Mozilla/5.0 (Windows Phone 8.1; ARM; Trident/7.0; Touch; rv:11.0; IEMobile/11.0; NOKIA; Lumia 520) like Gecko";
                req.GetResponseAsync().ContinueWith(t =>
                {
                    try
                    {
                        using (var rd = t.Result.GetResponseStream())
                        {
                            using (var reader = new StreamReader(rd,Encoding.UTF8))
                            {
                                var builder = SRTBuilder.Create(reader);
                                if (builder != null)
                                    currentSubtitle = builder.Build(MediaElement);
                            }
                        }
                    }
                    catch
                    {

                    }
                });
            }
            catch
            {
            }
        }
        private void SubtitleTimer_Tick(object sender, object e)
        {
            if (currentSubtitle == null)
            {
                SubTextBlock.Text = "";
                return;
            }
            var text = currentSubtitle.GetTextForTime(MediaElement.Position);
            if (text == null)
                text = "";
            SubTextBlock.Text = StripTagsCharArray(text);
            if (lasttext != text)
            {
                lasttext = text;
            }
        }
        public static string StripTagsCharArray(string source)
        {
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
            if (BottomAppBar == null && _savedAppBar != null)
                BottomAppBar = _savedAppBar;
            IsShow = true;
            WatchTextBlock.Opacity = 1;
            CommentsTextBlock.Opacity = 1;
            SuggestedTextBlock.Opacity = 1;
            InformationGrid.Opacity = 1;
            MainPage.StaticPlayerFrame.Visibility = Visibility.Visible;
            MainPage.ShowPlayerUi();
        }

        private void TopGrid_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            TopGrid.Visibility = Visibility.Collapsed;
            _ShowVideo();
        }


        public static int GetVideoHeight()
        {
            return _instance._GetVideoHeight();
        }

        public int _GetVideoHeight()
        {
            return Math.Min(300, _videoheight);
        }

        public static void Stop()
        {
            _instance._Stop();
        }

        private void _Stop()
        {
            MediaElement.Source = null;
            AudioElement.Source = null;
        }

        private void MediaElement_OnIsFullScreenChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            var tb = StatusBar.GetForCurrentView();
            if (e.NewValue == false)
            {
                DisplayInformation.AutoRotationPreferences = DisplayOrientations.Portrait;
                MediaElementParentGrid.Height = Math.Min(300, _videoheight);
                MediaElementParentGrid.VerticalAlignment = VerticalAlignment.Top;
                MediaElementParentGrid.Margin = new Thickness(0, 60, 0, 60);
                tb.ShowAsync();
                _showTopBar();

                if (BottomAppBar != null)
                    BottomAppBar.Visibility = Visibility.Visible;
                QualityStackPanel.Margin = new Thickness(0, 0, 0, 0);
                SeekBarGrid.Visibility = Visibility.Visible;
                MediaElement.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                if (MediaElement.NaturalVideoHeight>MediaElement.NaturalVideoWidth)
                {
                    DisplayInformation.AutoRotationPreferences = DisplayOrientations.Portrait;
                }
                else
                {
                    var sensor = SimpleOrientationSensor.GetDefault();
                    if (sensor!=null)
                    {
                        var currentOrientation = sensor.GetCurrentOrientation();
                        DisplayInformation.AutoRotationPreferences = currentOrientation == SimpleOrientation.Rotated270DegreesCounterclockwise
                        ? DisplayOrientations.LandscapeFlipped
                        : DisplayOrientations.Landscape;
                    }
                }
                MediaElementParentGrid.Height = double.NaN;
                MediaElementParentGrid.VerticalAlignment = VerticalAlignment.Stretch;
                MediaElementParentGrid.Margin = new Thickness(0, -50, 0, 0);
                tb.HideAsync();
                _hideTopBar();
                if (BottomAppBar != null)
                    BottomAppBar.Visibility = Visibility.Collapsed;
                QualityStackPanel.Margin = new Thickness(0, 50, 0, 0);
                MediaElement.Margin = new Thickness(0, 0, 0, -5);
            }
            MainPage.OnFullScreen(e.NewValue);
        }

        private string FormatTimeSpan(TimeSpan time)
        {
            var ret = time.ToString("mm\\:ss");
            if (time >= TimeSpan.FromHours(1))
                ret = time.ToString("hh\\:mm\\:ss");
            return time >= TimeSpan.Zero ? ret : "-" + ret;
        }

        private async void Pivot_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_comments==null)
                return;
            switch (Pivot.SelectedIndex)
            {
                case 1:
                    try
                    {
                        if (!_isLoadComments)
                            await LoadComments();
                    }
                    catch
                    {
                    }
                    break;
                case 0:
                    if (_loadReady)
                    {
                        ComboLang.SelectedIndex = 0;
                        _loadReady = false;
                    }
                    break;
                default:
                    if (_loaded == 0 && !_loading_suggest)
                        await LoadSuggestions();
                    break;
            }
        }

        private async Task LoadComments()
        {
            if (_isLoadComments)
                return;
            _isLoadComments = true;
            try
            {
                _comments = await YoutubeHelper.LoadComment(_video.Id);
            }
            finally
            {
                CommentsElement_OnDataContextChanged(this, null);
                _loadReady = true;
            }
        }

        private async Task LoadSuggestions()
        {
            try
            {
                _loading_suggest = true;
                _suggests = (await _video.GetAssociatedVideos()).ToList();
            }
            finally
            {
                _loading_suggest = false;
                _loaded = 1;
            }
        }
        private async void CommentsElement_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            try
            {
                if (_comments == null)
                    return;
                if (CommentsElement.ItemsSource == null)
                {
                    CommentsElement.ItemsSource = _comments;
                    CommentsElements.ItemsSource = _comments;
                }

                _isLoadComments = false;
                _commentCount = _comments.Count();

                if (_commentCount == 0)
                    return;

                if (CommentsElement.SelectedItem == null)
                    CommentsElement.SelectedItem = _comments.First();

                if (AvatarMap.ContainsKey(_comments.First().SnippetAuthorDisplayName))
                    return;

                try
                {
                    foreach (var comment in _comments)
                    {
                        try
                        {
                            if (AvatarMap.ContainsKey(comment.SnippetAuthorDisplayName))
                                continue;
                            AvatarMap.Add(comment.SnippetAuthorDisplayName, comment.SnippetAuthorProfileImageUrl);
                        }
                        catch
                        {
                        }
                    }
                    CommentsElement.ItemsSource = _comments;
                    CommentsElements.ItemsSource = _comments;
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        private async void SuggestedVideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (_suggests == null)
            {
                return;
            }
            SuggestedVideoItem.ItemsSource = _suggests;
            await SuggestedVideoItemChanged();
        }

        private void MediaElement_OnIsInteractiveChanged(object sender, RoutedEventArgs e)
        {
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
            if (e != null) e.Handled = true;
            var timespan = DateTime.Now.Subtract(lastTapTimeSpan).TotalSeconds;
            if (timespan < 0.5)
            {
                MediaElement.IsFullScreen = !MediaElement.IsFullScreen;
            }
            else
            {
                lastTapTimeSpan = DateTime.Now;
                _showControl = !_showControl;
                if (_showControl)
                    ShowTransportControlStoryboard.Begin();
                else
                    HideTransportControlStoryboard.Begin();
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
                _countHideControl = 3;
            }
        }

        private void TransportControlGrid_OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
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
            MediaElement.Volume = currentvolume;
            AudioElement.Volume = currentvolume;
            if (MediaElement.IsFullScreen)
            {
                SeekBarGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void MediaElement_OnManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            if (_translateOrientation == 0)
            {
                if (Math.Abs(e.Cumulative.Translation.X) > Math.Abs(e.Cumulative.Translation.Y))
                    _translateOrientation = 1;
                else
                    _translateOrientation = -1;
            }

            if (_translateOrientation == 1)
            {
                var percent = e.Cumulative.Translation.X * 100 / MediaElement.ActualWidth;
                var offset = TimeSpan.FromSeconds(MediaElement.Duration.TotalSeconds * percent / 100);
                _chooseTimeSpan = MediaElement.Position.Add(offset);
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
                _totalDelta += e.Delta.Translation.Y;
                var ratio = _totalDelta / MediaElement.ActualHeight;
                var volume = (currentvolume - ratio) * 100;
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
                if (Math.Abs(MediaElement.Volume - currentvolume) > 0.1)
                {
                    MediaElement.Volume = currentvolume;
                    AudioElement.Volume = currentvolume;
                }
                SeekInfoGrid.Visibility = Visibility.Visible;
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
            _translateOrientation = 0;
            _totalDelta = 0;
            currentvolume = MediaElement.Volume;
        }


        private async void Channel_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            await SearchHelper.TapOnChannel(sender as Button, _video.Title, _video.Author, _video.AuthorId);
        }

        private async void DoCommentButton_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            var accessToken = AccessTokenLockedResource.GetStoredAccessToken();
            if (accessToken == null || String.IsNullOrEmpty(accessToken.Token))
            {
                var resourceLoader = ResourceLoader.GetForCurrentView();
                await new MessageDialog(resourceLoader.GetString("RequireSignin")).ShowAsync();
                return;
            }
            if (_video == null)
                return;
            var comment = await YTApi.AddComment(_video.Id, accessToken, _commentText.Text.Replace("\r\n", "\n"));
            if (comment != null)
            {
                _commentText.Text = "";
                if (_comments != null)
                    _comments.Insert(0, comment);
                CommentsElement_OnDataContextChanged(CommentsElement, null);
            }
        }

        private async void LikeVideo_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            await YoutubeHelper.RateVideo(_video.Id, RatingForVideo.Up);
        }

        private async void DisLikeVideo_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            await YoutubeHelper.RateVideo(_video.Id, RatingForVideo.Down);
        }
    }

}
