// Stand-in for Microsoft.PlayerFramework (Universal.Core): a plain player control that keeps its media, position and state and raises its events; it learns the length from the media's mp4 header and plays in real time.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace Microsoft.PlayerFramework
{
    public enum InteractionType
    {
        All = 3
    }

    public interface IPlugin
    {
        MediaPlayer MediaPlayer { get; set; }
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class MediaPlayerActionEventArgs : RoutedEventArgs
    {
    }

    public delegate void MediaPlayerActionEventHandler(object sender, MediaPlayerActionEventArgs e);

    public class MediaPlayer : Control
    {
        private readonly SynchronizationContext _context;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        private readonly Stopwatch _clock = new Stopwatch();
        private Uri _source;
        private IRandomAccessStream _stream;
        private int _generation;
        private bool _playWhenOpened;
        private bool _started;
        private TimeSpan _position;
        private bool _isFullScreen;
        private bool _isInteractive;
        private MediaElementState _state = MediaElementState.Closed;

        public MediaPlayer()
        {
            _context = SynchronizationContext.Current;
            _timer.Tick += (s, e) =>
            {
                var next = _position + _clock.Elapsed;
                Position = Duration > TimeSpan.Zero && next > Duration ? Duration : next;
            };
        }

        public event RoutedEventHandler CurrentStateChanged;
        public event RoutedEventHandler MediaStarted;
        public event MediaPlayerActionEventHandler MediaEnded;
        public event ExceptionRoutedEventHandler MediaFailed;
        public event RoutedPropertyChangedEventHandler<TimeSpan> PositionChanged;
        public event RoutedPropertyChangedEventHandler<bool> IsFullScreenChanged;
        public event RoutedEventHandler IsInteractiveChanged;
        public event RoutedEventHandler BufferingProgressChanged;
        public event RoutedEventHandler DownloadProgressChanged;

        public Uri Source
        {
            get { return _source; }
            set
            {
                _source = value;
                _stream = null;
                Open(value != null);
            }
        }

        public TimeSpan? StartupPosition { get; set; }

        public TimeSpan Duration { get; private set; }

        public TimeSpan AutoHideInterval { get; set; } = TimeSpan.FromSeconds(3);

        public double Volume { get; set; } = 1;

        public double BufferingProgress { get; private set; }

        public double DownloadProgress { get; private set; }

        public int NaturalVideoWidth { get; set; }

        public int NaturalVideoHeight { get; set; }

        public int AspectRatioWidth
        {
            get { return NaturalVideoWidth > 0 && NaturalVideoHeight > 0 ? NaturalVideoWidth : 16; }
        }

        public int AspectRatioHeight
        {
            get { return NaturalVideoWidth > 0 && NaturalVideoHeight > 0 ? NaturalVideoHeight : 9; }
        }

        public AudioCategory AudioCategory { get; set; }

        public InteractionType InteractiveActivationMode { get; set; } = InteractionType.All;

        public InteractionType InteractiveDeactivationMode { get; set; } = InteractionType.All;

        public bool IsAudioSelectionVisible { get; set; }

        public bool IsFullScreenEnabled { get; set; } = true;

        public bool IsFullScreenVisible { get; set; }

        public bool IsPlayPauseVisible { get; set; } = true;

        public bool IsCaptionSelectionEnabled { get; set; }

        public bool IsZoomEnabled { get; set; }

        public bool IsGoLiveEnabled { get; set; }

        public bool IsInfoEnabled { get; set; }

        public bool IsCaptionSelectionAllowed
        {
            get { return IsCaptionSelectionEnabled && _state != MediaElementState.Closed; }
        }

        public bool IsGoLiveAllowed
        {
            get { return IsGoLiveEnabled && _state != MediaElementState.Closed; }
        }

        public bool IsInfoAllowed
        {
            get { return IsInfoEnabled && _state != MediaElementState.Closed; }
        }

        public bool IsMoreEnabled
        {
            get { return false; }
        }

        public bool AutoLoadPlugins { get; set; } = true;

        public IList<Type> AutoLoadPluginTypes { get; } = new List<Type>();

        public ObservableCollection<IPlugin> Plugins { get; } = new ObservableCollection<IPlugin>();

        public MediaElementState CurrentState
        {
            get { return _state; }
        }

        public TimeSpan Position
        {
            get { return _position; }
            set
            {
                var old = _position;
                _position = value;
                _clock.Restart();
                if (old != value)
                {
                    PositionChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<TimeSpan>(value) { OriginalSource = this });
                }
                if (_state == MediaElementState.Playing && Duration > TimeSpan.Zero && value >= Duration)
                {
                    End();
                }
            }
        }

        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set
            {
                if (_isFullScreen != value)
                {
                    _isFullScreen = value;
                    IsFullScreenChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(value) { OriginalSource = this });
                }
            }
        }

        public bool IsInteractive
        {
            get { return _isInteractive; }
            set
            {
                if (_isInteractive != value)
                {
                    _isInteractive = value;
                    IsInteractiveChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }

        public void SetSource(IRandomAccessStream stream, string mimeType)
        {
            _source = null;
            _stream = stream;
            Open(stream != null);
        }

        public void Play()
        {
            if (_state == MediaElementState.Opening)
            {
                _playWhenOpened = true;
            }
            else if (_source != null || _stream != null)
            {
                if (Duration > TimeSpan.Zero && _position >= Duration)
                {
                    Position = TimeSpan.Zero;
                }
                StartPlaying();
            }
        }

        public void Pause()
        {
            if (_state == MediaElementState.Opening)
            {
                _playWhenOpened = false;
            }
            else if (_state == MediaElementState.Playing || _state == MediaElementState.Buffering)
            {
                SetState(MediaElementState.Paused);
            }
        }

        private void Open(bool hasMedia)
        {
            var generation = ++_generation;
            _started = false;
            _playWhenOpened = true;
            BufferingProgress = 0;
            DownloadProgress = 0;
            Duration = TimeSpan.Zero;
            Position = TimeSpan.Zero;
            if (!hasMedia)
            {
                SetState(MediaElementState.Closed);
                return;
            }
            SetState(MediaElementState.Opening);
            var source = _source;
            var stream = _stream;
            Task.Run(() => CheckAsync(source, stream)).ContinueWith(t => Post(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                if (t.Result.Error != null)
                {
                    SetState(MediaElementState.Closed);
                    MediaFailed?.Invoke(this, new ExceptionRoutedEventArgs { ErrorMessage = t.Result.Error, OriginalSource = this });
                    return;
                }
                Duration = t.Result.Duration;
                if (StartupPosition.HasValue)
                {
                    Position = StartupPosition.Value;
                    StartupPosition = null;
                }
                BufferingProgress = 1;
                DownloadProgress = 1;
                BufferingProgressChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                DownloadProgressChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                if (_playWhenOpened)
                {
                    StartPlaying();
                }
                else
                {
                    SetState(MediaElementState.Paused);
                }
            }));
        }

        private static async Task<(string Error, TimeSpan Duration)> CheckAsync(Uri source, IRandomAccessStream stream)
        {
            var head = new byte[4096];
            if (stream != null)
            {
                var s = stream.AsStreamForRead();
                var read = await s.ReadAtLeastAsync(head, head.Length, false);
                s.Position = 0;
                return (null, MovieDuration(head, read));
            }
            if (source == null || (source.Scheme != Uri.UriSchemeHttp && source.Scheme != Uri.UriSchemeHttps))
            {
                return (null, TimeSpan.Zero);
            }
            try
            {
                using (var client = new HttpClient())
                using (var request = new HttpRequestMessage(HttpMethod.Get, source))
                {
                    request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(0, head.Length - 1);
                    using (var response = await client.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            return ("MF_MEDIA_ENGINE_ERR_SRC_NOT_SUPPORTED : HTTP " + (int)response.StatusCode, TimeSpan.Zero);
                        }
                        head = await response.Content.ReadAsByteArrayAsync();
                        return (null, MovieDuration(head, head.Length));
                    }
                }
            }
            catch (Exception e)
            {
                return ("MF_MEDIA_ENGINE_ERR_NETWORK : " + e.Message, TimeSpan.Zero);
            }
        }

        private static TimeSpan MovieDuration(byte[] head, int length)
        {
            for (var o = 0; o + 40 <= length;)
            {
                var size = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(o));
                var type = Encoding.ASCII.GetString(head, o + 4, 4);
                if (type == "mvhd")
                {
                    var v1 = head[o + 8] == 1;
                    long scale = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(o + (v1 ? 28 : 20)));
                    var units = v1 ? BinaryPrimitives.ReadInt64BigEndian(head.AsSpan(o + 32)) : BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(o + 24));
                    return scale > 0 ? TimeSpan.FromTicks(units * TimeSpan.TicksPerSecond / scale) : TimeSpan.Zero;
                }
                if (size < 8)
                {
                    break;
                }
                o += type == "moov" ? 8 : size;
            }
            return TimeSpan.Zero;
        }

        private void StartPlaying()
        {
            SetState(MediaElementState.Playing);
            if (!_started)
            {
                _started = true;
                var generation = _generation;
                Post(() =>
                {
                    if (generation == _generation)
                    {
                        MediaStarted?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
                    }
                });
            }
        }

        private void End()
        {
            SetState(MediaElementState.Paused);
            var generation = _generation;
            Post(() =>
            {
                if (generation == _generation)
                {
                    MediaEnded?.Invoke(this, new MediaPlayerActionEventArgs { OriginalSource = this });
                }
            });
        }

        private void SetState(MediaElementState state)
        {
            if (_state != state)
            {
                _state = state;
                _clock.Restart();
                if (state == MediaElementState.Playing)
                {
                    _timer.Start();
                }
                else
                {
                    _timer.Stop();
                }
                CurrentStateChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        private void Post(Action action)
        {
            if (_context != null)
            {
                _context.Post(_ => action(), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => action());
            }
        }
    }
}

namespace Microsoft.PlayerFramework.Microsoft_PlayerFramework_Universal_Core_XamlTypeInfo
{
    public sealed class XamlMetaDataProvider : IXamlMetadataProvider
    {
        public IXamlType GetXamlType(Type type)
        {
            return null;
        }

        public IXamlType GetXamlType(string fullName)
        {
            return null;
        }
    }
}
