/*
 * Shows the videos of one YouTube playlist, or the player's now-playing queue, in a list and lets
 * a signed-in user remove entries. OnNavigatedTo picks the mode from the navigation parameter:
 * "NOWPLAYING" copies PlayerPage.Queues, and any other parameter is taken as a playlist id for
 * LoadData. LoadData fills the list through YoutubeExplode, then, for a signed-in user and any
 * playlist except their uploads, pages through the YouTube Data API to record each entry's
 * playlist item id in IDs. Holding an item opens its flyout, and the remove handler there needs
 * either the uploads playlist or an entry in IDs. The static Title and CurrentPlaylistVideos
 * fields share state with other pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.UI.Input;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Google.Apis.Requests;
using Google.Apis.YouTube.v3;
using PerfectTube.Common;
using PerfectTube.Controls;
using PerfectTube.Helpers;
using PerfectTube.Models;
using Playlist = YoutubeExplode.Models.Playlist;
using Video = YoutubeExplode.Models.Video;

namespace PerfectTube.Pages
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class PlaylistDetailsPage : BasicPage
    {
        private readonly NavigationHelper navigationHelper;

        /// <summary>
        /// Playlist id from the navigation parameter. It is only assigned while null, so a later
        /// OnNavigatedTo on the same instance does not reload the data.
        /// </summary>
        private string _id;
        
        /// <summary>
        /// Points other code at this page's list. The constructor sets it, and now-playing mode
        /// sets it to null.
        /// </summary>
        public static ObservableCollection<Video> CurrentPlaylistVideos;

        /// <summary>
        /// One-shot header text that another page can set before navigating here. The constructor
        /// reads it and resets it.
        /// </summary>
        public static string Title;

        ObservableDictionary defaultViewModel = new ObservableDictionary();

        private ObservableCollection<Video> videos = new ObservableCollection<Video>();
        
       /// <summary>
       /// Maps each Video instance to its playlist item id, which PlaylistItems.Delete needs. Keys
       /// are instances, so two copies of the same video get separate entries.
       /// </summary>
       readonly Dictionary<Video, string> IDs = new Dictionary<Video, string>();

        /// <summary>
        /// Read only by VideoItem_OnDataContextChanged, where an empty value blocks loading more.
        /// </summary>
        private string _nextPageToken;

        /// <summary>
        /// Set while a load started from VideoItem_OnDataContextChanged runs, so items bound
        /// meanwhile don't start a second load.
        /// </summary>
        private bool _loading;

        public PlaylistDetailsPage()
        {
            this.InitializeComponent();

            if (!String.IsNullOrEmpty(Title))
            {
                HeaderTextBlock.Text = Title.ToUpper();
                // Cleared so the next page instance doesn't show this title again.
                Title = "";
            }

          
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            MainListView.ItemsSource = videos;

            // Shares this same collection, so additions and removals here are visible through the
            // static field.
            CurrentPlaylistVideos = videos;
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

        /// <summary>
        /// Populates the page with content passed during navigation.  Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        /// <param name="sender">
        /// The source of the event; typically <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">Event data that provides both the navigation parameter passed to
        /// <see cref="Frame.Navigate(Type, Object)"/> when this page was initially requested and
        /// a dictionary of state preserved by this page during an earlier
        /// session.  The state will be null the first time a page is visited.</param>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
            if (e.PageState != null)
            {
                // Restores the header written by NavigationHelper_SaveState. The cast expects the
                // "title" key to be present whenever a state dictionary exists.
                HeaderTextBlock.Text = (string) e.PageState["title"];
            }
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            e.PageState["title"] = HeaderTextBlock.Text;
        }

        #region NavigationHelper registration

        /// <summary>
        /// The methods provided in this section are simply used to allow
        /// NavigationHelper to respond to the page's navigation methods.
        /// <para>
        /// Page specific logic should be placed in event handlers for the  
        /// <see cref="NavigationHelper.LoadState"/>
        /// and <see cref="NavigationHelper.SaveState"/>.
        /// The navigation parameter is available in the LoadState method 
        /// in addition to page state preserved during an earlier session.
        /// </para>
        /// </summary>
        /// <param name="e">Provides data for navigation methods and event
        /// handlers that cannot cancel the navigation request.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            // The parameter is compared as a string, so only the exact text "NOWPLAYING" selects
            // queue mode.
            if (e.Parameter != null && e.Parameter.ToString() == "NOWPLAYING")
            {
                ResourceLoader loader = new ResourceLoader();
                HeaderTextBlock.Text = loader.GetString("nowplaying");
                CurrentPlaylistVideos = null;

                // Inserting at index 0 reverses the order: a queue A, B, C is listed as C, B, A.
                foreach (Video video in PlayerPage.Queues)
                    videos.Insert(0, video);

                ProgressRing.IsActive = false;
                ProgressRing.Visibility = Visibility.Collapsed;

                // The clear command is added only when there is something to clear.
                if (videos.Count > 0)
                {
                    CommandBar CommandBar = new CommandBar { Opacity = 0.9, ClosedDisplayMode = AppBarClosedDisplayMode.Minimal };

                    AppBarButton deleteAppBarButton = new AppBarButton
                    {
                        Label = "clear"
                    };

                    deleteAppBarButton.Click += btnClear_Click;

                    CommandBar.SecondaryCommands.Add(deleteAppBarButton);

                    base.BottomAppBar = CommandBar;
                }

            }
            else
            {

                if (_id == null)
                {
                    // The cast expects a string id. Any other non-null parameter type throws here.
                    _id = (string)e.Parameter;

                    if (App.User.IsLogined)
                    {
                        if (App.User.UploadsPlaylistId == _id)
                        {
                            CommandBar CommandBar = new CommandBar();


                            AppBarButton uploadAppBarButton = new AppBarButton
                            {
                                Label = "upload",
                                Icon = new SymbolIcon(Symbol.Upload)
                            };

                            // The upload command is offered only on the signed-in user's own
                            // uploads playlist.
                            uploadAppBarButton.Click += (sender, args) => MainPage.StaticMainFrame.Navigate(typeof (UploadPage));

                            CommandBar.PrimaryCommands.Add(uploadAppBarButton);

                            base.BottomAppBar = CommandBar;
                        }
                    }

                    // Not awaited. LoadData catches its own exceptions and reports them in a
                    // dialog.
                    LoadData();
                }
            }
        }

        void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Empties the player queue, the visible list and the saved "nowplayinglist" setting,
            // so the cleared queue isn't restored later.
            PlayerPage.Queues.Clear();
            videos.Clear();
            SettingsUtils.RemoveKey("nowplayinglist");
        }

        private async Task LoadData()
        {
            try
            {
                var playlist = await new YoutubeExplode.YoutubeClient().GetPlaylistAsync(_id);

                foreach (var video in playlist.Videos)
                {
                    videos.Add(video);
                }

                // Skipped for the uploads playlist because removal there deletes the video by its
                // own id and needs no playlist item id.
                if (App.User.IsLogined && _id != App.User.UploadsPlaylistId)
                {
                    var request = (await App.User.GetYouTubeService()).PlaylistItems.List("snippet");
                    request.PlaylistId = _id;
                    // Asks for 50 items per page. The do-while loop follows NextPageToken until
                    // the API returns none.
                    request.MaxResults = 50;
                    do
                    {
                        var response = await request.ExecuteAsync();
                        foreach (var item in response.Items)
                        {
                            // Matches each API item to the first list entry with the same video id
                            // that isn't mapped yet. If video X appears twice with items p1 and
                            // p2, p1 maps the first X and p2 the second. Items with no match are
                            // ignored.
                            var video = videos.FirstOrDefault(x => x.Id == item.Snippet.ResourceId.VideoId && !IDs.ContainsKey(x));
                            if (video != null)
                                IDs[video] = item.Id;
                        }
                        request.PageToken = response.NextPageToken;
                    } while (request.PageToken != null);
                }

                ProgressRing.IsActive = false;
                ProgressRing.Visibility = Visibility.Collapsed;

                // The header changes only after a successful load. On failure the previous text
                // stays.
                HeaderTextBlock.Text = playlist.Title.ToUpper();
            }
            catch (Exception)
            {
                ProgressRing.IsActive = false;
                ProgressRing.Visibility = Visibility.Collapsed;
                // The dialog is shown without awaiting it.
                new MessageDialog(new ResourceLoader().GetString("loaderror")).ShowAsync();
            }
        }

        private void VideoItem_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            PlayerPage.Open((Video)((FrameworkElement)sender).DataContext);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Loads more when the last video in the list gets bound to an item, which happens as
        /// scrolling reaches the end.
        /// </summary>
        private async void VideoItem_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (!_loading && !string.IsNullOrEmpty(_nextPageToken))
            {
                // Compares by reference with the item being bound.
                if (videos.Any() && videos.Last() == args.NewValue)
                {
                    _loading = true;
        
                    await LoadData();

                    // Reset after the load completes, including after a failure, because LoadData
                    // catches its own exceptions.
                    _loading = false;
                }
            }
        }

        private void RemoveFlyoutItem_OnClick(object sender, RoutedEventArgs e)
        {
            // Both remove paths call the authenticated API, so they do nothing for signed-out
            // users.
            if (!App.User.IsLogined)
                return;

            FrameworkElement button = sender as FrameworkElement;

            if (button != null)
            {
                Video item = button.DataContext as Video;

                if (item == null)
                    return;

                ResourceLoader loader = new ResourceLoader();

                // On the uploads playlist, removing means deleting the uploaded video itself after
                // the user confirms.
                if (_id == App.User.UploadsPlaylistId)
                {
                    MessageDialog message = new MessageDialog(loader.GetString("removeVideoConfirm"), loader.GetString("REMOVE"));
                    message.Commands.Add(new UICommand(loader.GetString("OK"),
                        async delegate
                        {
                            try
                            {
                                var requestVideo = (await App.User.GetYouTubeService()).Videos.Delete(item.Id);

                                await requestVideo.ExecuteAsync();

                                // The item leaves the list only after the API call succeeds. A
                                // failure keeps it and shows an error.
                                this.videos.Remove(item);
                            }
                            catch (Exception)
                            {
                                MessageDialog m = new MessageDialog(loader.GetString("removeVideoError"),
                                    loader.GetString("REMOVE"));
                                m.Commands.Add(new UICommand(loader.GetString("OK")));
                                m.ShowAsync();
                            }

                        }));

                    message.Commands.Add(new UICommand(loader.GetString("Cancel")));
                    message.ShowAsync();
                }
                else
                {
                    // Without a recorded playlist item id the entry can't be removed, and the
                    // click does nothing.
                    if (IDs.ContainsKey(item))
                    {
                        MessageDialog message = new MessageDialog(loader.GetString("removeItemConfirm"), loader.GetString("REMOVE"));
                        message.Commands.Add(new UICommand(loader.GetString("OK"),
                            async delegate
                            {
                                try
                                {
                                    // Deletes only the playlist entry. The video itself stays.
                                    var requestVideo = (await App.User.GetYouTubeService()).PlaylistItems.Delete(IDs[item]);

                                    await requestVideo.ExecuteAsync();

                                    this.videos.Remove(item);
                                }
                                catch (Exception)
                                {
                                    MessageDialog m = new MessageDialog(loader.GetString("removeItemError"),
                                        loader.GetString("REMOVE"));
                                    m.Commands.Add(new UICommand(loader.GetString("OK")));
                                    m.ShowAsync();
                                }

                            }));

                        message.Commands.Add(new UICommand(loader.GetString("Cancel")));
                        message.ShowAsync();
                    }
                }
            }
        }

        private void UIElement_OnHolding(object sender, HoldingRoutedEventArgs e)
        {
            // Holding raises Started and then Completed or Canceled. Reacting only to Started
            // opens the flyout once per gesture.
            if (e.HoldingState != HoldingState.Started)
            {
                return;
            }

            if (!App.User.IsLogined)
            {
                return;
            }

            FrameworkElement senderElement = sender as FrameworkElement;

            if (senderElement == null)
            {
                return;
            }

            FlyoutBase.ShowAttachedFlyout(senderElement);
            // Marks the gesture handled so it doesn't bubble to parent elements.
            e.Handled = true;
        }
        #endregion
    }
}
