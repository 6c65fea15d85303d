/*
 * Lets the user pick a local video, describe it and upload it to YouTube, optionally adding it to
 * one of their playlists. The constructor binds three observable collections to the page's list
 * controls and then fills them from the Videos library, the Camera Roll and the YouTube Data API.
 * Upload_OnClick builds the Video metadata from the form, records the file size and captures the
 * dispatcher, then starts a media upload. That upload's ProgressChanged and ResponseReceived
 * callbacks marshal back through the stored dispatcher to show a percentage, report failure or add
 * the new video to the chosen playlist. Each of those outcomes re-enables the buttons and hides
 * the uploading panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.Requests;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Common;
using PerfectTube.Helpers;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

// The Basic Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=234237

namespace PerfectTube.Pages
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class UploadPage : BasicPage
    {
        private readonly NavigationHelper navigationHelper;
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();

        /// <summary>
        /// categories holds only assignable categories, playlists holds every playlist the
        /// signed-in user owns, and tags holds the entered tags, which is also handed directly to
        /// the uploaded video's snippet.
        /// </summary>
        private readonly ObservableCollection<VideoCategory> categories = new ObservableCollection<VideoCategory>();
        private readonly ObservableCollection<Playlist> playlists = new ObservableCollection<Playlist>();
        private readonly ObservableCollection<string> tags = new ObservableCollection<string>();
        /// <summary>
        /// Byte size of the file being uploaded, set before the upload starts and used as the
        /// divisor for the progress percentage.
        /// </summary>
        private ulong _totalsize;
        /// <summary>
        /// Captured when an upload starts so the upload callbacks can update controls on the UI
        /// thread.
        /// </summary>
        private CoreDispatcher _dispatcher;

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
        public UploadPage()
        {
            this.InitializeComponent();
            navigationHelper = new NavigationHelper(this);
            navigationHelper.LoadState += this.NavigationHelper_LoadState;
            navigationHelper.SaveState += this.NavigationHelper_SaveState;

            // ItemsSource is set before LoadData runs so items added later appear through the
            // collections' change notifications; LoadData is started without awaiting, so the
            // constructor returns while loading continues.
            TagsListView.ItemsSource = tags;
            CategoriesComboBox.ItemsSource = categories;
            AddPlaylistComboBox.ItemsSource = playlists;
            LoadData();
        }

        /// <summary>
        /// Builds the list of candidate files, then queries assignable categories and the user's
        /// playlists; the two API queries fail independently and silently, leaving their collection
        /// empty or partly filled.
        /// </summary>
        private async Task LoadData()
        {
            List<StorageFile> files = null;
            try
            {
                // The date-ordered query is tried first; if it throws, the default query is used
                // instead.
                files = (await KnownFolders.VideosLibrary.GetFilesAsync(CommonFileQuery.OrderByDate)).ToList();
            }
            catch
            {
            }
            // files is still null here only when the date-ordered query threw.
            if (files == null)
            {
                try
                {
                    files = (await KnownFolders.VideosLibrary.GetFilesAsync(CommonFileQuery.DefaultQuery)).ToList();
                }
                catch
                {
                    // An empty list lets the Camera Roll files below still be added.
                    files = new List<StorageFile>();
                }
            }
            var cameraRollFiles = await KnownFolders.CameraRoll.GetFilesAsync();
            foreach (StorageFile storageFile in cameraRollFiles)
            {
                // Camera Roll files are kept only for these extensions, compared in lower case:
                // "Clip.MP4" is accepted, "clip.mov" is not.
                if (storageFile.Name.ToLower().EndsWith(".mp4") || storageFile.Name.ToLower().EndsWith(".mpeg4"))
                {
                    files.Add(storageFile);
                }
            }
            FilesComboBox.ItemsSource = files;
            // With no files at all, a dialog is shown whose OK navigates back, and no network
            // calls are made.
            if (files.Count == 0)
            {
                var loader=new ResourceLoader();
                var messageDialog = new MessageDialog(loader.GetString("novideostoupload"), "UPLOAD");
                messageDialog.Commands.Add(new UICommand("OK", command=>
                    {
                        if (Frame.CanGoBack)
                        {
                            Frame.GoBack();
                        }
                    }));
                messageDialog.ShowAsync();
                return;
            }
            // One service instance serves both the category and the playlist queries.
            var youTubeService = await App.User.GetYouTubeService();
            try
            {
                var request = youTubeService.VideoCategories.List("snippet");
                // Region and language are set so the returned categories fit the user's region and
                // their titles are localized.
                request.RegionCode = RegionControler.GetCurrentRegionCode();
                request.Hl = RegionControler.GetCurrentLanguageCodeForGooogle();
                var respons = await request.ExecuteAsync();
                foreach (VideoCategory item in respons.Items)
                {
                    // A category whose Assignable is null is treated as not assignable and left
                    // out.
                    if (item.Snippet.Assignable.HasValue && item.Snippet.Assignable.Value)
                        categories.Add(item);
                }
            }
            catch
            {
            }
            try
            {
                // Pages through the playlists: the first request has no token; if the result
                // carries NextPageToken "X", the next request sends "X"; the loop ends when a
                // result returns a null token. A failure mid-way keeps the pages already added.
                string nextPageToken = null;
                do
                {
                    var request = youTubeService.Playlists.List("snippet");
                    request.Mine = true;
                    request.MaxResults = 50;
                    if (!string.IsNullOrEmpty(nextPageToken))
                        request.PageToken = nextPageToken;
                    var result = await request.ExecuteAsync();
                    nextPageToken = result.NextPageToken;
                    foreach (Playlist item in result.Items)
                        playlists.Add(item);

                } while (nextPageToken != null);
            }
            catch
            { }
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
            // Forwarding to the helper is what raises its LoadState and SaveState events.
            navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        #endregion

        /// <summary>
        /// Nothing is restored from saved state; the page's data comes from LoadData in the
        /// constructor.
        /// </summary>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {

        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {

        }

        private void Tag_OnKeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Enter adds the box text as a tag with carriage returns and line feeds removed and
            // trimmed, so " cats\r\n" becomes "cats"; the box is then cleared.
            if (!string.IsNullOrEmpty(TagTextBox.Text) && e.Key == Windows.System.VirtualKey.Enter)
            {
                tags.Add(TagTextBox.Text.Replace("\r", "").Replace("\n", "").Trim());
                TagTextBox.Text = "";
            }
        }

        private void TagRemove_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // The tapped element's DataContext is the tag string; Remove takes out only the first
            // equal entry, so duplicate tags go one per tap.
            var tag = ((FrameworkElement)sender).DataContext.ToString();
            tags.Remove(tag);
        }

        /// <summary>
        /// Choosing a file prefills the title with its display name and starts a preview in the
        /// media element.
        /// </summary>
        private async void FilesComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FilesComboBox.SelectedItem != null)
            {
                var file = (StorageFile) FilesComboBox.SelectedItem;
                NameTextBox.Text = file.DisplayName;
                MediaElement.SetSource(await file.OpenAsync(FileAccessMode.Read), file.ContentType);
                MediaElement.Play();
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            if (Frame.CanGoBack)
            {
                Frame.GoBack();
            }
        }

        private async void Upload_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears the preview before uploading.
            MediaElement.Source = null;
            _dispatcher = Dispatcher;
            // Without a selected file, a dialog is shown and nothing else happens.
            if (FilesComboBox.SelectedItem == null)
            {
                var messageDialog = new MessageDialog("Please choose a video file in order to upload",
                    "SELECT VIDEO");
                messageDialog.Commands.Add(new UICommand("OK"));
                messageDialog.ShowAsync();
                return;
            }
            // The buttons are dimmed and made non-interactive so another upload cannot be started
            // during the transfer.
            ButtonsGrid.Opacity = 0.8;
            ButtonsGrid.IsHitTestVisible = false;
            UploadingGrid.Visibility = Visibility.Visible;
            try
            {
                var youTubeService = await App.User.GetYouTubeService();

                var video = new Video();

                video.Snippet = new VideoSnippet();
                video.Snippet.Title = NameTextBox.Text;
                video.Snippet.Description = DescriptionTextBox.Text;
                // The tags collection itself is assigned, carrying whatever tags are present at
                // this point.
                video.Snippet.Tags = tags;
                if (CategoriesComboBox.SelectedItem != null)
                {
                    var selectedCategory = (VideoCategory)CategoriesComboBox.SelectedItem;
                    video.Snippet.CategoryId = selectedCategory.Id;
                }

                video.Status = new VideoStatus();
                // Maps the combo box index to the API privacy value: 0 is public, 1 private, 2
                // unlisted, so the item order in the combo box must match this array.
                video.Status.PrivacyStatus = new[] { "public", "private", "unlisted" }[PrivateComboBox.SelectedIndex];

                var file = (StorageFile)FilesComboBox.SelectedItem;
                // The size is read before the upload so progress can be expressed as a percentage.
                _totalsize = (await file.GetBasicPropertiesAsync()).Size;
                using (var fileStream = await file.OpenStreamForReadAsync())
                {
                    // The "snippet,status" parts match the two objects filled in above; the using
                    // block keeps the stream open until UploadAsync finishes.
                    var videosInsertRequest = youTubeService.Videos.Insert(video, "snippet,status", fileStream, "video/*");
                    videosInsertRequest.ProgressChanged += videosInsertRequest_ProgressChanged;
                    videosInsertRequest.ResponseReceived += videosInsertRequest_ResponseReceived;
                    await videosInsertRequest.UploadAsync();

                }
            }
            catch (Exception exception)
            {
                // Any exception that reaches here shows an error and restores the buttons and
                // panel so the user can try again.
                var messageDialog = new MessageDialog("An error prevented the upload from completing " + exception, "ERROR");
                messageDialog.Commands.Add(new UICommand("OK"));
                messageDialog.ShowAsync();
                ButtonsGrid.Opacity = 1;
                ButtonsGrid.IsHitTestVisible = true;
                UploadingGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Raised by the upload request; it switches to the UI thread through the stored dispatcher
        /// before touching controls.
        /// </summary>
        private void videosInsertRequest_ProgressChanged(Google.Apis.Upload.IUploadProgress progress)
        {
            _dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                switch (progress.Status)
                {
                    case Google.Apis.Upload.UploadStatus.Uploading:
                        // Integer percentage that truncates: 5,242,880 bytes sent of 20,971,520
                        // gives 524,288,000 / 20,971,520 = 25, shown as "25%".
                        StatusTextBlock.Text = ((int)((ulong)(progress.BytesSent * 100) / _totalsize)) + "%";
                        break;

                    case Google.Apis.Upload.UploadStatus.Failed:
                        // A failed status reports the exception and restores the controls, as the
                        // catch in Upload_OnClick does.
                        var messageDialog = new MessageDialog("An error prevented the upload from completing " + progress.Exception, "ERROR");
                        messageDialog.Commands.Add(new UICommand("OK"));
                        messageDialog.ShowAsync();
                        ButtonsGrid.Opacity = 1;
                        ButtonsGrid.IsHitTestVisible = true;
                        UploadingGrid.Visibility = Visibility.Collapsed;
                        break;
                }
            });
        }
        /// <summary>
        /// Receives the created video; the work runs on the UI thread because it reads the playlist
        /// selection and shows dialogs.
        /// </summary>
        private void videosInsertRequest_ResponseReceived(Google.Apis.YouTube.v3.Data.Video video)
        {
            _dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
            {
                if (AddPlaylistComboBox.SelectedItem != null)
                {
                    var selected = (Playlist)AddPlaylistComboBox.SelectedItem;
                    var youTubeService = await App.User.GetYouTubeService();
                    // Adds the new video, by its returned Id and with resource kind
                    // "youtube#video", to the selected playlist.
                    var newPlaylistItem = new PlaylistItem();
                    newPlaylistItem.Snippet = new PlaylistItemSnippet();
                    newPlaylistItem.Snippet.PlaylistId = selected.Id;
                    newPlaylistItem.Snippet.ResourceId = new ResourceId();
                    newPlaylistItem.Snippet.ResourceId.Kind = "youtube#video";
                    newPlaylistItem.Snippet.ResourceId.VideoId = video.Id;
                    try
                    {
                        await youTubeService.PlaylistItems.Insert(newPlaylistItem, "snippet").ExecuteAsync();
                    }
                    catch (Exception exception)
                    {
                        // A playlist failure is shown and awaited, after which the success dialog
                        // below is still shown because the upload itself succeeded.
                        await new MessageDialog("An error prevented the video from being added to the playlist " + exception.Message, "ERROR").ShowAsync();
                    }
                }
                // Pressing OK on the success dialog navigates back to the previous page when
                // possible.
                var messageDialog = new MessageDialog("Upload successfully", "DONE");
                messageDialog.Commands.Add(new UICommand("OK", command =>
                            {
                                if (Frame.CanGoBack)
                                {
                                    Frame.GoBack();
                                }
                            }));
                messageDialog.ShowAsync();
                ButtonsGrid.Opacity = 1;
                ButtonsGrid.IsHitTestVisible = true;
                UploadingGrid.Visibility = Visibility.Collapsed;

            });
        }

        private void Privacy_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            // Opens the YouTube terms page in the default browser without awaiting the launch.
            Windows.System.Launcher.LaunchUriAsync(new Uri("http://m.youtube.com/terms"));
        }
    }
}
