/*
 * Handles the player page's account-bound actions: loading more related videos, opening the
 * uploader's channel, adding to a playlist, posting a comment, rating the video and subscribing.
 * Actions that need sign-in send the user to LoginPage when App.User.IsLogined is false, and
 * otherwise get an authorized YouTube service from App.User. Several actions turn
 * _video.AuthorUsername into a channel ID with YoutubeExplode when it is not one already. Rating
 * and subscription actions change local flags and counts only after the service call succeeds,
 * then call ReloadLikeButtons.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.Pages
{
    public sealed partial class PlayerPage : Page
    {
        /// <summary>
        /// Stops overlapping suggestion loads. It is set before LoadSuggestions is awaited and
        /// cleared after both success and failure.
        /// </summary>
        bool _loadingrelated = false;
        public async void HandlePlayerDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            try
            {
                // Loads the next page only when a page token remains, no load is running, and the
                // element's new data context is the last item in videos. This makes reaching the
                // end of the list fetch more. Because NewValue is typed object, == here is a
                // reference comparison.
                if (!string.IsNullOrEmpty(_nextRelatedPageToken) && !_loadingrelated && videos.Any() && videos.Last() == args.NewValue)
                {
                    _loadingrelated = true;
                    await LoadSuggestions();
                    _loadingrelated = false;
                }
            }
            catch (Exception)
            {
                _loadingrelated = false;
                new MessageDialog(loader.GetString("relatederror")).ShowAsync();
            }
        }


        public async void GotoChannel()
        {
            string author = _video.AuthorUsername;
            if (!string.IsNullOrEmpty(author))
            {
                try
                {
                    // A value that is not already a valid channel ID is looked up as a username. A
                    // failed lookup ends the method silently, without navigating.
                    if (!YoutubeExplode.YoutubeClient.ValidateChannelId(author))
                        author = await new YoutubeExplode.YoutubeClient().GetChannelIdAsync(author);
                }
                catch (Exception)
                {
                    return;
                }
                _GoMini();
                MainPage.StaticMainFrame.Navigate(typeof(ChannelPage), author);
            }
        }

        public async void AddToPlaylist(object sender, object e)
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }

            // A null result ends the action without adding anything.
            Google.Apis.YouTube.v3.Data.Playlist playlist = await PerfectTube.Controls.PlaylistSelectorControl.SelectPlaylistAsync();
            if (playlist == null)
                return;
            // The playlist's ID and title are passed on to AddVideoToPlaylist.
            await AddVideoToPlaylist(playlist.Id, playlist.Snippet.Title);
        }

        async void SendComment(object sender, RoutedEventArgs e)
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }
            // Only null or empty text is rejected here. The text is trimmed later, just before it
            // is sent.
            if (string.IsNullOrEmpty(CommentTextBox.Text))
                return;
            // This outer try catches failures from GetYouTubeService. These happen before the
            // editor is dimmed, so they end without a message.
            try
            {
                var youtubeService = await App.User.GetYouTubeService();
                Google.Apis.YouTube.v3.Data.CommentThread response;
                // The spinner and the dimmed, non-interactive editor block a second submission
                // while the insert runs. The inner catch swallows insert errors, so the editor is
                // always restored afterwards.
                CommentsProgressRing.IsActive = true;
                CommentsProgressRing.Visibility = Visibility.Visible;
                CommentEditorGrid.IsHitTestVisible = false;
                CommentEditorGrid.Opacity = 0.5;
                try
                {
                    var commentThread = new Google.Apis.YouTube.v3.Data.CommentThread();
                    commentThread.Snippet = new Google.Apis.YouTube.v3.Data.CommentThreadSnippet();
                    string author = _video.AuthorUsername;
                    // The thread's ChannelId is the video's channel, resolved from the author name
                    // in the same way as in GotoChannel.
                    if (!YoutubeExplode.YoutubeClient.ValidateChannelId(author))
                        author = await new YoutubeExplode.YoutubeClient().GetChannelIdAsync(author);
                    commentThread.Snippet.ChannelId = author;
                    commentThread.Snippet.VideoId = _video.Id;
                    commentThread.Snippet.TopLevelComment = new Google.Apis.YouTube.v3.Data.Comment();
                    commentThread.Snippet.TopLevelComment.Snippet = new Google.Apis.YouTube.v3.Data.CommentSnippet();
                    // TextOriginal and TextDisplay both get the same trimmed text.
                    commentThread.Snippet.TopLevelComment.Snippet.TextOriginal = CommentTextBox.Text.Trim();
                    commentThread.Snippet.TopLevelComment.Snippet.TextDisplay = CommentTextBox.Text.Trim();
                    response = await youtubeService.CommentThreads.Insert(commentThread, "snippet").ExecuteAsync();
                    if (response != null)
                    {
                        // If the response has an empty TextDisplay, TextOriginal is copied into it
                        // so the local entry still shows text.
                        if (string.IsNullOrEmpty(response.Snippet.TopLevelComment.Snippet.TextDisplay))
                            response.Snippet.TopLevelComment.Snippet.TextDisplay = response.Snippet.TopLevelComment.Snippet.TextOriginal;
                        // Builds the displayed entry from the response ID and the signed-in user's
                        // name and avatar, instead of reloading the comment list.
                        var posted = new PerfectTube.Helpers.YComment.Comment
                        {
                            id = response.Id,
                            Message = response.Snippet.TopLevelComment.Snippet.TextDisplay,
                            Author = App.User.Username,
                            AuthorAvatar = App.User.Thumb
                        };
                        // Inserting at index 0 puts the new comment at the top, and the list then
                        // scrolls to it.
                        comments.Insert(0, posted);
                        CommentsListView.ScrollIntoView(posted);
                        CommentTextBox.Text = "";//تصفير مربع التعليق وغلق لوحة المفاتيح
                        InputPane.GetForCurrentView().TryHide();
                        Focus(FocusState.Programmatic);
                    }
                }
                catch (Exception)
                {
                    new MessageDialog(loader.GetString("commenterror")).ShowAsync();
                }
                CommentsProgressRing.IsActive = false;
                CommentsProgressRing.Visibility = Visibility.Collapsed;
                CommentEditorGrid.IsHitTestVisible = true;
                CommentEditorGrid.Opacity = 1;
            }
            catch (Exception) { }
        }

        public async void Like(object sender, object e)
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }
            try
            {
                var youtubeService = await App.User.GetYouTubeService();
                // Sends Like when the video is not liked and None when it already is, so the
                // button toggles.
                var result = await youtubeService.Videos.Rate(_video.Id, !_liked ? Google.Apis.YouTube.v3.VideosResource.RateRequest.RatingEnum.Like : Google.Apis.YouTube.v3.VideosResource.RateRequest.RatingEnum.None).ExecuteAsync();
                // Local state changes only when the call returns an empty string. Any other
                // result, or an exception, leaves the flags and counts as they were.
                if (result == "")
                {
                    // Example: with _liked false, _disLiked true, LikeCount 10 and DislikeCount 3,
                    // a successful Like gives LikeCount 11, DislikeCount 2 and _disLiked false.
                    // Pressing Like again sends None and LikeCount returns to 10.
                    _liked = !_liked;
                    if (_liked)
                        _video.Statistics.LikeCount++;
                    else
                        _video.Statistics.LikeCount--;
                    if (_disLiked && _liked)
                        _video.Statistics.DislikeCount--;
                    if (_liked)
                        _disLiked = false;
                }

            }
            catch (Exception) { }
            // Runs after success and failure alike, so the buttons always match the current flags.
            ReloadLikeButtons();
        }

        public async void Dislike(object sender, object e)
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }
            try
            {
                var youtubeService = await App.User.GetYouTubeService();
                // Mirrors Like: sends Dislike when not disliked, and None to clear an existing
                // dislike.
                var result = await youtubeService.Videos.Rate(_video.Id, !_disLiked ? Google.Apis.YouTube.v3.VideosResource.RateRequest.RatingEnum.Dislike : Google.Apis.YouTube.v3.VideosResource.RateRequest.RatingEnum.None).ExecuteAsync();
                if (result == "")
                {
                    _disLiked = !_disLiked;
                    if (_disLiked)
                        _video.Statistics.DislikeCount++;
                    else
                        _video.Statistics.DislikeCount--;

                    // Example: with _liked true, LikeCount 5 and DislikeCount 1, a successful
                    // Dislike gives DislikeCount 2, LikeCount 4 and _liked false.
                    if (_liked && _disLiked)
                        _video.Statistics.LikeCount--;

                    if (_disLiked)
                        _liked = false;
                }
            }
            catch (Exception) { }
            ReloadLikeButtons();
        }

        public async void Subscribe(object sender, object e)
        {
            if (!App.User.IsLogined)
            {
                MainPage.StaticMainFrame.Navigate(typeof(LoginPage));
                return;
            }
            // Every path after this label change, including the early return on a failed lookup,
            // ends by calling ReloadLikeButtons.
            SubscribeTextBlock.Text = loader.GetString("submitting");
            // channelId is resolved only on the first call and reused after that.
            if (channelId == null)
            {
                string author = _video.AuthorUsername;
                try
                {
                    if (!YoutubeExplode.YoutubeClient.ValidateChannelId(author))
                        author = await new YoutubeExplode.YoutubeClient().GetChannelIdAsync(author);
                }
                catch (Exception)
                {
                    ReloadLikeButtons();
                    return;
                }
                channelId = author;
            }
            if (!_subscribe)
            {
                try
                {
                    var youtubeService = await App.User.GetYouTubeService();
                    var addSubscription = new Google.Apis.YouTube.v3.Data.Subscription();
                    addSubscription.Snippet = new Google.Apis.YouTube.v3.Data.SubscriptionSnippet();
                    addSubscription.Snippet.ResourceId = new Google.Apis.YouTube.v3.Data.ResourceId();
                    addSubscription.Snippet.ResourceId.ChannelId = channelId;
                    addSubscription.Snippet.ResourceId.Kind = "youtube#channel";
                    // The returned subscription ID is kept in _subscribeid, because unsubscribing
                    // deletes by that ID.
                    var insertSubscriptionResult = await youtubeService.Subscriptions.Insert(addSubscription, "snippet").ExecuteAsync();
                    _subscribe = true;
                    _subscribeid = insertSubscriptionResult.Id;
                }
                catch (Exception ex)
                {
                    // An error message containing subscriptionDuplicate means the subscription
                    // already exists. The flag is set and the existing ID is fetched through
                    // ApiHelper.CheckChannelSubcribe.
                    if (ex.Message.Contains("subscriptionDuplicate"))
                    {
                        _subscribe = true;
                        _subscribeid = await PerfectTube.Helpers.ApiHelper.CheckChannelSubcribe(channelId);
                    }
                }
                // _subscribe still being false here means the insert failed for any reason other
                // than a duplicate.
                if (!_subscribe)
                    new MessageDialog(loader.GetString("subscribeerror"), loader.GetString("SUBSCRIBE")).ShowAsync();
            }
            else
            {
                try
                {
                    var youtubeService = await App.User.GetYouTubeService();
                    // Deletes the subscription by the ID stored when it was created or looked up.
                    await youtubeService.Subscriptions.Delete(_subscribeid).ExecuteAsync();
                    _subscribe = false;
                }
                catch (Exception ex)
                {
                    // Only an error whose message contains subscriptionDuplicate clears the flag.
                    // Any other failure keeps it set and shows the dialog below.
                    if (ex.Message.Contains("subscriptionDuplicate"))
                        _subscribe = false;
                }
                if (_subscribe)
                    new MessageDialog(loader.GetString("unscribeerror"), loader.GetString("SUBSCRIBE")).ShowAsync();
            }
            ReloadLikeButtons();
        }
    }
}
