using Windows.UI.Xaml.Controls;

namespace PerfectTube.Paths
{
    /// <summary>
    /// Shows one of two text labels for an on/off player state.
    /// </summary>
    public class PlayerIcon : UserControl
    {
        private readonly TextBlock _glyph = new TextBlock();
        private readonly string _on;
        private readonly string _off;

        protected PlayerIcon(string on, string off)
        {
            _on = on;
            _off = off;
            Content = _glyph;
            // Every icon starts in its off state; PlayIcon, for example, first shows "play".
            SetState(false);
        }

        protected void SetState(bool value)
        {
            _glyph.Text = value ? _on : _off;
        }
    }

    public sealed class PlayIcon : PlayerIcon
    {
        public PlayIcon() : base("pause", "play")
        {
        }

        public void setPlay(bool playing)
        {
            SetState(playing);
        }
    }

    public sealed class FullIcon : PlayerIcon
    {
        public FullIcon() : base("exit full screen", "full screen")
        {
        }

        public void SetFull(bool full)
        {
            SetState(full);
        }
    }

    public sealed class RepeatIcon : PlayerIcon
    {
        public RepeatIcon() : base("repeat one", "repeat off")
        {
        }

        public void setRepeat(bool repeat)
        {
            SetState(repeat);
            // Off also dims to half opacity. The constructor does not set opacity, so a new
            // RepeatIcon stays fully opaque until this is first called.
            Opacity = repeat ? 1 : 0.5;
        }
    }

    public sealed class LikeIcon : PlayerIcon
    {
        public LikeIcon() : base("liked", "like")
        {
        }

        public void SetLike(bool liked)
        {
            SetState(liked);
        }
    }

    public sealed class DislikeIcon : PlayerIcon
    {
        public DislikeIcon() : base("disliked", "dislike")
        {
        }

        public void SetDisLike(bool disliked)
        {
            SetState(disliked);
        }
    }
}
