// Stand-in for Windows.UI.Xaml.Controls.MediaElement (WinRT): a player that keeps its source and state; its position moves in real time while it plays.
using System;
using System.Diagnostics;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public class MediaElement : FrameworkElement
    {
        private Uri _source;
        private IRandomAccessStream _stream;
        private readonly Stopwatch _clock = new Stopwatch();
        private TimeSpan _position;
        private MediaElementState _state = MediaElementState.Closed;

        public Uri Source
        {
            get { return _source; }
            set
            {
                _source = value;
                _stream = null;
                Open();
            }
        }

        public TimeSpan Position
        {
            get { return _position + _clock.Elapsed; }
            set
            {
                _position = value;
                if (_clock.IsRunning)
                {
                    _clock.Restart();
                }
                else
                {
                    _clock.Reset();
                }
            }
        }

        public bool AutoPlay { get; set; } = true;

        public bool IsMuted { get; set; }

        public double Volume { get; set; } = 0.5;

        public MediaElementState CurrentState
        {
            get { return _state; }
            private set
            {
                _position += _clock.Elapsed;
                _clock.Reset();
                _state = value;
                if (value == MediaElementState.Playing)
                {
                    _clock.Start();
                }
            }
        }

        public void SetSource(IRandomAccessStream stream, string mimeType)
        {
            _source = null;
            _stream = stream;
            Open();
        }

        public void Play()
        {
            if (_source != null || _stream != null)
            {
                CurrentState = MediaElementState.Playing;
            }
        }

        public void Pause()
        {
            if (CurrentState == MediaElementState.Playing)
            {
                CurrentState = MediaElementState.Paused;
            }
        }

        private void Open()
        {
            Position = TimeSpan.Zero;
            var opened = _source != null || _stream != null;
            CurrentState = !opened ? MediaElementState.Closed : AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
        }
    }
}
