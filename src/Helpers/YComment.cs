/*
 * Scrapes one video's comments from the mobile YouTube site into observable collections. The first
 * LoadComment call fetches the watch page, cuts a continuation token and click-tracking value out
 * of the raw HTML into showNextComments, then calls itself to fetch the first JSON page. Each
 * later call fetches the page named by the pair the previous call saved. A Comment with replies
 * keeps its own pair in ShowReplies, and its LoadComments pages replies into its own Comments the
 * same way. ReloadComment clears both list and pair so loading restarts from the watch page.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using YoutubeExplode.Internal;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.Storage;

namespace PerfectTube.Helpers
{
    /// <summary>
    /// Each LoadComment call reads and replaces showNextComments, so overlapping calls share that
    /// paging state.
    /// </summary>
    public class YComment
    {
        public ObservableCollection<Comment> Comments = new ObservableCollection<Comment>();
        /// <summary>
        /// Null means the next LoadComment starts from the watch page, which is also the state
        /// after the last page.
        /// </summary>
        public NextData showNextComments;
        string videoId;
        public YComment(string videoId)
        {
            this.videoId = videoId;
        }

        public async Task ReloadComment()
        {
            // Clearing the pair first sends LoadComment down the watch-page branch, so the list
            // restarts at page one instead of appending.
            showNextComments = null;
            Comments.Clear();
            await LoadComment();
        }

        /// <summary>
        /// Builds a new client per request with gzip and deflate decoding and a mobile browser
        /// user-agent; callers dispose it.
        /// </summary>
        private HttpClient getHttpClient()
        {
            var httpClientHandler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
            var httpClient = new HttpClient(httpClientHandler);
            httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/5.0 (iPhone; CPU iPhone OS 10_3_1 like Mac OS X) AppleWebKit/603.1.30 (KHTML, like Gecko) Version/10.0 Mobile/14E304 Safari/602.1");
            return httpClient;
        }
        public async Task LoadComment()
        {
            if (showNextComments == null)
            {
                using var httpClient = getHttpClient();
                var response = await httpClient.GetStringAsync("https://m.youtube.com/watch?v=" + videoId);

                // A missing or non-int CommentOrderBy setting counts as 0.
                var order = ApplicationData.Current.LocalSettings.Values["CommentOrderBy"] as int? ?? 0;
                // The text after the first commentSectionRenderer is split on
                // reloadContinuationData and element order + 1 is taken: order 0 reads after the
                // first marker, order 1 after the second. Fewer markers than that make the index
                // throw.
                var dataConstant = response.SubstringAfter("commentSectionRenderer", StringComparison.Ordinal).Split(new[] { "reloadContinuationData" }, StringSplitOptions.None)[order + 1];
                var continuation = dataConstant.SubstringAfter("\"continuation\":\"", StringComparison.Ordinal);
                // Cuts at the next double quote, so a tail such as abc","x becomes abc.
                continuation = continuation.Substring(0, continuation.IndexOf("\""));
                var clickTrackingParams = dataConstant.SubstringAfter("\"clickTrackingParams\":\"", StringComparison.Ordinal);
                clickTrackingParams = clickTrackingParams.Substring(0, clickTrackingParams.IndexOf("\""));
                showNextComments = new NextData()
                {
                    continuation = continuation,
                    clickTrackingParams = clickTrackingParams
                };
                // The pair is now set, so this call takes the JSON branch and one outer call both
                // initializes and loads the first page.
                await LoadComment();
            }
            else
            {
                using var httpClient = getHttpClient();
                httpClient.DefaultRequestHeaders.Add("Referer", "https://m.youtube.com/watch?v=" + videoId);
                httpClient.DefaultRequestHeaders.Add("X-YouTube-Client-Name", "2");
                httpClient.DefaultRequestHeaders.Add("X-YouTube-Client-Version", "2.20190314");
                // The saved tracking value goes in as itct and the token as ctoken.
                var cResult = await httpClient.GetStringAsync("https://m.youtube.com/watch_comment?action_get_comments=1&itct=" + showNextComments.clickTrackingParams + "&ctoken=" + showNextComments.continuation + "&pbj=1");
                var data = JToken.Parse(cResult);
                foreach (var t in data.SelectTokens("$..commentRenderer"))
                {
                    var comment = new Comment();
                    // If a lookup before Comments.Add throws, the comment is never listed; if a
                    // later one throws, the listed comment keeps its remaining fields unset.
                    try
                    {
                        // Text runs are joined with CRLF: runs "Hi " and "there" give "Hi
                        // \r\nthere".
                        var messages = string.Join("\r\n", t.SelectTokens("contentText.runs[*].text").Select(t1 => t1.Value<string>()).ToList());
                        var author = t.SelectToken("authorText.runs[0].text").Value<string>();
                        // Takes the third thumbnail; a shorter list throws and the comment is
                        // skipped.
                        var avatar = t.SelectToken("authorThumbnail.thumbnails[2].url").Value<string>();
                        Comments.Add(comment);
                        comment.Message = messages;
                        comment.Author = author;
                        comment.AuthorAvatar = avatar;
                        // A missing count token yields 0 through the null-conditional and
                        // coalescing operators.
                        comment.LikeCount = t.SelectToken("likeCount")?.Value<int>() ?? 0;
                        comment.ReplyCount = t.SelectToken("replyCount")?.Value<int>() ?? 0;
                        if (comment.ReplyCount > 0)
                        {
                            var showReplie = new NextData();
                            // Four parents up from the renderer is the ancestor searched for the
                            // thread's replies token.
                            showReplie.continuation = t.Parent.Parent.Parent.Parent.SelectToken("..replies..continuation").Value<string>();
                            showReplie.clickTrackingParams = t.Parent.Parent.Parent.Parent.SelectToken("..replies...clickTrackingParams").Value<string>();
                            comment.ShowReplies = showReplie;
                        }
                        comment.id = t.SelectToken("commentId")?.Value<string>();
                        comment.AuthorId = t.SelectToken("authorEndpoint..url").Value<string>().SubstringAfter("/channel/", StringComparison.Ordinal);
                        comment.PublishedAt = t.SelectToken("publishedTimeText.runs[0].text").Value<string>();
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // Reset before parsing so a response with no further token leaves the state null.
                showNextComments = null;
                try
                {
                    // A missing path gives a null token and Value throws; the catch then leaves
                    // showNextComments null.
                    var continuation = data.SelectToken("$..commentSectionContinuation.continuations[0].nextContinuationData.continuation").Value<string>();
                    var continuationClickTrackingParams = data.SelectToken("$..commentSectionContinuation.continuations[0].nextContinuationData.clickTrackingParams").Value<string>();
                    showNextComments = new NextData()
                    {
                        continuation = continuation,
                        clickTrackingParams = continuationClickTrackingParams
                    };
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Token pair that names the next page of a comment list or reply list.
        /// </summary>
        public class NextData
        {
            public string continuation { get; set; }
            public string clickTrackingParams { get; set; }
        }

        /// <summary>
        /// One scraped comment; the same type serves top-level comments and replies, and its
        /// Comments holds replies loaded by LoadComments.
        /// </summary>
        public class Comment
        {
            public string id { get; set; }
            public string Message { get; set; }
            public string Author { get; set; }
            public string AuthorId { get; set; }
            public string AuthorAvatar { get; set; }
            /// <summary>
            /// Set only when more replies can be fetched; LoadComments requires it and replaces it
            /// with the next page's pair or null.
            /// </summary>
            public NextData ShowReplies { get; set; }
            public ObservableCollection<Comment> Comments { get; set; } = new ObservableCollection<Comment>();
            public int LikeCount { get; set; }
            public int ReplyCount { get; set; }
            public string PublishedAt { get; set; }
            private HttpClient getHttpClient()
            {
                var httpClientHandler = new HttpClientHandler
                {
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                };
                var httpClient = new HttpClient(httpClientHandler);
                httpClient.DefaultRequestHeaders.Add("user-agent", "Mozilla/5.0 (iPhone; CPU iPhone OS 10_3_1 like Mac OS X) AppleWebKit/603.1.30 (KHTML, like Gecko) Version/10.0 Mobile/14E304 Safari/602.1");
                return httpClient;
            }
            /// <summary>
            /// Appends one page of replies to this comment's Comments with the same parsing as the
            /// top-level list, but the replies action and no Referer header.
            /// </summary>
            public async Task LoadComments()
            {
                using var httpClient = getHttpClient();
                httpClient.DefaultRequestHeaders.Add("X-YouTube-Client-Name", "2");
                httpClient.DefaultRequestHeaders.Add("X-YouTube-Client-Version", "2.20190314");
                var cResult = await httpClient.GetStringAsync("https://m.youtube.com/watch_comment?action_get_comments_replies=1&itct=" + ShowReplies.clickTrackingParams + "&ctoken=" + ShowReplies.continuation + "&pbj=1");
                var data = JToken.Parse(cResult);
                foreach (var t in data.SelectTokens("$..commentRenderer"))
                {
                    var comment = new Comment();
                    try
                    {
                        var messages = string.Join("\r\n", t.SelectTokens("contentText.runs[*].text").Select(t1 => t1.Value<string>()).ToList());
                        var author = t.SelectToken("authorText.runs[0].text").Value<string>();
                        var avatar = t.SelectToken("authorThumbnail.thumbnails[2].url").Value<string>();
                        Comments.Add(comment);
                        comment.Message = messages;
                        comment.Author = author;
                        comment.AuthorAvatar = avatar;
                        comment.LikeCount = t.SelectToken("likeCount")?.Value<int>() ?? 0;
                        comment.ReplyCount = t.SelectToken("replyCount")?.Value<int>() ?? 0;
                        // A reply with its own ReplyCount gets a ShowReplies pair too, so reply
                        // lists can nest.
                        if (comment.ReplyCount > 0)
                        {
                            var showReplie = new NextData();
                            showReplie.continuation = t.Parent.Parent.Parent.Parent.SelectToken("..replies..continuation").Value<string>();
                            showReplie.clickTrackingParams = t.Parent.Parent.Parent.Parent.SelectToken("..replies...clickTrackingParams").Value<string>();
                            comment.ShowReplies = showReplie;
                        }
                        comment.id = t.SelectToken("commentId")?.Value<string>();
                        comment.AuthorId = t.SelectToken("authorEndpoint..url").Value<string>().SubstringAfter("/channel/", StringComparison.Ordinal);
                        comment.PublishedAt = t.SelectToken("publishedTimeText.runs[0].text").Value<string>();
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // Cleared first so the last page leaves ShowReplies null, marking no more replies.
                ShowReplies = null;
                try
                {
                    // Reply paging reads commentRepliesContinuation rather than
                    // commentSectionContinuation.
                    var continuation = data.SelectToken("$..commentRepliesContinuation.continuations[0].nextContinuationData.continuation").Value<string>();
                    var continuationClickTrackingParams = data.SelectToken("$..commentRepliesContinuation.continuations[0].nextContinuationData.clickTrackingParams").Value<string>();
                    ShowReplies = new NextData()
                    {
                        continuation = continuation,
                        clickTrackingParams = continuationClickTrackingParams
                    };
                }
                catch (Exception ex)
                {

                }
            }
        }
    }
}
