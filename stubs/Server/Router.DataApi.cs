// Stand-in for the YouTube Data API v3 on www.googleapis.com (REST/JSON, resumable uploads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;

namespace PerfectTube.Stubs.Server
{
    internal sealed partial class Router
    {
        private readonly Dictionary<string, (JsonNode Meta, long Total, MemoryStream Data, string User)> _uploads = new Dictionary<string, (JsonNode, long, MemoryStream, string)>();

        private static Response Error(int code, string reason, string message, string domain = "youtube.api")
        {
            var e = new JsonObject { ["code"] = code, ["message"] = message + " [" + code + "] Reason[" + reason + "]", ["errors"] = new JsonArray(new JsonObject { ["message"] = message, ["domain"] = domain, ["reason"] = reason }) };
            return Response.Json(new JsonObject { ["error"] = e }.ToJsonString(), code);
        }

        private static string Now => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

        private static string Iso(string date)
        {
            return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        private static string Etag(string id)
        {
            return "\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(id)).TrimEnd('=') + "\"";
        }

        private Response DataApi(Request r)
        {
            if (r.Path.StartsWith("/upload/youtube/v3/videos"))
            {
                return Upload(r);
            }
            if (!r.Path.StartsWith("/youtube/v3/"))
            {
                return Response.NotFound();
            }
            var user = UserOf(r);
            var auth = r.Header("Authorization");
            if (auth != null && user == null)
            {
                return Error(401, "authError", "Invalid Credentials", "global");
            }
            if (user == null && string.IsNullOrEmpty(r.Q("key")))
            {
                return Error(403, "forbidden", "The request is missing a valid API key.", "global");
            }
            var needsUser = r.Method != "GET" || r.Q("mine") == "true" || r.Q("myRating") != null || r.Path.EndsWith("/getRating");
            if (needsUser && user == null)
            {
                return Error(401, "required", "Login Required.", "global");
            }
            JsonObject body = null;
            if (r.Method == "POST" && r.Body.Length > 0)
            {
                body = JsonNode.Parse(r.Text) as JsonObject;
            }
            var ids = (r.Q("id") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            switch (r.Method + " " + r.Path.Substring(12))
            {
                case "GET videos":
                    return Videos(r, user, ids);
                case "POST videos/rate":
                    return Rate(r, user);
                case "GET videos/getRating":
                    return List("youtube#videoGetRatingResponse", ids.Where(i => _c.Video(i) != null).Select(i => (JsonNode)new JsonObject { ["videoId"] = i, ["rating"] = _c.Ratings.GetValueOrDefault(i) ?? "none" }), r, 50);
                case "DELETE videos":
                    var video = _c.Video(r.Q("id") ?? "");
                    if (video == null || video.ChannelId != user)
                    {
                        return Error(video == null ? 404 : 403, video == null ? "videoNotFound" : "forbidden", "The video that you are trying to delete cannot be found.");
                    }
                    _c.Videos.Remove(video);
                    foreach (var pl in _c.Playlists)
                    {
                        pl.Items.RemoveAll(i => i.VideoId == video.Id);
                    }
                    return Response.NoContent();
                case "GET videoCategories":
                    return List("youtube#videoCategoryListResponse", _c.Categories.Where(c => (ids.Length == 0 || ids.Contains(c.Id)) && (c.Regions == null || r.Q("regionCode") == null || c.Regions.Contains(r.Q("regionCode")))).Select(c => (JsonNode)new JsonObject
                    {
                        ["kind"] = "youtube#videoCategory", ["etag"] = Etag(c.Id), ["id"] = c.Id,
                        ["snippet"] = new JsonObject { ["channelId"] = "UCBR8-60-B28hp2BmDPdntcQ", ["title"] = c.Title, ["assignable"] = c.Assignable },
                    }), r, 1000);
                case "GET guideCategories":
                    return List("youtube#guideCategoryListResponse", _c.Channels.Select(c => c.CategoryId).Distinct().Select(g => (JsonNode)new JsonObject
                    {
                        ["kind"] = "youtube#guideCategory", ["etag"] = Etag(g), ["id"] = g,
                        ["snippet"] = new JsonObject { ["channelId"] = "UCBR8-60-B28hp2BmDPdntcQ", ["title"] = GuideTitle(g) },
                    }), r, 1000);
                case "GET channels":
                    IEnumerable<ChannelInfo> chans = r.Q("mine") == "true" ? new[] { _c.Channel(user) }
                        : r.Q("forUsername") != null ? _c.Channels.Where(c => string.Equals(c.Username, r.Q("forUsername"), StringComparison.OrdinalIgnoreCase))
                        : r.Q("categoryId") != null ? _c.Channels.Where(c => c.CategoryId == r.Q("categoryId"))
                        : ids.Select(i => _c.Channels.FirstOrDefault(c => c.Id == i)).Where(c => c != null);
                    return List("youtube#channelListResponse", chans.Select(c => ChannelJson(c, r)), r);
                case "GET activities":
                    var acts = _c.Uploads(r.Q("mine") == "true" ? user : null).OrderByDescending(v => v.Published);
                    return List("youtube#activityListResponse", acts.Select(v => (JsonNode)new JsonObject
                    {
                        ["kind"] = "youtube#activity", ["etag"] = Etag("a" + v.Id), ["id"] = "AC" + v.Id,
                        ["snippet"] = Snippet(v, new JsonObject { ["type"] = "upload" }), ["contentDetails"] = new JsonObject { ["upload"] = new JsonObject { ["videoId"] = v.Id } },
                    }), r);
                case "GET subscriptions":
                    var subs = _c.Subscriptions.AsEnumerable();
                    if (r.Q("forChannelId") != null)
                    {
                        var wanted = r.Q("forChannelId").Split(',');
                        subs = subs.Where(s => wanted.Contains(s.ChannelId));
                    }
                    if (r.Q("mine") != "true")
                    {
                        return Error(403, "subscriptionForbidden", "The requester is not allowed to access the requested subscriptions.");
                    }
                    return List("youtube#subscriptionListResponse", subs.Select(s => SubscriptionJson(s, user)), r);
                case "POST subscriptions":
                    var target = _c.Channel((string)body?["snippet"]?["resourceId"]?["channelId"] ?? "");
                    if (target == null)
                    {
                        return Error(404, "publisherNotFound", "The resource identified by the request's publisher parameter cannot be found.");
                    }
                    if (_c.Subscriptions.Any(s => s.ChannelId == target.Id))
                    {
                        return Error(400, "subscriptionDuplicate", "The subscription that you are trying to create already exists.");
                    }
                    var sub = new SubscriptionInfo { Id = _c.NewId("SB", 43), ChannelId = target.Id };
                    _c.Subscriptions.Add(sub);
                    return Response.Json(SubscriptionJson(sub, user).ToJsonString());
                case "DELETE subscriptions":
                    return _c.Subscriptions.RemoveAll(s => s.Id == r.Q("id")) > 0 ? Response.NoContent() : Error(404, "subscriptionNotFound", "The subscription that you are trying to delete cannot be found.");
                case "GET playlists":
                    var pls = r.Q("mine") == "true" ? _c.PlaylistsOf(user)
                        : ids.Select(_c.Playlist).Where(p => p != null && (p.Privacy == "public" || p.ChannelId == user));
                    return List("youtube#playlistListResponse", pls.Select(PlaylistJson), r);
                case "POST playlists":
                    var created = new PlaylistInfo
                    {
                        Id = _c.NewId("PL", 34), Title = (string)body?["snippet"]?["title"] ?? "Untitled", Description = (string)body?["snippet"]?["description"] ?? "",
                        ChannelId = user, Privacy = (string)body?["status"]?["privacyStatus"] ?? "public",
                    };
                    _c.Playlists.Add(created);
                    return Response.Json(PlaylistJson(created).ToJsonString());
                case "DELETE playlists":
                    return _c.Playlists.RemoveAll(p => p.Id == r.Q("id") && p.ChannelId == user && p.Id.StartsWith("PL")) > 0 ? Response.NoContent() : Error(404, "playlistNotFound", "The playlist identified with the request's id parameter cannot be found.");
                case "GET playlistItems":
                    var list = _c.Playlist(r.Q("playlistId"));
                    if (list == null || (list.Privacy != "public" && list.ChannelId != user))
                    {
                        return Error(404, "playlistNotFound", "The playlist identified with the request's playlistId parameter cannot be found.");
                    }
                    return List("youtube#playlistItemListResponse", list.Items.Where(i => _c.Video(i.VideoId) != null && (ids.Length == 0 || ids.Contains(i.Id))).Select((i, n) => ItemJson(list, i, n)), r);
                case "POST playlistItems":
                    return AddToPlaylist(body, user);
                case "DELETE playlistItems":
                    var owner = _c.Playlists.FirstOrDefault(p => p.ChannelId == user && p.Items.Any(i => i.Id == r.Q("id")));
                    if (owner == null)
                    {
                        return Error(404, "playlistItemNotFound", "Playlist item not found.");
                    }
                    owner.Items.RemoveAll(i => i.Id == r.Q("id"));
                    return Response.NoContent();
                case "POST commentThreads":
                    var top = body?["snippet"]?["topLevelComment"]?["snippet"];
                    var on = _c.Video((string)body?["snippet"]?["videoId"] ?? "");
                    if (on == null)
                    {
                        return Error(404, "videoNotFound", "The video identified by the videoId parameter could not be found.");
                    }
                    var thread = NewComment(user, (string)top?["textOriginal"] ?? (string)top?["textDisplay"] ?? "", on.Id, null);
                    _c.Comments.Insert(0, thread);
                    return Response.Json(ThreadJson(thread).ToJsonString());
                case "POST comments":
                    var parentId = (string)body?["snippet"]?["parentId"] ?? "";
                    var to = _c.Comments.FirstOrDefault(c => c.Id == parentId);
                    if (to == null)
                    {
                        return Error(404, "parentCommentNotFound", "The parent comment could not be found.");
                    }
                    var reply = NewComment(user, (string)body["snippet"]["textOriginal"] ?? (string)body["snippet"]["textDisplay"] ?? "", to.VideoId, to.Id);
                    to.Replies.Add(reply);
                    return Response.Json(CommentJson(reply).ToJsonString());
                case "GET search":
                    return Search(r);
            }
            return Error(404, "notFound", "Not Found", "global");
        }

        private Response List(string kind, IEnumerable<JsonNode> all, Request r, int pageSize = 5)
        {
            var items = all.ToList();
            if (int.TryParse(r.Q("maxResults"), out var max))
            {
                pageSize = Math.Max(0, max);
            }
            var token = r.Q("pageToken");
            var from = token != null && token.StartsWith("CAUQ") && int.TryParse(token.Substring(4), out var f) ? f : 0;
            var o = new JsonObject { ["kind"] = kind, ["etag"] = Etag(kind + from) };
            if (from + pageSize < items.Count)
            {
                o["nextPageToken"] = "CAUQ" + (from + pageSize);
            }
            o["items"] = new JsonArray(items.Skip(from).Take(pageSize).Select(i => i.DeepClone()).ToArray());
            return Response.Json(o.ToJsonString());
        }

        private static bool Wants(Request r, string part)
        {
            return (r.Q("part") ?? "").Split(',').Any(p => p.Trim() == part);
        }

        private static JsonObject Thumbs(string baseUrl, bool video)
        {
            var o = new JsonObject();
            var sizes = video ? new[] { ("default", "default", 120, 90), ("medium", "mqdefault", 320, 180), ("high", "hqdefault", 480, 360), ("standard", "sddefault", 640, 480) }
                : new[] { ("default", "s88", 88, 88), ("medium", "s240", 240, 240), ("high", "s800", 800, 800) };
            foreach (var (name, file, w, h) in sizes)
            {
                o[name] = new JsonObject { ["url"] = video ? baseUrl + file + ".jpg" : baseUrl + "?" + file, ["width"] = w, ["height"] = h };
            }
            return o;
        }

        private JsonObject Snippet(VideoInfo v, JsonObject extra = null)
        {
            var ch = _c.Channel(v.ChannelId);
            var o = extra ?? new JsonObject();
            o["publishedAt"] = Iso(v.Published);
            o["channelId"] = ch.Id;
            o["title"] = v.Title;
            o["description"] = v.Description;
            o["thumbnails"] = Thumbs("https://i.ytimg.com/vi/" + v.Id + "/", true);
            o["channelTitle"] = ch.Title;
            return o;
        }

        private JsonNode VideoJson(VideoInfo v, Request r)
        {
            var o = new JsonObject { ["kind"] = "youtube#video", ["etag"] = Etag(v.Id), ["id"] = v.Id };
            if (Wants(r, "snippet"))
            {
                var s = Snippet(v);
                s["tags"] = new JsonArray(v.Tags.Select(t => (JsonNode)t).ToArray());
                s["categoryId"] = v.CategoryId;
                s["liveBroadcastContent"] = "none";
                s["localized"] = new JsonObject { ["title"] = v.Title, ["description"] = v.Description };
                o["snippet"] = s;
            }
            if (Wants(r, "contentDetails"))
            {
                o["contentDetails"] = new JsonObject
                {
                    ["duration"] = XmlConvert.ToString(TimeSpan.FromSeconds(v.Duration)),
                };
            }
            if (Wants(r, "statistics"))
            {
                o["statistics"] = new JsonObject
                {
                    ["viewCount"] = v.Views.ToString(), ["likeCount"] = v.Likes.ToString(), ["dislikeCount"] = v.Dislikes.ToString(),
                };
            }
            if (Wants(r, "status"))
            {
                o["status"] = new JsonObject { ["uploadStatus"] = "processed", ["privacyStatus"] = v.Privacy, ["license"] = "youtube", ["embeddable"] = true, ["publicStatsViewable"] = true };
            }
            return o;
        }

        private Response Videos(Request r, string user, string[] ids)
        {
            IEnumerable<VideoInfo> videos;
            if (ids.Length > 0)
            {
                videos = ids.Select(_c.Video).Where(v => v != null && (v.Privacy != "private" || v.ChannelId == user));
            }
            else if (r.Q("chart") == "mostPopular")
            {
                videos = Trending().Where(v => v.Regions.Contains(r.Q("regionCode") ?? _c.Country) && (r.Q("videoCategoryId") == null || v.CategoryId == r.Q("videoCategoryId")));
            }
            else if (r.Q("myRating") != null)
            {
                videos = _c.Ratings.Where(x => x.Value == r.Q("myRating")).Select(x => _c.Video(x.Key)).Where(v => v != null);
            }
            else
            {
                return Error(400, "missingRequiredParameter", "No filter selected. Expected one of: id, chart, myRating", "youtube.parameter");
            }
            return List("youtube#videoListResponse", videos.Select(v => VideoJson(v, r)), r, ids.Length > 0 ? 50 : 5);
        }

        private Response Rate(Request r, string user)
        {
            var v = _c.Video(r.Q("id") ?? "");
            var rating = r.Q("rating");
            if (v == null)
            {
                return Error(404, "videoNotFound", "The video that you are trying to rate cannot be found.");
            }
            if (rating != "like" && rating != "dislike" && rating != "none")
            {
                return Error(400, "invalidRating", "The request contained an unexpected value for the rating parameter.");
            }
            var old = _c.Ratings.GetValueOrDefault(v.Id);
            if (old == "like")
            {
                v.Likes--;
            }
            else if (old == "dislike")
            {
                v.Dislikes--;
            }
            if (rating == "none")
            {
                _c.Ratings.Remove(v.Id);
                return Response.NoContent();
            }
            _c.Ratings[v.Id] = rating;
            if (rating == "like")
            {
                v.Likes++;
            }
            else
            {
                v.Dislikes++;
            }
            return Response.NoContent();
        }

        private static string GuideTitle(string id)
        {
            var b = id.Substring(2).Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(b.PadRight(b.Length + (4 - b.Length % 4) % 4, '=')));
        }

        private JsonNode ChannelJson(ChannelInfo c, Request r)
        {
            var o = new JsonObject { ["kind"] = "youtube#channel", ["etag"] = Etag(c.Id), ["id"] = c.Id };
            if (Wants(r, "snippet"))
            {
                o["snippet"] = new JsonObject
                {
                    ["title"] = c.Title, ["description"] = c.Description, ["customUrl"] = c.Username, ["publishedAt"] = Iso(c.Published),
                    ["thumbnails"] = Thumbs(c.Thumb, false), ["localized"] = new JsonObject { ["title"] = c.Title, ["description"] = c.Description },
                };
            }
            if (Wants(r, "contentDetails"))
            {
                var rel = new JsonObject();
                if (c.Id == _c.User.ChannelId)
                {
                    rel["likes"] = _c.LikesId;
                    rel["favorites"] = _c.FavoritesId;
                }
                rel["uploads"] = "UU" + c.Id.Substring(2);
                if (c.Id == _c.User.ChannelId)
                {
                    rel["watchHistory"] = _c.HistoryId;
                    rel["watchLater"] = _c.WatchLaterId;
                }
                o["contentDetails"] = new JsonObject { ["relatedPlaylists"] = rel };
            }
            return o;
        }

        private JsonNode SubscriptionJson(SubscriptionInfo s, string user)
        {
            var c = _c.Channel(s.ChannelId);
            return new JsonObject
            {
                ["kind"] = "youtube#subscription", ["etag"] = Etag(s.Id), ["id"] = s.Id,
                ["snippet"] = new JsonObject
                {
                    ["publishedAt"] = Iso(c.Published), ["title"] = c.Title, ["description"] = c.Description, ["channelId"] = user,
                    ["resourceId"] = new JsonObject { ["kind"] = "youtube#channel", ["channelId"] = c.Id }, ["thumbnails"] = Thumbs(c.Thumb, false),
                },
                ["contentDetails"] = new JsonObject { ["totalItemCount"] = _c.Uploads(c.Id).Count(), ["newItemCount"] = 0, ["activityType"] = "all" },
            };
        }

        private JsonNode PlaylistJson(PlaylistInfo p)
        {
            var first = _c.VideosOf(p).FirstOrDefault();
            var ch = _c.Channel(p.ChannelId);
            return new JsonObject
            {
                ["kind"] = "youtube#playlist", ["etag"] = Etag(p.Id), ["id"] = p.Id,
                ["snippet"] = new JsonObject
                {
                    ["publishedAt"] = Iso(ch.Published), ["channelId"] = ch.Id, ["title"] = p.Title, ["description"] = p.Description, ["channelTitle"] = ch.Title,
                    ["thumbnails"] = Thumbs("https://i.ytimg.com/vi/" + (first?.Id ?? "no_thumbnail") + "/", true), ["localized"] = new JsonObject { ["title"] = p.Title, ["description"] = p.Description },
                },
                ["status"] = new JsonObject { ["privacyStatus"] = p.Privacy },
                ["contentDetails"] = new JsonObject { ["itemCount"] = p.Items.Count },
            };
        }

        private JsonNode ItemJson(PlaylistInfo p, PlaylistEntry e, int position)
        {
            var v = _c.Video(e.VideoId);
            var s = Snippet(v);
            s["channelId"] = p.ChannelId;
            s["channelTitle"] = _c.Channel(p.ChannelId).Title;
            s["playlistId"] = p.Id;
            s["position"] = position;
            s["resourceId"] = new JsonObject { ["kind"] = "youtube#video", ["videoId"] = v.Id };
            s["videoOwnerChannelId"] = v.ChannelId;
            return new JsonObject
            {
                ["kind"] = "youtube#playlistItem", ["etag"] = Etag(e.Id), ["id"] = e.Id, ["snippet"] = s,
                ["contentDetails"] = new JsonObject { ["videoId"] = v.Id, ["videoPublishedAt"] = Iso(v.Published) },
                ["status"] = new JsonObject { ["privacyStatus"] = v.Privacy },
            };
        }

        private Response AddToPlaylist(JsonObject body, string user)
        {
            var playlistId = (string)body?["snippet"]?["playlistId"] ?? "";
            var v = _c.Video((string)body?["snippet"]?["resourceId"]?["videoId"] ?? "");
            if (v == null)
            {
                return Error(404, "videoNotFound", "Video not found.");
            }
            if (playlistId == _c.LikesId)
            {
                _c.Ratings[v.Id] = "like";
                v.Likes++;
            }
            else
            {
                var p = _c.Playlists.FirstOrDefault(x => x.Id == playlistId);
                if (p == null || p.ChannelId != user)
                {
                    return Error(404, "playlistNotFound", "Playlist not found.");
                }
                p.Items.Add(new PlaylistEntry { Id = _c.NewId("PI", 48), VideoId = v.Id });
            }
            var list = _c.Playlist(playlistId);
            var entry = list.Items.Last(i => i.VideoId == v.Id);
            return Response.Json(ItemJson(list, entry, list.Items.IndexOf(entry)).ToJsonString());
        }

        private CommentInfo NewComment(string user, string text, string videoId, string parentId)
        {
            var id = parentId == null ? _c.NewId("Ugz", 26) : parentId + "." + _c.NewId("9", 22);
            return new CommentInfo { Id = id, VideoId = videoId, ParentId = parentId, Author = _c.Channel(user).Title, AuthorChannelId = user, Text = text, Published = Now };
        }

        private JsonObject CommentJson(CommentInfo c)
        {
            var ch = _c.Channel(c.AuthorChannelId);
            var s = new JsonObject
            {
                ["authorDisplayName"] = c.Author, ["authorProfileImageUrl"] = ch?.Thumb ?? "https://yt3.ggpht.com/" + c.AuthorChannelId + "/photo.jpg",
                ["authorChannelUrl"] = "http://www.youtube.com/channel/" + c.AuthorChannelId, ["authorChannelId"] = new JsonObject { ["value"] = c.AuthorChannelId },
                ["textDisplay"] = c.Text, ["textOriginal"] = c.Text, ["canRate"] = true, ["viewerRating"] = "none",
                ["likeCount"] = c.Likes, ["publishedAt"] = Now, ["updatedAt"] = Now,
            };
            if (c.ParentId != null)
            {
                s["parentId"] = c.ParentId;
            }
            return new JsonObject { ["kind"] = "youtube#comment", ["etag"] = Etag(c.Id), ["id"] = c.Id, ["snippet"] = s };
        }

        private JsonNode ThreadJson(CommentInfo c)
        {
            var v = _c.Video(c.VideoId);
            return new JsonObject
            {
                ["kind"] = "youtube#commentThread", ["etag"] = Etag("t" + c.Id), ["id"] = c.Id,
                ["snippet"] = new JsonObject
                {
                    ["channelId"] = v?.ChannelId, ["videoId"] = c.VideoId, ["topLevelComment"] = CommentJson(c), ["canReply"] = true, ["totalReplyCount"] = c.Replies.Count, ["isPublic"] = true,
                },
            };
        }

        private Response Search(Request r)
        {
            var q = (r.Q("q") ?? "").ToLowerInvariant();
            var words = q.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var types = (r.Q("type") ?? "video,channel,playlist").Split(',');
            var results = new List<JsonNode>();
            if (types.Contains("video"))
            {
                results.AddRange(_c.Search(q).Select(v => (JsonNode)new JsonObject
                {
                    ["kind"] = "youtube#searchResult", ["etag"] = Etag("s" + v.Id), ["id"] = new JsonObject { ["kind"] = "youtube#video", ["videoId"] = v.Id },
                    ["snippet"] = Snippet(v, new JsonObject { ["liveBroadcastContent"] = "none" }),
                }));
            }
            if (types.Contains("channel"))
            {
                results.AddRange(_c.Channels.Where(c => words.All(w => (c.Title + " " + c.Description + " " + c.Username).ToLowerInvariant().Contains(w))).Select(c => (JsonNode)new JsonObject
                {
                    ["kind"] = "youtube#searchResult", ["etag"] = Etag("s" + c.Id), ["id"] = new JsonObject { ["kind"] = "youtube#channel", ["channelId"] = c.Id },
                    ["snippet"] = new JsonObject { ["publishedAt"] = Iso(c.Published), ["channelId"] = c.Id, ["title"] = c.Title, ["description"] = c.Description, ["thumbnails"] = Thumbs(c.Thumb, false), ["channelTitle"] = c.Title, ["liveBroadcastContent"] = "none" },
                }));
            }
            if (types.Contains("playlist"))
            {
                var pls = _c.Playlists.Where(p => p.Id.StartsWith("PL") && p.Privacy == "public" && words.All(w => (p.Title + " " + p.Description + " " + _c.Channel(p.ChannelId).Title).ToLowerInvariant().Contains(w)));
                results.AddRange(pls.Select(p =>
                {
                    var o = (JsonObject)PlaylistJson(p);
                    return (JsonNode)new JsonObject { ["kind"] = "youtube#searchResult", ["etag"] = Etag("s" + p.Id), ["id"] = new JsonObject { ["kind"] = "youtube#playlist", ["playlistId"] = p.Id }, ["snippet"] = o["snippet"].DeepClone() };
                }));
            }
            return List("youtube#searchListResponse", results, r);
        }

        private Response Upload(Request r)
        {
            var sessionId = r.Q("upload_id");
            if (r.Method == "POST" && r.Q("uploadType") == "resumable")
            {
                var user = UserOf(r);
                if (user == null)
                {
                    return Error(401, "required", "Login Required.", "global");
                }
                long.TryParse(r.Header("X-Upload-Content-Length"), out var total);
                var id = _c.NewId("up", 32);
                _uploads[id] = (r.Body.Length > 0 ? JsonNode.Parse(r.Text) : new JsonObject(), total, new MemoryStream(), user);
                return new Response().With("Location", "https://www.googleapis.com/upload/youtube/v3/videos?uploadType=resumable&part=" + Uri.EscapeDataString(r.Q("part") ?? "snippet") + "&upload_id=" + id);
            }
            if (r.Method != "PUT" || sessionId == null || !_uploads.TryGetValue(sessionId, out var up))
            {
                return Error(404, "notFound", "Upload session not found.", "global");
            }
            var range = r.Header("Content-Range") ?? "";
            var slash = range.LastIndexOf('/');
            if (slash > 0 && long.TryParse(range.Substring(slash + 1), out var declared))
            {
                up.Total = declared;
                _uploads[sessionId] = up;
            }
            if (!range.StartsWith("bytes *"))
            {
                up.Data.Write(r.Body);
            }
            if (up.Data.Length < up.Total)
            {
                var res = new Response { Status = 308, ContentType = null };
                return up.Data.Length > 0 ? res.With("Range", "bytes=0-" + (up.Data.Length - 1)) : res;
            }
            _uploads.Remove(sessionId);
            var snippet = up.Meta?["snippet"];
            var v = new VideoInfo
            {
                Id = _c.NewId("", 11), Title = (string)snippet?["title"] ?? "Untitled", Description = (string)snippet?["description"] ?? "", ChannelId = up.User,
                CategoryId = (string)snippet?["categoryId"] ?? "22", Published = Now, Duration = 60, Privacy = (string)up.Meta?["status"]?["privacyStatus"] ?? "public",
                Tags = (snippet?["tags"] as JsonArray)?.Select(t => (string)t).ToList() ?? new List<string>(), Itags = new List<int> { 18, 160, 133, 140 },
            };
            _c.Videos.Add(v);
            r.Query["part"] = "snippet,status,contentDetails,statistics";
            return Response.Json(VideoJson(v, r).ToJsonString());
        }
    }
}
