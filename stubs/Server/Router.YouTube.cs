// Stand-in for www.youtube.com and m.youtube.com: the pages, JSON and comment feeds the app and YoutubeExplode scrape.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace PerfectTube.Stubs.Server
{
    internal sealed partial class Router
    {
        private const int ShelvesPerPage = 3;
        private const int FeedPageSize = 4;
        private const int CommentPageSize = 5;

        private Response YouTube(Request r)
        {
            var p = r.Path.TrimEnd('/');
            var user = UserOf(r);
            if (p == "")
            {
                return Response.Html("<html><head><title>YouTube</title></head><body>" + Shelves(user, 0) + "</body></html>");
            }
            if (p.StartsWith("/browse_ajax/home-") && int.TryParse(p.Substring(18), out var shelf))
            {
                var html = Shelves(user, shelf);
                var i = html.IndexOf("<button");
                var o = new JsonObject { ["content_html"] = i < 0 ? html : html.Substring(0, i) };
                if (i >= 0)
                {
                    o["load_more_widget_html"] = html.Substring(i);
                }
                return Response.Json(o.ToJsonString());
            }
            if (p == "/feed/subscriptions")
            {
                return Response.Html(Page("Subscriptions", SubscriptionGrid(user, 0)));
            }
            if (p.StartsWith("/browse_ajax/subs-") && int.TryParse(p.Substring(18), out var from))
            {
                var html = SubscriptionGrid(user, from);
                var i = html.IndexOf("<button");
                var o = new JsonObject { ["content_html"] = i < 0 ? html : html.Substring(0, i), ["load_more_widget_html"] = i < 0 ? "" : html.Substring(i) };
                return Response.Json(o.ToJsonString());
            }
            if (p == "/feed/trending" || p == "/feed/recommended" || p == "/feed/history")
            {
                var list = p == "/feed/trending" ? Trending() : p == "/feed/recommended" ? Recommended(user) : History(user);
                return Response.Html(Page(p.Substring(6), "<ul>" + string.Concat(list.Select(Grid)) + "</ul>"));
            }
            if (p == "/watch")
            {
                var v = _c.Video(r.Q("v") ?? "");
                return v == null ? Response.NotFound() : Response.Html(WatchPage(v));
            }
            if (p == "/get_video_info")
            {
                var v = _c.Video(r.Q("video_id") ?? "");
                return v == null ? Response.Text(200, "status=fail&errorcode=2&reason=Invalid+parameters.", "application/x-www-form-urlencoded") : Response.Text(200, VideoInfoForm(v), "application/x-www-form-urlencoded");
            }
            if (p == "/list_ajax")
            {
                var pl = _c.Playlist(r.Q("list"));
                if (pl == null)
                {
                    return Response.Text(400, "Bad Request");
                }
                int.TryParse(r.Q("index"), out var index);
                var o = new JsonObject { ["title"] = pl.Title, ["author"] = _c.Channel(pl.ChannelId)?.Title ?? "", ["description"] = pl.Description };
                o["video"] = new JsonArray(_c.VideosOf(pl).Skip(Math.Max(0, index)).Take(200).Select(AjaxVideo).ToArray());
                return Response.Json(o.ToJsonString());
            }
            if (p == "/search_ajax")
            {
                int.TryParse(r.Q("page"), out var page);
                var found = _c.Search(r.Q("search_query")).Skip(Math.Max(0, page - 1) * 20).Take(20);
                return Response.Json(new JsonObject { ["video"] = new JsonArray(found.Select(AjaxVideo).ToArray()) }.ToJsonString());
            }
            var parts = p.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2 && (parts[0] == "channel" || parts[0] == "user"))
            {
                var ch = parts[0] == "channel" ? _c.Channels.FirstOrDefault(c => c.Id == parts[1]) : _c.Channels.FirstOrDefault(c => string.Equals(c.Username, parts[1], StringComparison.OrdinalIgnoreCase));
                return ch == null ? Response.NotFound() : Response.Html(ChannelPage(ch));
            }
            return Response.NotFound();
        }

        private static string Page(string title, string body)
        {
            return "<html><head><title>" + title + " - YouTube</title></head><body>" + body + "</body></html>";
        }

        private IEnumerable<VideoInfo> Public => _c.Videos.Where(v => v.Privacy != "private");

        private IEnumerable<VideoInfo> Trending()
        {
            return Public.OrderByDescending(v => v.Views);
        }

        private IEnumerable<VideoInfo> Recommended(string user)
        {
            var liked = _c.Ratings.Where(x => x.Value == "like").Select(x => _c.Video(x.Key)?.CategoryId).ToHashSet();
            return Public.Where(v => v.ChannelId != user && _c.Ratings.GetValueOrDefault(v.Id) == null).OrderByDescending(v => liked.Contains(v.CategoryId)).ThenByDescending(v => v.Likes);
        }

        private IEnumerable<VideoInfo> History(string user)
        {
            return user == null ? Enumerable.Empty<VideoInfo>() : _c.VideosOf(_c.Playlist(_c.HistoryId));
        }

        private string Shelves(string user, int from)
        {
            var shelves = new List<(string Link, string Title, string Sub, string Icon, IEnumerable<VideoInfo> Videos)>
            {
                ("/feed/recommended", "Recommended", "", _c.Channels[0].Thumb, Recommended(user)),
                ("/feed/trending", "Trending", "Popular right now", _c.Channels[0].Thumb, Trending()),
            };
            if (user != null && _c.Subscriptions.Count > 0)
            {
                shelves.Add(("/feed/subscriptions", "From your subscriptions", "", "https://yt3.ggpht.com/" + user + "/photo.jpg", _c.SubscriptionFeed()));
            }
            var n = 0;
            foreach (var ch in _c.Channels.Where(c => c.Id != _c.User.ChannelId))
            {
                shelves.Add(((n++ % 2 == 0 ? "/channel/" + ch.Id : "/user/" + ch.Username), ch.Title, ch.Description, ch.Thumb, _c.Uploads(ch.Id).Where(v => v.Privacy != "private")));
            }
            foreach (var pl in _c.Playlists.Where(x => x.Id.StartsWith("PL") && x.Privacy == "public"))
            {
                shelves.Add(("/playlist?list=" + pl.Id, pl.Title, "Playlist", _c.Channel(pl.ChannelId).Thumb, _c.VideosOf(pl)));
            }
            if (user != null)
            {
                shelves.Add(("/feed/history", "Watch it again", "", "https://yt3.ggpht.com/" + user + "/photo.jpg", History(user)));
            }
            var sb = new StringBuilder();
            foreach (var s in shelves.Skip(from).Take(ShelvesPerPage).Where(s => s.Videos.Any()))
            {
                sb.Append("<div class=\"item-section\"><a href=\"").Append(s.Link).Append("\" class=\"shelf-title-link\">").Append(H(s.Title)).Append("</a>");
                sb.Append("<h2 class=\"branded-page-module-title-text\">").Append(H(s.Title)).Append("</h2>");
                if (s.Sub.Length > 0)
                {
                    sb.Append("<span class=\"shelf-annotation shelf-title-annotation\">").Append(H(s.Sub)).Append("</span>");
                }
                sb.Append("<span class=\"yt-thumb-simple\"><img src=\"").Append(s.Icon.Substring(6)).Append("\"></span><ul>");
                foreach (var v in s.Videos)
                {
                    var ch = _c.Channel(v.ChannelId);
                    sb.Append("<li><div class=\"yt-lockup-content\"><h3 class=\"yt-lockup-title\"><a href=\"/watch?v=").Append(v.Id).Append("\" title=\"").Append(H(v.Title)).Append("\">").Append(H(v.Title)).Append("</a></h3>");
                    sb.Append("<div class=\"yt-lockup-byline\"><a href=\"/channel/").Append(ch.Id).Append("\">").Append(H(ch.Title)).Append("</a></div></div></li>");
                }
                sb.Append("</ul></div>");
            }
            if (from + ShelvesPerPage < shelves.Count)
            {
                sb.Append("<button class=\"load-more-button\" data-uix-load-more-href=\"/browse_ajax/home-").Append(from + ShelvesPerPage).Append("\">Load more</button>");
            }
            return sb.ToString();
        }

        private string SubscriptionGrid(string user, int from)
        {
            var feed = user == null ? new List<VideoInfo>() : _c.SubscriptionFeed().ToList();
            var sb = new StringBuilder("<ul>");
            foreach (var v in feed.Skip(from).Take(FeedPageSize))
            {
                sb.Append(Grid(v));
            }
            sb.Append("</ul>");
            if (from < feed.Count)
            {
                sb.Append("<button class=\"load-more-button\" data-uix-load-more-href=\"/browse_ajax/subs-").Append(from + FeedPageSize).Append("\">Load more</button>");
            }
            return sb.ToString();
        }

        private string Grid(VideoInfo v)
        {
            var ch = _c.Channel(v.ChannelId);
            return "<li class=\"yt-shelf-grid-item\"><div class=\"yt-lockup\" data-video-ids=\"" + v.Id + "\"><a href=\"/watch?v=" + v.Id + "\"><img src=\"https://i.ytimg.com/vi/" + v.Id + "/mqdefault.jpg\"><span class=\"video-time\">"
                + TimeSpan.FromSeconds(v.Duration).ToString(v.Duration < 3600 ? @"m\:ss" : @"h\:mm\:ss") + "</span></a><h3><a href=\"/watch?v=" + v.Id + "\" title=\"" + H(v.Title) + "\">" + H(v.Title) + "</a></h3>"
                + "<div class=\"yt-lockup-byline\"><a href=\"/channel/" + ch.Id + "\">" + H(ch.Title) + "</a></div><ul class=\"yt-lockup-meta-info\"><li>" + v.Views.ToString("N0", CultureInfo.InvariantCulture) + " views</li><li>" + Ago(v.Published) + "</li></ul></div></li>";
        }

        private static string Ago(string published)
        {
            var d = DateTime.UtcNow - DateTime.Parse(published, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            return d.TotalDays >= 2 ? (int)d.TotalDays + " days ago" : d.TotalHours >= 2 ? (int)d.TotalHours + " hours ago" : "1 hour ago";
        }

        private IEnumerable<VideoInfo> Related(VideoInfo v)
        {
            return Public.Where(x => x.Id != v.Id).OrderByDescending(x => x.ChannelId == v.ChannelId).ThenByDescending(x => x.CategoryId == v.CategoryId).ThenByDescending(x => x.Views).Take(6);
        }

        private JsonNode AjaxVideo(VideoInfo v)
        {
            var added = DateTime.Parse(v.Published, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            return new JsonObject
            {
                ["encrypted_id"] = v.Id, ["title"] = v.Title, ["author"] = _c.Channel(v.ChannelId).Title, ["added"] = added.ToString("M/d/yy", CultureInfo.InvariantCulture),
                ["description"] = v.Description, ["length_seconds"] = v.Duration, ["views"] = v.Views.ToString("N0", CultureInfo.InvariantCulture), ["likes"] = v.Likes, ["dislikes"] = v.Dislikes,
            };
        }

        private JsonObject PlayerResponse(VideoInfo v)
        {
            var ch = _c.Channel(v.ChannelId);
            return new JsonObject
            {
                ["playabilityStatus"] = new JsonObject { ["status"] = "OK" },
                ["videoDetails"] = new JsonObject
                {
                    ["title"] = v.Title, ["lengthSeconds"] = v.Duration.ToString(), ["channelId"] = ch.Id, ["shortDescription"] = v.Description, ["author"] = ch.Title, ["viewCount"] = v.Views.ToString(),
                },
            };
        }

        private static string FmtMap(VideoInfo v, bool muxed)
        {
            return string.Join(",", v.Itags.Where(i => Muxed(i) == muxed).Select(i => "itag=" + i + "&type=" + Uri.EscapeDataString(Itags[i].Mime) + "&url=" + Uri.EscapeDataString(StreamUrl(v, i))));
        }

        private string VideoInfoForm(VideoInfo v)
        {
            return "status=ok&player_response=" + Uri.EscapeDataString(PlayerResponse(v).ToJsonString());
        }

        private string WatchPage(VideoInfo v)
        {
            var args = new JsonObject { ["url_encoded_fmt_stream_map"] = FmtMap(v, true), ["adaptive_fmts"] = FmtMap(v, false) };
            var sb = new StringBuilder("<html><head><title>" + H(v.Title) + " - YouTube</title>");
            sb.Append("<meta itemprop=\"datePublished\" content=\"").Append(v.Published.Substring(0, 10)).Append("\">");
            sb.Append("<meta itemprop=\"interactionCount\" content=\"").Append(v.Views).Append("\"></head><body><div>");
            sb.Append("<button class=\"yt-uix-button like-button-renderer-like-button\"><span class=\"yt-uix-button-content\">").Append(v.Likes.ToString("N0", CultureInfo.InvariantCulture)).Append("</span></button>");
            sb.Append("<button class=\"yt-uix-button like-button-renderer-dislike-button\"><span class=\"yt-uix-button-content\">").Append(v.Dislikes.ToString("N0", CultureInfo.InvariantCulture)).Append("</span></button></div>");
            sb.Append("<p id=\"eow-description\">").Append(H(v.Description)).Append("</p><ul id=\"watch-related\">");
            foreach (var x in Related(v))
            {
                sb.Append("<li class=\"video-list-item related-list-item\" data-video-ids=\"").Append(x.Id).Append("\"><a href=\"/watch?v=").Append(x.Id).Append("\" title=\"").Append(H(x.Title)).Append("\">").Append(H(x.Title)).Append("</a>");
                sb.Append("<span class=\"stat attribution\"><span data-ytid=\"").Append(x.ChannelId).Append("\">").Append(H(_c.Channel(x.ChannelId).Title)).Append("</span></span><span class=\"video-time\">").Append(x.Duration / 60).Append(':').Append((x.Duration % 60).ToString("00")).Append("</span></li>");
            }
            sb.Append("</ul><script>var ytplayer = ytplayer || {};ytplayer.config = ").Append(new JsonObject { ["args"] = args }.ToJsonString()).Append(";ytplayer.load = function() {};</script></body></html>");
            return sb.ToString();
        }

        private string ChannelPage(ChannelInfo ch)
        {
            var sb = new StringBuilder("<html><head><title>" + H(ch.Title) + " - YouTube</title>");
            sb.Append("<meta property=\"og:url\" content=\"https://www.youtube.com/channel/").Append(ch.Id).Append("\"><meta property=\"og:title\" content=\"").Append(H(ch.Title)).Append("\">");
            sb.Append("<meta property=\"og:image\" content=\"").Append(ch.Thumb).Append("\"><meta property=\"og:description\" content=\"").Append(H(ch.Description)).Append("\"><meta itemprop=\"channelId\" content=\"").Append(ch.Id).Append("\">");
            sb.Append("</head><body><h1 class=\"branded-page-header-title\">").Append(H(ch.Title)).Append("</h1><span class=\"subscriber-count\">").Append(ch.Subscribers).Append("</span><ul id=\"channels-browse-content-grid\">");
            foreach (var v in _c.Uploads(ch.Id).Where(v => v.Privacy != "private").OrderByDescending(v => v.Published))
            {
                sb.Append(Grid(v));
            }
            sb.Append("</ul><ul id=\"channel-playlists\">");
            foreach (var pl in _c.PlaylistsOf(ch.Id))
            {
                sb.Append("<li class=\"yt-lockup-playlist\" data-list-id=\"").Append(pl.Id).Append("\"><a href=\"/playlist?list=").Append(pl.Id).Append("\" title=\"").Append(H(pl.Title)).Append("\">").Append(H(pl.Title)).Append("</a></li>");
            }
            return sb.Append("</ul></body></html>").ToString();
        }

        private Response Mobile(Request r)
        {
            if (r.Path == "/watch")
            {
                var v = _c.Video(r.Q("v") ?? "");
                if (v == null)
                {
                    return Response.NotFound();
                }
                var sort = new[] { ("Top comments", "C"), ("Newest first", "N") }.Select(x => (JsonNode)new JsonObject
                {
                    ["title"] = x.Item1, ["selected"] = x.Item2 == "C", ["continuation"] = new JsonObject { ["reloadContinuationData"] = ContinuationData(x.Item2 + v.Id + "_0") },
                });
                var section = new JsonObject { ["continuations"] = Continuations("C" + v.Id + "_0"), ["header"] = new JsonObject { ["commentSectionHeaderRenderer"] = new JsonObject { ["sortMenu"] = new JsonObject { ["sortFilterSubMenuRenderer"] = new JsonObject { ["subMenuItems"] = new JsonArray(sort.ToArray()) } } } } };
                return Response.Html("<html><head><title>" + H(v.Title) + " - YouTube</title></head><body><script>window.ytInitialData = " + new JsonObject { ["contents"] = new JsonObject { ["commentSectionRenderer"] = section } }.ToJsonString() + ";</script></body></html>");
            }
            if (r.Path != "/watch_comment")
            {
                return Response.NotFound();
            }
            var ctoken = r.Q("ctoken") ?? "";
            var cut = ctoken.LastIndexOf('_');
            if (ctoken.Length < 3 || cut < 1 || !int.TryParse(ctoken.Substring(cut + 1), out var from))
            {
                return Response.Json("{\"response\":{}}", 400);
            }
            var key = ctoken.Substring(1, cut - 1);
            if (r.Q("action_get_comments") == "1" && (ctoken[0] == 'C' || ctoken[0] == 'N'))
            {
                var threads = _c.Comments.Where(c => c.VideoId == key).ToList();
                if (ctoken[0] == 'N')
                {
                    threads = threads.OrderByDescending(c => c.Published).ToList();
                }
                var items = threads.Skip(from).Take(CommentPageSize).Select(c =>
                {
                    var t = new JsonObject { ["comment"] = new JsonObject { ["commentRenderer"] = CommentRenderer(c) } };
                    if (c.Replies.Count > 0)
                    {
                        t["replies"] = new JsonObject { ["commentRepliesRenderer"] = new JsonObject { ["continuations"] = Continuations("R" + c.Id + "_0") } };
                    }
                    return (JsonNode)new JsonObject { ["commentThreadRenderer"] = t };
                });
                var section = new JsonObject { ["items"] = new JsonArray(items.ToArray()) };
                if (from + CommentPageSize < threads.Count)
                {
                    section["continuations"] = Continuations(ctoken[0] + key + "_" + (from + CommentPageSize));
                }
                return Response.Json(new JsonObject { ["response"] = new JsonObject { ["continuationContents"] = new JsonObject { ["commentSectionContinuation"] = section } } }.ToJsonString());
            }
            var parent = _c.Comments.FirstOrDefault(c => c.Id == key);
            if (r.Q("action_get_comments_replies") == "1" && ctoken[0] == 'R' && parent != null)
            {
                var section = new JsonObject { ["contents"] = new JsonArray(parent.Replies.Skip(from).Take(CommentPageSize).Select(c => (JsonNode)new JsonObject { ["commentRenderer"] = CommentRenderer(c) }).ToArray()) };
                if (from + CommentPageSize < parent.Replies.Count)
                {
                    section["continuations"] = Continuations("R" + key + "_" + (from + CommentPageSize));
                }
                return Response.Json(new JsonObject { ["response"] = new JsonObject { ["continuationContents"] = new JsonObject { ["commentRepliesContinuation"] = section } } }.ToJsonString());
            }
            return Response.Json("{\"response\":{}}", 400);
        }

        private static JsonArray Continuations(string token)
        {
            return new JsonArray(new JsonObject { ["nextContinuationData"] = ContinuationData(token) });
        }

        private static JsonObject ContinuationData(string token)
        {
            return new JsonObject { ["continuation"] = token, ["clickTrackingParams"] = "T" + token };
        }

        private JsonObject CommentRenderer(CommentInfo c)
        {
            var thumbs = new[] { 32, 48, 88 }.Select(s => (JsonNode)new JsonObject { ["url"] = "https://yt3.ggpht.com/" + c.AuthorChannelId + "/photo.jpg?s=" + s, ["width"] = s, ["height"] = s });
            return new JsonObject
            {
                ["commentId"] = c.Id,
                ["contentText"] = new JsonObject { ["runs"] = new JsonArray(c.Text.Split('\n').Select(t => (JsonNode)new JsonObject { ["text"] = t }).ToArray()) },
                ["authorText"] = new JsonObject { ["runs"] = new JsonArray(new JsonObject { ["text"] = c.Author }) },
                ["authorThumbnail"] = new JsonObject { ["thumbnails"] = new JsonArray(thumbs.ToArray()) },
                ["authorEndpoint"] = new JsonObject { ["commandMetadata"] = new JsonObject { ["webCommandMetadata"] = new JsonObject { ["url"] = "/channel/" + c.AuthorChannelId } } },
                ["publishedTimeText"] = new JsonObject { ["runs"] = new JsonArray(new JsonObject { ["text"] = Ago(c.Published) }) },
                ["likeCount"] = c.Likes,
                ["replyCount"] = c.Replies.Count,
            };
        }
    }
}
