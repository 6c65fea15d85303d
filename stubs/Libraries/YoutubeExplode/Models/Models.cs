// Stand-in for YoutubeExplode.Models (the app's fork of YoutubeExplode 4.x): mutable models that DataContractSerializer can keep.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace YoutubeExplode.Models
{
    [DataContract]
    public class Video
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Author { get; set; }
        [DataMember] public string AuthorUsername { get; set; }
        [DataMember] public string UploadDateText { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public ThumbnailSet Thumbnails { get; set; }
        [DataMember] public TimeSpan Duration { get; set; }
        [DataMember] public Statistics Statistics { get; set; }

        [IgnoreDataMember]
        public IEnumerable<Video> RelatedVideos { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    [DataContract]
    public class ThumbnailSet
    {
        public ThumbnailSet(string videoId)
        {
            VideoId = videoId;
        }

        [DataMember] public string VideoId { get; set; }

        public string HighResUrl
        {
            get { return $"https://img.youtube.com/vi/{VideoId}/hqdefault.jpg"; }
        }
    }

    [DataContract]
    public class Statistics
    {
        public Statistics(long viewCount, long likeCount, long dislikeCount)
        {
            ViewCount = viewCount;
            LikeCount = likeCount;
            DislikeCount = dislikeCount;
        }

        [DataMember] public long ViewCount { get; set; }
        [DataMember] public long LikeCount { get; set; }
        [DataMember] public long DislikeCount { get; set; }
    }

    public class Channel
    {
        public Channel(string id, string title, string logoUrl)
        {
            Id = id;
            Title = title;
            LogoUrl = logoUrl;
        }

        public string Id { get; set; }
        public string Title { get; set; }
        public string LogoUrl { get; set; }
        public string Description { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    public class Playlist
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public string ChannelId { get; set; }
        public IReadOnlyList<Video> Videos { get; set; } = new List<Video>();

        public override string ToString()
        {
            return Title;
        }
    }
}

