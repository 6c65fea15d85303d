// Stand-in for Google.Apis.YouTube.v3.Data: the Data API v3 resources as JSON objects.
using System.Collections.Generic;
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.YouTube.v3.Data
{
    public abstract class ListResponse<T> : IDirectResponseSchema
    {
        [JsonProperty("etag")] public virtual string ETag { get; set; }
        [JsonProperty("items")] public virtual IList<T> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
    }

    public abstract class Resource : IDirectResponseSchema
    {
        [JsonProperty("etag")] public virtual string ETag { get; set; }
        [JsonProperty("id")] public virtual string Id { get; set; }
    }

    public class ActivityListResponse : ListResponse<Activity>
    {
    }

    public class ChannelListResponse : ListResponse<Channel>
    {
    }

    public class GuideCategoryListResponse : ListResponse<GuideCategory>
    {
    }

    public class PlaylistListResponse : ListResponse<Playlist>
    {
    }

    public class PlaylistItemListResponse : ListResponse<PlaylistItem>
    {
    }

    public class SearchListResponse : ListResponse<SearchResult>
    {
    }

    public class SubscriptionListResponse : ListResponse<Subscription>
    {
    }

    public class VideoCategoryListResponse : ListResponse<VideoCategory>
    {
    }

    public class VideoListResponse : ListResponse<Video>
    {
    }

    public class VideoGetRatingResponse : ListResponse<VideoRating>
    {
    }

    public class Thumbnail
    {
        [JsonProperty("url")] public virtual string Url { get; set; }
    }

    public class ThumbnailDetails
    {
        [JsonProperty("default")] public virtual Thumbnail Default__ { get; set; }
        [JsonProperty("high")] public virtual Thumbnail High { get; set; }
    }

    public class ResourceId
    {
        [JsonProperty("kind")] public virtual string Kind { get; set; }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("videoId")] public virtual string VideoId { get; set; }
        [JsonProperty("playlistId")] public virtual string PlaylistId { get; set; }
    }

    public class Activity : Resource
    {
    }

    public class Channel : Resource
    {
        [JsonProperty("snippet")] public virtual ChannelSnippet Snippet { get; set; }
        [JsonProperty("contentDetails")] public virtual ChannelContentDetails ContentDetails { get; set; }
    }

    public class ChannelSnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("thumbnails")] public virtual ThumbnailDetails Thumbnails { get; set; }
    }

    public class ChannelContentDetails
    {
        [JsonProperty("relatedPlaylists")] public virtual RelatedPlaylistsData RelatedPlaylists { get; set; }

        public class RelatedPlaylistsData
        {
            [JsonProperty("likes")] public virtual string Likes { get; set; }
            [JsonProperty("favorites")] public virtual string Favorites { get; set; }
            [JsonProperty("uploads")] public virtual string Uploads { get; set; }
            [JsonProperty("watchHistory")] public virtual string WatchHistory { get; set; }
            [JsonProperty("watchLater")] public virtual string WatchLater { get; set; }
        }
    }

    public class Comment : Resource
    {
        [JsonProperty("snippet")] public virtual CommentSnippet Snippet { get; set; }
    }

    public class CommentSnippet
    {
        [JsonProperty("parentId")] public virtual string ParentId { get; set; }
        [JsonProperty("textOriginal")] public virtual string TextOriginal { get; set; }
        [JsonProperty("textDisplay")] public virtual string TextDisplay { get; set; }
    }

    public class CommentThread : Resource
    {
        [JsonProperty("snippet")] public virtual CommentThreadSnippet Snippet { get; set; }
    }

    public class CommentThreadSnippet
    {
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("videoId")] public virtual string VideoId { get; set; }
        [JsonProperty("topLevelComment")] public virtual Comment TopLevelComment { get; set; }
    }

    public class GuideCategory : Resource
    {
        [JsonProperty("snippet")] public virtual GuideCategorySnippet Snippet { get; set; }
    }

    public class GuideCategorySnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
    }

    public class Playlist : Resource
    {
        [JsonProperty("snippet")] public virtual PlaylistSnippet Snippet { get; set; }
        [JsonProperty("status")] public virtual PlaylistStatus Status { get; set; }
    }

    public class PlaylistSnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
    }

    public class PlaylistStatus
    {
        [JsonProperty("privacyStatus")] public virtual string PrivacyStatus { get; set; }
    }

    public class PlaylistItem : Resource
    {
        [JsonProperty("snippet")] public virtual PlaylistItemSnippet Snippet { get; set; }
    }

    public class PlaylistItemSnippet
    {
        [JsonProperty("playlistId")] public virtual string PlaylistId { get; set; }
        [JsonProperty("resourceId")] public virtual ResourceId ResourceId { get; set; }
    }

    public class SearchResult : IDirectResponseSchema
    {
        [JsonProperty("etag")] public virtual string ETag { get; set; }
        [JsonProperty("id")] public virtual ResourceId Id { get; set; }
        [JsonProperty("snippet")] public virtual SearchResultSnippet Snippet { get; set; }
    }

    public class SearchResultSnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("channelTitle")] public virtual string ChannelTitle { get; set; }
        [JsonProperty("thumbnails")] public virtual ThumbnailDetails Thumbnails { get; set; }
    }

    public class Subscription : Resource
    {
        [JsonProperty("snippet")] public virtual SubscriptionSnippet Snippet { get; set; }
    }

    public class SubscriptionSnippet
    {
        [JsonProperty("resourceId")] public virtual ResourceId ResourceId { get; set; }
    }

    public class Video : Resource
    {
        [JsonProperty("snippet")] public virtual VideoSnippet Snippet { get; set; }
        [JsonProperty("statistics")] public virtual VideoStatistics Statistics { get; set; }
        [JsonProperty("contentDetails")] public virtual VideoContentDetails ContentDetails { get; set; }
        [JsonProperty("status")] public virtual VideoStatus Status { get; set; }
    }

    public class VideoSnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("description")] public virtual string Description { get; set; }
        [JsonProperty("tags")] public virtual IList<string> Tags { get; set; }
        [JsonProperty("categoryId")] public virtual string CategoryId { get; set; }
        [JsonProperty("channelId")] public virtual string ChannelId { get; set; }
        [JsonProperty("channelTitle")] public virtual string ChannelTitle { get; set; }
    }

    public class VideoStatistics
    {
        [JsonProperty("viewCount")] public virtual ulong? ViewCount { get; set; }
        [JsonProperty("likeCount")] public virtual ulong? LikeCount { get; set; }
        [JsonProperty("dislikeCount")] public virtual ulong? DislikeCount { get; set; }
    }

    public class VideoContentDetails
    {
        [JsonProperty("duration")] public virtual string Duration { get; set; }
    }

    public class VideoStatus
    {
        [JsonProperty("privacyStatus")] public virtual string PrivacyStatus { get; set; }
    }

    public class VideoCategory : Resource
    {
        [JsonProperty("snippet")] public virtual VideoCategorySnippet Snippet { get; set; }
    }

    public class VideoCategorySnippet
    {
        [JsonProperty("title")] public virtual string Title { get; set; }
        [JsonProperty("assignable")] public virtual bool? Assignable { get; set; }
    }

    public class VideoRating
    {
        [JsonProperty("rating")] public virtual string Rating { get; set; }
    }
}
