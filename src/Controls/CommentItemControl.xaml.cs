/*
 * Drives one top-level comment row. Tapping the body toggles a height clamp, and the replies link
 * expands a reply list and loads the first page if the list is empty. Later pages load when the
 * last reply item gets its data context. The reply editor opens and closes from the reply link.
 * Posting sends the trimmed text to the YouTube Data API as a child of this comment, then inserts
 * a local copy at the top of the replies and raises the count. The per-row fields are reset
 * whenever a new comment is bound, so state from the previously bound comment does not carry over.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.ApplicationModel.Resources;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Google.Apis.YouTube.v3.Data;
using PerfectTube.Helpers;
using static PerfectTube.Helpers.YComment;
using PerfectTube.Pages;
using Comment = PerfectTube.Helpers.YComment.Comment;

namespace PerfectTube.Controls {
    public sealed partial class CommentItemControl : UserControl {
        /// <summary>
        /// Supplies localized strings for the labels and the error dialog.
        /// </summary>
        private ResourceLoader loader;
        private string nextPageToken;
        private bool loadcomment;
        /// <summary>
        /// Lets only one next-page request run at a time in SubCommentElement_OnDataContextChanged;
        /// it is set before the await and cleared after it.
        /// </summary>
        private bool loading;

        public CommentItemControl() {
            InitializeComponent();
            loader = new ResourceLoader();
        }

        private void CommentItemControl_Tapped(object sender, TappedRoutedEventArgs e) {
            // Only text taller than 60 can toggle. MaxHeight alternates between 100 (clamped) and
            // 3000. Any value other than 100 counts as expanded, so that tap collapses the text to
            // 100.
            if (ContentTextBlock.ActualHeight > 60) {
                if (ContentTextBlock.MaxHeight == 100) {
                    ContentTextBlock.MaxHeight = 3000;
                } else {
                    ContentTextBlock.MaxHeight = 100;
                }
            }
        }

        private void CommentItemControl_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args) {
            // A null new value is ignored. Any real comment puts the row back to collapsed:
            // show-replies label, hidden list, spinner off and an empty draft.
            if (args.NewValue != null) {
                nextPageToken = null;
                loadcomment = false;
                ShowRepliesRun.Text = loader.GetString("commentshowreplies") + " (";
                ListViewGrid.Visibility = Visibility.Collapsed;
                LoadProgressRing.IsActive = false;
                SubCommentTextBox.Text = "";
            }
        }

        private async void ShowReplies_OnTapped(object sender, TappedRoutedEventArgs e) {
            // Handling the tap stops it from bubbling to the row, so the body height does not also
            // toggle.
            e.Handled = true;
            if (ListViewGrid.Visibility == Visibility.Visible) {
                ShowRepliesRun.Text = loader.GetString("commentshowreplies") + " (";
                ListViewGrid.Visibility = Visibility.Collapsed;
            } else {
                ShowRepliesRun.Text = loader.GetString("commenthidereplies") + " (";
                ListViewGrid.Visibility = Visibility.Visible;
                // Replies are fetched only when the list has no items, so reopening just shows
                // what was loaded before. The spinner is turned off after the await even when no
                // load happened because ShowReplies was null.
                if (MainListView.Items == null || MainListView.Items.Count <= 0) {
                    LoadProgressRing.IsActive = true;
                    Comment comment = DataContext as Comment;
                    if (comment != null && comment.ShowReplies != null) {
                        await comment.LoadComments();
                    }
                    LoadProgressRing.IsActive = false;
                }
            }
        }

        private async void SubCommentElement_OnDataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args) {
            if (!loading) {
                //load more
                Comment comment = DataContext as Comment;
                // Fires when a reply item is bound to the last comment in the collection, so
                // scrolling to the end of the replies requests the next page.
                if (comment != null && comment.Comments.Any() && comment.Comments.Last() == args.NewValue && comment.ShowReplies != null) {
                    loading = true;
                    await comment.LoadComments();
                    loading = false;
                }
            }
        }

        private void Channel_OnTapped(object sender, TappedRoutedEventArgs e) {
            Comment comment = DataContext as Comment;
            // Passes AuthorId as the navigation parameter for ChannelPage.
            MainPage.StaticMainFrame.Navigate(typeof (ChannelPage), comment.AuthorId);
        }

        private void CancelTilt_OnPointerPressed(object sender, PointerRoutedEventArgs e) {
            // Marking the press handled keeps parent elements from reacting to it.
            e.Handled = true;
        }

        private void DoReply_OnTapped(object sender, TappedRoutedEventArgs e) {
            e.Handled = true;
            // Opening the editor focuses the text box. Closing it also discards the draft and
            // restores the reply label.
            if (CommentEditorGrid.Visibility == Visibility.Collapsed) {
                CommentEditorGrid.Visibility = Visibility.Visible;
                ReplyShowButtonTextBlock.Text = loader.GetString("commentcancel");
                SubCommentTextBox.Focus(FocusState.Programmatic);
            } else {
                SubCommentTextBox.Text = "";
                CommentEditorGrid.Visibility = Visibility.Collapsed;
                ReplyShowButtonTextBlock.Text = loader.GetString("commentreply");
            }
        }

        private async void DoCommentButton_OnTapped(object sender, TappedRoutedEventArgs e) {
            e.Handled = true;
            //check login
            if (!App.User.IsLogined) {
                MainPage.StaticMainFrame.Navigate(typeof (LoginPage));
            } else {
                if (!string.IsNullOrEmpty(SubCommentTextBox.Text)) {
                    var youtubeService = await App.User.GetYouTubeService();
                    //reply
                    try {
                        var comment = DataContext as Comment;
                        if (comment != null) {
                            // Dims the editor and blocks input while the request runs; both are
                            // restored below after success or failure.
                            CommentEditorGrid.IsHitTestVisible = false;
                            CommentEditorGrid.Opacity = 0.5;
                            // Setting ParentId to this comment's id makes the new comment a reply.
                            // Both text fields get the trimmed text, e.g. "  hi " becomes "hi".
                            var insert = new Google.Apis.YouTube.v3.Data.Comment();
                            insert.Snippet = new CommentSnippet();
                            insert.Snippet.ParentId = comment.id;
                            insert.Snippet.TextOriginal = SubCommentTextBox.Text.Trim();
                            insert.Snippet.TextDisplay = SubCommentTextBox.Text.Trim();
                            var reply = await youtubeService.Comments.Insert(insert, "snippet").ExecuteAsync();
                            if (reply != null) {
                                // Falls back to TextOriginal when the server returns no display
                                // text.
                                if (string.IsNullOrEmpty(reply.Snippet.TextDisplay)) {
                                    reply.Snippet.TextDisplay = reply.Snippet.TextOriginal;
                                }
                                // The visible entry is built from the signed-in user's profile and
                                // the typed text, not from the server reply. It is shown first,
                                // with "now" as its time and no replies.
                                comment.Comments.Insert(0, new Comment() {
                                    Author = App.User.Username,
                                    AuthorId = App.User.UserId,
                                    Message = SubCommentTextBox.Text.Trim(),
                                    ReplyCount = 0,
                                    LikeCount = 0,
                                    AuthorAvatar = App.User.Thumb,
                                    Comments = new ObservableCollection<Comment>(),
                                    PublishedAt = "now",
                                    ShowReplies = null
                                });
                                MainListView.ScrollIntoView(comment.Comments[0]);
                                SubCommentTextBox.Text = "";
                                InputPane.GetForCurrentView().TryHide();
                                // Resetting DataContext to null and then back to the comment makes
                                // the command bindings read the new ReplyCount.
                                comment.ReplyCount++;
                                CommandsSectionGrid.DataContext = null;
                                CommandsSectionGrid.DataContext = comment;
                            }
                            comment = null;
                        }
                    } catch (Exception) {
                        await new MessageDialog(loader.GetString("replyerror"), loader.GetString("commentreply")).ShowAsync();
                    }

                    CommentEditorGrid.IsHitTestVisible = true;
                    CommentEditorGrid.Opacity = 1;
                }
            }
        }
    }
}
