/*
 * A compact channel card bound to a YouTube Channel as its data context. Tapping the card opens
 * that channel's page in the main frame, and tapping its subscribe element subscribes the
 * signed-in user to the channel, reporting any failure in a dialog.
 */
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Pages;
using System;
using System.Linq;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.Controls
{
    public sealed partial class ChannelMiniItemControl : UserControl
    {
        public ChannelMiniItemControl()
        {
            InitializeComponent();
        }

        private void ChannelItemControl_Tapped(object sender, TappedRoutedEventArgs e)
        {
            var item = (Channel)DataContext;
            // Navigation happens only when a Channel is bound; the channel id is passed as the
            // page parameter.
            if (item != null)
            {
                MainPage.StaticMainFrame.Navigate(typeof(ChannelPage), item.Id);
            }
        }

        private async void Subscribe_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Marking the tap handled stops it bubbling, so Tapped handlers on parent elements
            // don't also run.
            e.Handled = true;
            var item = (Channel)DataContext;
            try
            {
                var youtubeservice = await App.User.GetYouTubeService();

                var newSubscription = new Subscription();
                newSubscription.Snippet = new SubscriptionSnippet();
                newSubscription.Snippet.ResourceId = new ResourceId();
                newSubscription.Snippet.ResourceId.ChannelId = item.Id;

                // Only the snippet part is sent, and its resource id names the channel. Success
                // returns before the error dialog.
                await youtubeservice.Subscriptions.Insert(newSubscription, "snippet").ExecuteAsync();
                return;
            }
            catch (Exception exp)
            {
                // A message containing "subscriptionDuplicate" means the user is already
                // subscribed, so it returns quietly. Any other failure falls through to the
                // dialog.
                if (exp.Message.Contains("subscriptionDuplicate"))
                {
                    return;
                }
            }
            // This is reached only after a non-duplicate failure and shows the localized error
            // text and title.
            var cd = new MessageDialog(new ResourceLoader().GetString("subscribeerror"), new ResourceLoader().GetString("SUBSCRIBE"));
            await cd.ShowAsync();
        }
    }
}
