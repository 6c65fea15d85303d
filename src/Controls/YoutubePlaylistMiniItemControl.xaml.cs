/*
 * Code-behind for a small playlist item view that only loads its markup.
 */
using Windows.UI.Xaml.Controls;

namespace PerfectTube.Controls
{
    public sealed partial class YoutubePlaylistMiniItemControl
    {
        public YoutubePlaylistMiniItemControl()
        {
            InitializeComponent();
        }
    }
}
