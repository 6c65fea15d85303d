/*
 * Shows the signed-in user's playlists in a list view and lets the user delete one. The
 * constructor binds the list view to the observable collection and starts loading without awaiting
 * it. Loading waits until the user's id is known, fetches the channel's playlists through
 * YoutubeClient and appends them, so the view updates as items arrive. Holding or right-tapping an
 * item opens its attached flyout. The remove item asks for confirmation, deletes the playlist
 * through the YouTube Data API, and takes it out of the collection only after that call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.System;
using Windows.UI.Input;
using Windows.UI.Popups;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using PerfectTube.Common;
using PerfectTube.Helpers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using YoutubeExplode;
using YoutubeExplode.Models;

namespace PerfectTube.Pages
{
    public sealed partial class MyPlaylistPage : BasicPage
    {
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();

        /// <summary>
        /// Page token for the next batch; item-triggered loading runs only while this is non-empty.
        /// </summary>
        string _nextPlaylistPageToken;
        /// <summary>
        /// Guards against starting a second item-triggered load while one is still running.
        /// </summary>
        private bool _playlistloading;
        private ObservableCollection<Playlist> playlists = new ObservableCollection<Playlist>(); 
        public MyPlaylistPage()
        {
            InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            // Set before loading starts, so every playlist added later appears in the list.
            PlaylistListView.ItemsSource = playlists;
            LoadData();
        }
        /// <summary>
        /// Gets the <see cref="NavigationHelper"/> associated with this <see cref="Page"/>.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// Gets the view model for this <see cref="Page"/>.
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.  The Parameter
        /// property is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Async void, so callers cannot await it; any failure in loading is swallowed here, and
        /// the progress ring is hidden whether loading succeeded or not.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                await LoadPlaylists();
            }
            catch (Exception)
            {
            }

            PlaylistProgressRing.IsActive = false;
            PlaylistProgressRing.Visibility = Visibility.Collapsed;
        }

        private async Task LoadPlaylists()
        {
            string channelId = App.User.UserId;

            // The user id can arrive after the page is built, so this polls every 100 ms while the
            // user is logged in. If the user logs out first, the id stays null and the method
            // returns without adding anything.
            while (channelId == null && App.User.IsLogined)
            {
                await Task.Delay(100);
                channelId = App.User.UserId;
            }
            if (channelId == null)
                return;

            foreach (var i in await new YoutubeClient().GetPlaylistsForChannel(channelId))
                playlists.Add(i);
        }

        /// <summary>
        /// Runs as list items get their data. A further load starts only when the item being bound
        /// is the last playlist, no load is running and a page token is present.
        /// </summary>
        private async void PlaylistItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (!_playlistloading && !string.IsNullOrEmpty(_nextPlaylistPageToken))
            {
                if (playlists.Any() && playlists.Last() == args.NewValue)
                {
                    _playlistloading = true;
                    await LoadPlaylists();
                    _playlistloading = false;
                }
            }
        }

        private void Playlist_Holding(object sender, HoldingRoutedEventArgs e)
        {
            // Holding raises events for several states; reacting only to Started opens the flyout
            // once per hold.
            if (e.HoldingState != HoldingState.Started)
                return;
            FrameworkElement senderElement = sender as FrameworkElement;
            if (senderElement == null)
                return;

            // Marking the event handled stops it from routing on to parent elements.
            e.Handled = true;
            FlyoutBase.ShowAttachedFlyout(senderElement);
        }

        private void Playlist_RightTap(object sender, RightTappedRoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            if (senderElement == null)
                return;

            e.Handled = true;
            FlyoutBase.ShowAttachedFlyout(senderElement);
        }

        private void RemoveFlyoutItem_OnClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            if (senderElement != null)
            {
                // The flyout item inherits the playlist as its data context from the list item it
                // belongs to.
                var item = senderElement.DataContext as Playlist;
                if (item != null)
                {
                    MessageDialog dialog = new MessageDialog("Are you sure you want to remove this playlist", "REMOVE");

                    dialog.Commands.Add(new UICommand("OK", async command =>
                    {
                        try
                        {
                            // The remote delete runs first, so a failed call leaves the local list
                            // unchanged and reports the error in a second dialog instead.
                            YouTubeService service = await App.User.GetYouTubeService();

                            var playlistDelete = service.Playlists.Delete(item.Id);
                            await playlistDelete.ExecuteAsync();

                            this.playlists.Remove(item);
                        }
                        catch (Exception)
                        {
                            await new MessageDialog("Could not remove this playlist. Try again later.", "REMOVE").ShowAsync();
                        }
                    }));
                    // Cancel does nothing; the dialog closes and the playlist stays.
                    dialog.Commands.Add(new UICommand("Cancel", (command) => { }));
                    // Not awaited, so the click handler returns while the dialog is still open;
                    // the chosen command's callback does the work.
                    dialog.ShowAsync();
                }
            }
        }

        private void TextLoaded(object sender, RoutedEventArgs e)
        {
            // Sets the header text from the "PLAYLIST/Text" resource string, converted to upper
            // case.
            var resourceLoader = new Windows.ApplicationModel.Resources.ResourceLoader();

            ((TextBlock)sender).Text = resourceLoader.GetString("PLAYLIST/Text").ToUpper();
        }
    }
}
