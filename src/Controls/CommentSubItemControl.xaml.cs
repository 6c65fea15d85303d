/*
 * Shows one reply inside a comment's reply list. Tapping the body toggles its height clamp,
 * tapping the author opens their channel page, and pointer presses are swallowed where this
 * handler is attached.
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
using static PerfectTube.Helpers.YComment;
using PerfectTube.Pages;

namespace PerfectTube.Controls {
    public sealed partial class CommentSubItemControl : UserControl {
        public CommentSubItemControl() {
            InitializeComponent();
        }

        private void CommentSubItemControl_Tapped(object sender, TappedRoutedEventArgs e) {
            // The threshold here is 70 or more. The toggle alternates MaxHeight between 100 and
            // 3000, and any value other than 100 is treated as expanded.
            if (ContentTextBlock.ActualHeight >= 70) {
                if (ContentTextBlock.MaxHeight == 100) {
                    ContentTextBlock.MaxHeight = 3000;
                } else {
                    ContentTextBlock.MaxHeight = 100;
                }
            }
        }

        private void Channel_OnTapped(object sender, TappedRoutedEventArgs e) {
            Comment comment = DataContext as Comment;
            // Navigates the main frame to ChannelPage with the reply's AuthorId as the parameter.
            MainPage.StaticMainFrame.Navigate(typeof (ChannelPage), comment.AuthorId);
        }

        private void CancelTilt_OnPointerPressed(object sender, PointerRoutedEventArgs e) {
            e.Handled = true;
        }
    }
}
