/*
 * Routes taps on a playlist item to navigation through MainPage's shared static frame: tapping the
 * item opens the playlist details page with the playlist id, and tapping the channel part opens
 * the channel page with its channel id.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using PerfectTube.Pages;
using YoutubeExplode.Models;
using Windows.UI.Popups;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace PerfectTube.Controls
{
    public sealed partial class YoutubePlaylistItemControl : UserControl
    {
        public YoutubePlaylistItemControl()
        {
            InitializeComponent();
        }

        private void YoutubeItemControl_Tapped(object sender, TappedRoutedEventArgs e)
        {

            // A null or non-Playlist DataContext makes the tap do nothing.
            if (DataContext is Playlist)
            {
                var playlist = (Playlist)DataContext;
                // The title goes through a static member, since only the id is passed as the
                // navigation parameter.
                PlaylistDetailsPage.Title = playlist.Title;
                MainPage.StaticMainFrame.Navigate(typeof(PlaylistDetailsPage), playlist.Id);
            }

        }

        private void Channel_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Marking the event handled stops the routed tap from bubbling to an enclosing Tapped
            // handler, such as the item's own.
            e.Handled = true;
            if (DataContext is Playlist)
            {
                var playlist = (Playlist)DataContext;
                MainPage.StaticMainFrame.Navigate(typeof(ChannelPage), playlist.ChannelId);
            }
        }
    }
}
