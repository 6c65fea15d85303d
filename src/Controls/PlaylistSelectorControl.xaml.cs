/*
 * Shows the signed-in user's YouTube playlists inside a full-screen dialog and returns the one
 * picked. SelectPlaylistAsync builds the dialog around a new instance, and its constructor starts
 * the first page fetch. Further pages load as item templates bind to the last playlist, using the
 * stored page token and the _loading guard. Creating a playlist swaps the list for an entry panel
 * and puts the result at the top. Cancel clears the selection so the caller gets null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Google.Apis.YouTube.v3.Data;
using System.Collections.ObjectModel;

namespace PerfectTube.Controls
{
    public sealed partial class PlaylistSelectorControl
    {
        /// <summary>
        /// Bound as the list's item source, so adding or inserting here updates the view directly.
        /// </summary>
        private ObservableCollection<Playlist> _playlists;
        /// <summary>
        /// Token for the next page of results; empty or null means no further page is requested.
        /// </summary>
        private string _nextPageToken;
        /// <summary>
        /// Guards against starting a second page request while one is still in flight.
        /// </summary>
        private bool _loading;

        public PlaylistSelectorControl()
        {
            InitializeComponent();
            _playlists = new ObservableCollection<Playlist>();
            MainListView.ItemsSource = _playlists;
            Loaded += PlaylistSelectorControl_Loaded;
            Unloaded += PlaylistSelectorControl_Unloaded;
            // Not awaited, so the constructor returns at once and items appear as the request
            // completes.
            LoadData();
        }

        private void PlaylistSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            var frame = Window.Current.Content as Frame;
            if(frame != null)
                LayoutRootGrid.MaxHeight = frame.ActualHeight - 150;
        }

        private void PlaylistSelectorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the loaded playlists once the control leaves the visual tree.
            _playlists.Clear();
            _playlists = null;
        }

        /// <summary>
        /// Appends one page of the user's own playlists and hides the progress ring whether or not
        /// the request succeeds.
        /// </summary>
        private async Task LoadData()
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(Pages.LoginPage));
                return;
            }

            try
            {
                var playlistsListRequest = (await App.User.GetYouTubeService()).Playlists.List("snippet");
                playlistsListRequest.Mine = true;

                // On the first call no token is set, so the first page is requested.
                if (!string.IsNullOrEmpty(_nextPageToken))
                    playlistsListRequest.PageToken = _nextPageToken;

                var response = await playlistsListRequest.ExecuteAsync();

                // Saved before the items are added; it is null on the last page, which stops
                // further paging.
                _nextPageToken = response.NextPageToken;
                foreach (var playlist in response.Items)
                    _playlists.Add(playlist);
            }
            catch (Exception)
            {
                var dialog = new Windows.UI.Popups.MessageDialog("Error while loading playlists, try again later", "PLAYLISTS");
                dialog.Commands.Add(new Windows.UI.Popups.UICommand("OK"));
                // Not awaited; the ring is hidden right after the message is shown.
                dialog.ShowAsync();
            }

            ProgressRing.IsActive = false;
            ProgressRing.Visibility = Visibility.Collapsed;
        }

        private Playlist GetData()
        {
            // Null when nothing is selected, including after Cancel.
            return (Playlist) MainListView.SelectedItem;
        }

        public static async Task<Playlist> SelectPlaylistAsync()
        {
            var resources = new ResourceLoader();
            var dialog = new ContentDialog
            {
                Style = (Windows.UI.Xaml.Style) Application.Current.Resources["FullScreenContentDialogStyle"],

                Content = new PlaylistSelectorControl(),
                Title = resources.GetString("Chooseaplaylist"),
                PrimaryButtonText = resources.GetString("OK"),
                SecondaryButtonText = resources.GetString("Cancel")
            };

            var playlistselector = ((PlaylistSelectorControl)dialog.Content);
            // OK only closes the dialog, leaving the current selection as the result.
            dialog.PrimaryButtonClick += (sender, args) => dialog.Hide();
            dialog.SecondaryButtonClick += (sender, args) =>
            {
                playlistselector.Cancel();
                dialog.Hide();
            };

            await dialog.ShowAsync();
            // Read after the dialog closes, so it holds the final selection or null.
            return playlistselector.GetData();
        }

        private void Cancel()
        {
            MainListView.SelectedItem = null; // Set result to null
        }

        private void CreatePlaylist_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            NewPlaylistPanel.Visibility = Visibility.Visible;
            MainListView.Visibility = Visibility.Collapsed;
        }

        private async void DoCreateButton_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            var title = TitleTextBox.Text.Trim();
            // A whitespace-only title trims to empty and is ignored.
            if(title.Length == 0)
                return;

            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(Pages.LoginPage));
                return;
            }

            try
            {
                var youtubeService = await App.User.GetYouTubeService();
                var playlist = new Playlist();

                playlist.Snippet = new PlaylistSnippet();
                playlist.Snippet.Title = title;

                playlist.Status = new PlaylistStatus();
                // IsChecked is nullable, so an unset box counts as public.
                playlist.Status.PrivacyStatus = PrivateBox.IsChecked == true ? "private" : "public";

                var newPlaylist = await youtubeService.Playlists.Insert(playlist, "snippet,status").ExecuteAsync();
                // Placed first so the new playlist is visible at the top without reloading.
                _playlists.Insert(0, newPlaylist);

                TitleTextBox.Text = "";
                PrivateBox.IsChecked = false;

                NewPlaylistPanel.Visibility = Visibility.Collapsed;
                MainListView.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
                var dialog = new Windows.UI.Popups.MessageDialog("Error while creating playlist, try again later", "CREATE PLAYLIST");
                dialog.Commands.Add(new Windows.UI.Popups.UICommand("OK"));
                dialog.ShowAsync();
            }
        }

        private async void PlaylistItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if(_loading || string.IsNullOrEmpty(_nextPageToken))
                return;

            // Fires the next page load when a template binds to the last loaded playlist. For
            // example, with 5 items loaded, binding the fifth one triggers the request.
            if(_playlists.Any() && (object)_playlists.Last() == args.NewValue)
            {
                _loading = true;

                await LoadData();

                _loading = false;
            }
        }
    }
}
