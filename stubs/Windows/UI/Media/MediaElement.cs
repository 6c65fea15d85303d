// Stand-in for Windows.UI.Xaml.Controls.MediaElement (WinRT): a player that keeps its source, position and state.
using System;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public class MediaElement : FrameworkElement
    {
        private Uri _source;
        private IRandomAccessStream _stream;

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

        public TimeSpan Position { get; set; }

        public bool AutoPlay { get; set; } = true;

        public bool IsMuted { get; set; }

        public double Volume { get; set; } = 0.5;

        public MediaElementState CurrentState { get; private set; } = MediaElementState.Closed;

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
