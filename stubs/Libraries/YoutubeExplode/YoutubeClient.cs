// Stand-in for YoutubeExplode.YoutubeClient (the app's fork of YoutubeExplode 4.x): reads youtube.com's pages and JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using YoutubeExplode.Internal;
using YoutubeExplode.Models;

namespace YoutubeExplode
{
    public class YoutubeClient
    {
        private const int UploadsPageSize = 20;

        private readonly HttpClient _httpClient;

        public YoutubeClient()
        {
            _httpClient = new HttpClient();
        }

        public static bool ValidateChannelId(string channelId)
        {
            return !string.IsNullOrWhiteSpace(channelId) && channelId.StartsWith("UC", StringComparison.Ordinal) && channelId.Length == 24
                && !Regex.IsMatch(channelId, "[^0-9a-zA-Z_\\-]");
        }

        public async Task<Video> GetVideoAsync(string videoId)
        {
            var eurl = WebUtility.UrlEncode($"https://youtube.googleapis.com/v/{videoId}");
            var info = ParseForm(await GetStringAsync($"https://www.youtube.com/get_video_info?video_id={videoId}&el=embedded&eurl={eurl}&hl=en"));
            if (!info.TryGetValue("player_response", out var playerResponseRaw))
            {
                throw new InvalidOperationException($"Video [{videoId}] is unavailable.");
            }
            var playerResponse = JToken.Parse(playerResponseRaw);
            var status = playerResponse.SelectToken("playabilityStatus.status")?.Value<string>();
            var details = playerResponse["videoDetails"];
            if (details == null || (status != null && !string.Equals(status, "OK", StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException($"Video [{videoId}] is unavailable.");
            }

            var channelId = details["channelId"]?.Value<string>();
            var video = new Video
            {
                Id = videoId,
                Title = details["title"]?.Value<string>(),
                Author = details["author"]?.Value<string>(),
                AuthorUsername = channelId,
                Description = details["shortDescription"]?.Value<string>(),
                Duration = TimeSpan.FromSeconds(details["lengthSeconds"]?.Value<double>() ?? 0),
                Thumbnails = new ThumbnailSet(videoId),
                Statistics = new Statistics(ParseLong(details["viewCount"]?.Value<string>()), 0, 0),
                RelatedVideos = new List<Video>()
            };

            var page = new HtmlDocument();
            page.LoadHtml(await GetStringAsync($"https://www.youtube.com/watch?v={videoId}&disable_polymer=true&bpctr=9999999999&hl=en"));
            var root = page.DocumentNode;
            var published = FindMeta(root, "itemprop", "datePublished");
            if (published != null)
            {
                video.UploadDateText = published;
            }
            var description = root.Descendants("p").FirstOrDefault(n => n.Id == "eow-description");
            if (description != null)
            {
                video.Description = WebUtility.HtmlDecode(description.InnerText);
            }
            var views = FindMeta(root, "itemprop", "interactionCount");
            if (views != null)
            {
                video.Statistics.ViewCount = ParseLong(views);
            }
            video.Statistics.LikeCount = ParseLong(FindByClass(root, "button", "like-button-renderer-like-button")?.InnerText);
            video.Statistics.DislikeCount = ParseLong(FindByClass(root, "button", "like-button-renderer-dislike-button")?.InnerText);
            video.RelatedVideos = ParseRelatedVideos(root, videoId);
            return video;
        }

        public async Task<Playlist> GetPlaylistAsync(string playlistId, int maxVideos = int.MaxValue)
        {
            var playlist = new Playlist { Id = playlistId };
            var videos = new List<Video>();
            var ids = new HashSet<string>();
            var index = 0;
            while (videos.Count < maxVideos)
            {
                var json = JToken.Parse(await GetStringAsync(
                    $"https://www.youtube.com/list_ajax?style=json&action_get_list=1&list={playlistId}&index={index}&hl=en"));
                if (index == 0)
                {
                    playlist.Title = json["title"]?.Value<string>() ?? string.Empty;
                    playlist.Author = json["author"]?.Value<string>() ?? string.Empty;
                    playlist.Description = json["description"]?.Value<string>() ?? string.Empty;
                }
                var added = 0;
                foreach (var video in ParseVideoList(json))
                {
                    if (ids.Add(video.Id))
                    {
                        videos.Add(video);
                        added++;
                    }
                }
                if (added == 0)
                {
                    break;
                }
                index += added;
            }
            playlist.Videos = videos;
            return playlist;
        }

        public async Task<IEnumerable<Video>> SearchVideosAsync(string query, int maxPages = 1, int page = 1)
        {
            var videos = new List<Video>();
            for (var p = page; p < page + maxPages; p++)
            {
                var json = JToken.Parse(await GetStringAsync(
                    $"https://www.youtube.com/search_ajax?style=json&search_query={WebUtility.UrlEncode(query)}&page={p}&hl=en"));
                var found = ParseVideoList(json).ToList();
                if (found.Count == 0)
                {
                    break;
                }
                videos.AddRange(found);
            }
            return videos;
        }

        public async Task<Channel> GetChannelAsync(string channelId)
        {
            var page = new HtmlDocument();
            page.LoadHtml(await GetStringAsync($"https://www.youtube.com/channel/{channelId}?hl=en"));
            var root = page.DocumentNode;
            var url = FindMeta(root, "property", "og:url");
            var id = url != null && url.Contains("channel/") ? url.SubstringAfter("channel/").SubstringUntil("?") : channelId;
            return new Channel(id, WebUtility.HtmlDecode(FindMeta(root, "property", "og:title") ?? string.Empty), FindMeta(root, "property", "og:image"))
            {
                Description = WebUtility.HtmlDecode(FindMeta(root, "property", "og:description") ?? string.Empty),
            };
        }

        public async Task<string> GetChannelIdAsync(string username)
        {
            var page = new HtmlDocument();
            page.LoadHtml(await GetStringAsync($"https://www.youtube.com/user/{username}?hl=en"));
            var url = FindMeta(page.DocumentNode, "property", "og:url");
            if (url == null || !url.Contains("channel/"))
            {
                throw new InvalidOperationException($"Could not find the channel of user [{username}].");
            }
            return url.SubstringAfter("channel/").SubstringUntil("?");
        }

        public async Task<IEnumerable<Video>> GetChannelUploadsPerPageAsync(string channelId, int page)
        {
            var uploads = await GetPlaylistAsync("UU" + channelId.SubstringAfter("UC"), (page + 1) * UploadsPageSize);
            return uploads.Videos.Skip(page * UploadsPageSize).Take(UploadsPageSize).ToList();
        }

        public async Task<IEnumerable<Playlist>> GetPlaylistsForChannel(string channelId)
        {
            var page = new HtmlDocument();
            page.LoadHtml(await GetStringAsync($"https://www.youtube.com/channel/{channelId}/playlists?view=1&flow=list&hl=en"));
            var playlists = new List<Playlist>();
            foreach (var link in page.DocumentNode.Descendants("a"))
            {
                var href = link.GetAttributeValue("href", string.Empty);
                if (!href.Contains("/playlist?list="))
                {
                    continue;
                }
                var id = href.SubstringAfter("list=").SubstringUntil("&");
                if (id.Length == 0 || playlists.Any(p => p.Id == id))
                {
                    continue;
                }
                var title = link.GetAttributeValue("title", null) ?? link.InnerText.Trim();
                playlists.Add(new Playlist { Id = id, Title = WebUtility.HtmlDecode(title), ChannelId = channelId });
            }
            return playlists;
        }

        private async Task<string> GetStringAsync(string url)
        {
            using (var response = await _httpClient.GetAsync(url))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        private static Dictionary<string, string> ParseForm(string raw)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in raw.Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                result[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
            }
            return result;
        }

        private static IEnumerable<Video> ParseVideoList(JToken json)
        {
            var items = json["video"] as JArray;
            if (items == null)
            {
                yield break;
            }
            foreach (var item in items)
            {
                var id = item["encrypted_id"]?.Value<string>();
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                yield return new Video
                {
                    Id = id,
                    Title = item["title"]?.Value<string>(),
                    Author = item["author"]?.Value<string>(),
                    Description = item["description"]?.Value<string>(),
                    UploadDateText = item["added"]?.Value<string>(),
                    Duration = TimeSpan.FromSeconds(item["length_seconds"]?.Value<double>() ?? 0),
                    Thumbnails = new ThumbnailSet(id),
                    Statistics = new Statistics(ParseLong(item["views"]?.ToString()), ParseLong(item["likes"]?.ToString()),
                        ParseLong(item["dislikes"]?.ToString()))
                };
            }
        }

        private static List<Video> ParseRelatedVideos(HtmlNode root, string videoId)
        {
            var related = new List<Video>();
            foreach (var item in root.Descendants("li").Where(n => HasClass(n, "related-list-item")))
            {
                var link = item.Descendants("a").FirstOrDefault(a => a.GetAttributeValue("href", string.Empty).Contains("/watch?v="));
                if (link == null)
                {
                    continue;
                }
                var id = link.GetAttributeValue("href", string.Empty).SubstringAfter("v=").SubstringUntil("&");
                if (id == videoId || related.Any(v => v.Id == id))
                {
                    continue;
                }
                var title = link.GetAttributeValue("title", null) ?? FindByClass(item, "span", "title")?.InnerText.Trim();
                var author = FindByClass(item, "span", "attribution");
                var time = FindByClass(item, "span", "video-time")?.InnerText.Trim();
                var authorId = item.Descendants().Select(n => n.GetAttributeValue("data-ytid", null)).FirstOrDefault(v => v != null);
                related.Add(new Video
                {
                    Id = id,
                    Title = WebUtility.HtmlDecode(title ?? string.Empty),
                    Author = WebUtility.HtmlDecode(author?.InnerText.Trim() ?? string.Empty),
                    AuthorUsername = authorId,
                    Duration = ParseDuration(time),
                    Thumbnails = new ThumbnailSet(id),
                    Statistics = new Statistics(0, 0, 0)
                });
            }
            return related;
        }

        private static string FindMeta(HtmlNode root, string attribute, string name)
        {
            return root.Descendants("meta").FirstOrDefault(n => n.GetAttributeValue(attribute, null) == name)?.GetAttributeValue("content", null);
        }

        private static HtmlNode FindByClass(HtmlNode root, string element, string className)
        {
            return root.Descendants(element).FirstOrDefault(n => HasClass(n, className));
        }

        private static bool HasClass(HtmlNode node, string className)
        {
            return node.GetAttributeValue("class", string.Empty).Split(' ').Contains(className);
        }

        private static long ParseLong(string value)
        {
            var digits = (value ?? string.Empty).StripNonDigit();
            return digits.Length > 0 && long.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out var result) ? result : 0;
        }

        private static TimeSpan ParseDuration(string value)
        {
            var seconds = 0;
            foreach (var part in (value ?? string.Empty).Split(':'))
            {
                if (!int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
                {
                    return TimeSpan.Zero;
                }
                seconds = seconds * 60 + number;
            }
            return TimeSpan.FromSeconds(seconds);
        }
    }
}
