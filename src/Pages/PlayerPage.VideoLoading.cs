/*
 * Prepares playback for the current video, either from a cached local file or from stream links
 * fetched from YouTube. For the online path it works out a pixel-based width limit and picks a
 * target quality from a saved setting or from that limit. It then filters the stream list and sets
 * the video source, plus a separate audio source when needed. For a signed-in user it reads the
 * rating and subscription state, then refreshes the like buttons and loads subtitles. _urllist,
 * _bestaudio and _currentQuality are set here as page state.
 */
using GoogleAnalytics;
using Google.Apis.YouTube.v3;
using PerfectTube.BackgroundMusic;
using PerfectTube.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage : Page
    {
        async Task LoadVideo()
        { 
            
            // Clears the previous video's subtitle before LoadSubtitle runs at the end.
            currentSubtitle = null; 
            EasyTracker.GetTracker().SendEvent("Video", "Play", "True", 1);
            
            // A cached file means the video was preloaded, so the preload button is hidden and the
            // remove button is shown instead.
            var file = await GetCache(_video.Id);
            if (file != null)
            {
                preload.Visibility = Visibility.Collapsed;
                removefrompreload.Visibility = Visibility.Visible;
                preloadplaying = true;
                MediaElement.SetSource(await file.OpenAsync(FileAccessMode.Read), file.ContentType);

                try
                {
                    // The audio track is looked up next to the cached video, with ".mp3" appended
                    // to its path; any failure is swallowed and the video plays without it.
                    var audioFile = await StorageFile.GetFileFromPathAsync(file.Path + ".mp3");
                    if (audioFile != null)
                    {
                        AudioElement.SetSource(await audioFile.OpenAsync(FileAccessMode.Read), audioFile.ContentType);
                    }
                }
                catch (Exception) { };
            }
            else
            {
                preload.Visibility = Visibility.Visible;
                removefrompreload.Visibility = Visibility.Collapsed;
                preloadplaying = false;

                Rect window = Window.Current.Bounds;
                // Example: a 1280x720 window at scale 1.5 gives min(1920, 1080) = 1080, so
                // _screenwidth is 2170.
                _screenwidth = 1090 + (int)(Math.Min(
                    window.Width * DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel,
                    window.Height * DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel));

                YouTubeQuality quality;
                if (ApplicationData.Current.LocalSettings.Values.ContainsKey("VideoQuality"))
                {
                    // The stored setting is an index into qualities, not a quality value.
                    quality = (YouTubeQuality)qualities[(int)ApplicationData.Current.LocalSettings.Values["VideoQuality"]];
                }
                else
                {
                    // Without a setting, the highest entry of qualities below _screenwidth is
                    // used, capped at 720.
                    int maxquality = qualities.Where(x => x < _screenwidth).Max(x => x);
                    quality = (YouTubeQuality)Math.Min(maxquality, 720);
                }

                List<YouTubeUri> list = null;
               
                try
                {
                    // Exceptions are swallowed so that an empty or failed result can fall through
                    // to the retry below.
                    var uris = await YouTube.GetUrisAsync(_video.Id, CancellationToken.None);
                    list = uris.ToList();
                }
                catch(Exception) { }

                // if load is not success
                if(list == null || list.Count == 0)
                {
                    try
                    {
                        // This is the retry, made with the extra true argument; if it also throws,
                        // a dialog is shown and list stays null, so no source is set.
                        var uris = await YouTube.GetUrisAsync(_video.Id, CancellationToken.None, true);
                        list = uris.ToList();
                    }
                    catch (Exception)
                    {
                        new MessageDialog(loader.GetString("cannotloadvideo")).ShowAsync();
                    }
                }

                if (list != null && list.Count > 0)
                {
                    // For each quality that has a combined audio-and-video stream, the video-only
                    // streams of that quality are dropped, so the combined one is kept.
                    foreach (YouTubeUri item in list.Where(x => x.HasAudio).ToList())
                    {
                        foreach (YouTubeUri videoOnly in
                            list.Where(x => x.VideoQuality == item.VideoQuality && !x.HasAudio).ToList())
                            list.Remove(videoOnly);
                    }
                    // Video streams are limited to _screenwidth and sorted ascending; the best
                    // audio-only stream is then inserted at index 0.
                    _urllist = list.Where(x => x.HasVideo && (short)x.VideoQuality <= _screenwidth).OrderBy(x => x.VideoQuality).ToList();
                    _bestaudio = list.Where(x => !x.HasVideo).OrderByDescending(x => x.AudioQuality).FirstOrDefault();

                    if (_bestaudio != null)
                    {
                        _urllist.Insert(0, _bestaudio);
                    }

                    foreach(var item in _urllist)
                    {
                        Debug.WriteLine(item.VideoQuality);
                    }

                    // Because the list is ascending, LastOrDefault gives the highest stream at or
                    // below the target; if none qualifies, the first entry is used.
                    var selectedquality = _urllist.Where(x => x.VideoQuality <= quality).LastOrDefault() ?? _urllist.First();
                    _currentQuality = selectedquality.VideoQuality;

                    if (_bestaudio != null)
                    {
                        ApplicationSettingsHelper.SaveSettingsValue("CurrentTrackLink", _bestaudio.Uri.AbsoluteUri);
                    }

                    // A combined stream carries its own audio, so the separate element is cleared;
                    // a video-only stream is paired with the best audio stream.
                    if (selectedquality.HasAudio)
                    {
                        AudioElement.Source = null;
                    }
                    else if (_bestaudio != null)
                    {
                        AudioElement.Source = _bestaudio.Uri;
                    }

                    MediaElement.Source = selectedquality.Uri;

                    foreach (var child in QualityStackPanel.Children)
                    {
                        // Each panel child is a Grid whose first child Grid holds a quality number
                        // in its Tag.
                        Grid innerGrid = (Grid)((Grid)child).Children.First();
                        int innerQuality = int.Parse(innerGrid.Tag.ToString());

                        child.Opacity = ((short)selectedquality.VideoQuality == innerQuality) ? 1 : 0.5;

                        // An option is shown only if _urllist has that quality, or a stream with
                        // NotAvailable quality whose Itag matches.
                        if (_urllist.Where(x => (short)x.VideoQuality == innerQuality || (x.VideoQuality == YouTubeQuality.NotAvailable && x.Itag == innerQuality)).Count() > 0)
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
            
            // Hidden on every path, including when no stream could be loaded.
            ProgressRing.Visibility = Visibility.Collapsed;

            if (App.User.IsLogined)
            {
                var service = await App.User.GetYouTubeService();
                var api = service.Videos.GetRating(_video.Id);
                var response = await api.ExecuteAsync();
                var rating = response.Items.First().Rating;

                _liked = rating == "like";
                _disLiked = rating == "dislike";

                var authorChannelId = _video.AuthorUsername;
                // AuthorUsername may not be a channel ID; in that case YoutubeExplode resolves it
                // to one.
                authorChannelId = !YoutubeExplode.YoutubeClient.ValidateChannelId(authorChannelId)
                    ? await new YoutubeExplode.YoutubeClient().GetChannelIdAsync(authorChannelId)
                    : authorChannelId;
                channelId = authorChannelId;
                    

                _subscribeid = await ApiHelper.CheckChannelSubcribe(channelId);
                // A non-empty subscription id means the user is subscribed.
                _subscribe = !string.IsNullOrEmpty(_subscribeid);
            }

            // Also runs for signed-out users, using whatever flag values are already set.
            ReloadLikeButtons();

            await LoadSubtitle();
        }
    }
}
