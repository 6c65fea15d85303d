// Stand-in for the remote servers' data: channels, videos, playlists, comments and the signed-in user, seeded from catalog.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PerfectTube.Stubs.Server
{
    public sealed class Catalog
    {
        public string Country { get; set; }
        public UserInfo User { get; set; }
        public List<ChannelInfo> Channels { get; set; } = new List<ChannelInfo>();
        public List<VideoInfo> Videos { get; set; } = new List<VideoInfo>();
        public List<PlaylistInfo> Playlists { get; set; } = new List<PlaylistInfo>();
        public List<CommentInfo> Comments { get; set; } = new List<CommentInfo>();
        public List<CategoryInfo> Categories { get; set; } = new List<CategoryInfo>();
        public List<SubscriptionInfo> Subscriptions { get; set; } = new List<SubscriptionInfo>();
        public Dictionary<string, string> Ratings { get; set; } = new Dictionary<string, string>();
        public List<ApiKeyInfo> Keys { get; set; } = new List<ApiKeyInfo>();
        public List<Dictionary<string, string>> Apps { get; set; } = new List<Dictionary<string, string>>();

        internal Dictionary<string, string> Codes { get; } = new Dictionary<string, string>();
        internal Dictionary<string, string> AccessTokens { get; } = new Dictionary<string, string>();
        internal Dictionary<string, string> RefreshTokens { get; } = new Dictionary<string, string>();
        private int _counter;
        private readonly Random _random = new Random(7);

        internal static Catalog Load(string path)
        {
            var c = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            foreach (var p in c.Playlists)
            {
                foreach (var item in p.Items.Where(i => i.Id == null))
                {
                    item.Id = c.NewId("PI", 24);
                }
            }
            foreach (var s in c.Subscriptions.Where(s => s.Id == null))
            {
                s.Id = c.NewId("SB", 24);
            }
            return c;
        }

        internal string NewId(string prefix, int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_-";
            var id = prefix + (++_counter).ToString();
            while (id.Length < length)
            {
                id += chars[_random.Next(chars.Length)];
            }
            return id.Substring(0, length);
        }

        internal ChannelInfo Channel(string id)
        {
            return Channels.FirstOrDefault(c => c.Id == id || string.Equals(c.Username, id, StringComparison.OrdinalIgnoreCase));
        }

        internal VideoInfo Video(string id)
        {
            return Videos.FirstOrDefault(v => v.Id == id);
        }

        internal string Suffix => User.ChannelId.Substring(2);
        internal string LikesId => "LL" + Suffix;
        internal string FavoritesId => "FL" + Suffix;
        internal string HistoryId => "HL" + Suffix;
        internal string WatchLaterId => "WL";

        internal IEnumerable<VideoInfo> Uploads(string channelId)
        {
            return Videos.Where(v => v.ChannelId == channelId);
        }

        internal PlaylistInfo Playlist(string id)
        {
            if (id == null)
            {
                return null;
            }
            var stored = Playlists.FirstOrDefault(p => p.Id == id);
            if (stored != null)
            {
                return stored;
            }
            if (id.Length == 24 && id.StartsWith("UU"))
            {
                var ch = Channel("UC" + id.Substring(2));
                if (ch != null)
                {
                    return Virtual(id, "Uploads from " + ch.Title, ch.Id, Uploads(ch.Id).Select(v => v.Id));
                }
            }
            if (id == LikesId)
            {
                return Virtual(id, "Liked videos", User.ChannelId, Ratings.Where(r => r.Value == "like").Select(r => r.Key));
            }
            return null;
        }

        private static PlaylistInfo Virtual(string id, string title, string channelId, IEnumerable<string> videoIds)
        {
            return new PlaylistInfo
            {
                Id = id,
                Title = title,
                ChannelId = channelId,
                Privacy = "public",
                Items = videoIds.Select(v => new PlaylistEntry { Id = "PI" + id.Substring(2, 10) + v, VideoId = v }).ToList(),
            };
        }

        internal IEnumerable<PlaylistInfo> PlaylistsOf(string channelId)
        {
            return Playlists.Where(p => p.ChannelId == channelId && p.Id.StartsWith("PL"));
        }

        internal IEnumerable<VideoInfo> VideosOf(PlaylistInfo p)
        {
            return p.Items.Select(i => Video(i.VideoId)).Where(v => v != null);
        }

        internal IEnumerable<VideoInfo> Search(string query)
        {
            var words = (query ?? "").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return Videos.Where(v => v.Privacy != "private" && words.All(w => v.Matches(this, w)));
        }

        internal IEnumerable<VideoInfo> SubscriptionFeed()
        {
            var subs = Subscriptions.Select(s => s.ChannelId).ToHashSet();
            return Videos.Where(v => subs.Contains(v.ChannelId)).OrderByDescending(v => v.Published);
        }
    }

    public sealed class UserInfo
    {
        public string ChannelId { get; set; }
    }

    public sealed class ChannelInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Username { get; set; }
        public long Subscribers { get; set; }
        public string CategoryId { get; set; }
        public string Published { get; set; }

        internal string Thumb => "https://yt3.ggpht.com/" + Id + "/photo.jpg";
    }

    public sealed class VideoInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ChannelId { get; set; }
        public long Views { get; set; }
        public long Likes { get; set; }
        public long Dislikes { get; set; }
        public int Duration { get; set; }
        public string CategoryId { get; set; }
        public string Published { get; set; }
        public string Privacy { get; set; } = "public";
        public List<string> Tags { get; set; } = new List<string>();
        public List<int> Itags { get; set; } = new List<int>();
        public List<string> Regions { get; set; } = new List<string>();
        public Dictionary<string, List<string>> Captions { get; set; } = new Dictionary<string, List<string>>();

        internal bool Matches(Catalog c, string word)
        {
            return (Title + " " + Description + " " + string.Join(" ", Tags) + " " + c.Channel(ChannelId)?.Title).ToLowerInvariant().Contains(word);
        }
    }

    public sealed class PlaylistInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; } = "";
        public string ChannelId { get; set; }
        public string Privacy { get; set; } = "public";
        public List<PlaylistEntry> Items { get; set; } = new List<PlaylistEntry>();
    }

    public sealed class PlaylistEntry
    {
        public string Id { get; set; }
        public string VideoId { get; set; }
    }

    public sealed class CommentInfo
    {
        public string Id { get; set; }
        public string VideoId { get; set; }
        public string ParentId { get; set; }
        public string Author { get; set; }
        public string AuthorChannelId { get; set; }
        public string Text { get; set; }
        public int Likes { get; set; }
        public string Published { get; set; }
        public List<CommentInfo> Replies { get; set; } = new List<CommentInfo>();
    }

    public sealed class CategoryInfo
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public bool Assignable { get; set; }
        public List<string> Regions { get; set; }
    }

    public sealed class SubscriptionInfo
    {
        public string Id { get; set; }
        public string ChannelId { get; set; }
    }

    public sealed class ApiKeyInfo
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ApiKey { get; set; }
    }
}
