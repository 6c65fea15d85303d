// Stand-in for Google.Apis.YouTube.v3 resources: the REST methods of the Data API v3 as Google.Apis requests.
using System.IO;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class ActivitiesResource
    {
        private readonly IClientService service;

        public ActivitiesResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public class ListRequest : YouTubeBaseServiceRequest<ActivityListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "activities")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }
        }
    }

    public class ChannelsResource
    {
        private readonly IClientService service;

        public ChannelsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public class ListRequest : YouTubeBaseServiceRequest<ChannelListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "channels")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("forUsername", RequestParameterType.Query)]
            public virtual string ForUsername { get; set; }

            [RequestParameter("categoryId", RequestParameterType.Query)]
            public virtual string CategoryId { get; set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }
    }

    public class CommentThreadsResource
    {
        private readonly IClientService service;

        public CommentThreadsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual InsertRequest Insert(CommentThread body, string part)
        {
            return new InsertRequest(service, body, part);
        }

        public class InsertRequest : YouTubeBaseServiceRequest<CommentThread>
        {
            public InsertRequest(IClientService service, CommentThread body, string part) : base(service, "insert", "POST", "commentThreads", body)
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }
    }

    public class CommentsResource
    {
        private readonly IClientService service;

        public CommentsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual InsertRequest Insert(Comment body, string part)
        {
            return new InsertRequest(service, body, part);
        }

        public class InsertRequest : YouTubeBaseServiceRequest<Comment>
        {
            public InsertRequest(IClientService service, Comment body, string part) : base(service, "insert", "POST", "comments", body)
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }
    }

    public class GuideCategoriesResource
    {
        private readonly IClientService service;

        public GuideCategoriesResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public class ListRequest : YouTubeBaseServiceRequest<GuideCategoryListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "guideCategories")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("regionCode", RequestParameterType.Query)]
            public virtual string RegionCode { get; set; }

            [RequestParameter("hl", RequestParameterType.Query)]
            public virtual string Hl { get; set; }
        }
    }

    public class PlaylistItemsResource
    {
        private readonly IClientService service;

        public PlaylistItemsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public virtual InsertRequest Insert(PlaylistItem body, string part)
        {
            return new InsertRequest(service, body, part);
        }

        public virtual DeleteRequest Delete(string id)
        {
            return new DeleteRequest(service, id);
        }

        public class ListRequest : YouTubeBaseServiceRequest<PlaylistItemListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "playlistItems")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("playlistId", RequestParameterType.Query)]
            public virtual string PlaylistId { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }

        public class InsertRequest : YouTubeBaseServiceRequest<PlaylistItem>
        {
            public InsertRequest(IClientService service, PlaylistItem body, string part) : base(service, "insert", "POST", "playlistItems", body)
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }

        public class DeleteRequest : YouTubeBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string id) : base(service, "delete", "DELETE", "playlistItems")
            {
                Id = id;
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }
        }
    }

    public class PlaylistsResource
    {
        private readonly IClientService service;

        public PlaylistsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public virtual InsertRequest Insert(Playlist body, string part)
        {
            return new InsertRequest(service, body, part);
        }

        public virtual DeleteRequest Delete(string id)
        {
            return new DeleteRequest(service, id);
        }

        public class ListRequest : YouTubeBaseServiceRequest<PlaylistListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "playlists")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }

        public class InsertRequest : YouTubeBaseServiceRequest<Playlist>
        {
            public InsertRequest(IClientService service, Playlist body, string part) : base(service, "insert", "POST", "playlists", body)
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }

        public class DeleteRequest : YouTubeBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string id) : base(service, "delete", "DELETE", "playlists")
            {
                Id = id;
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }
        }
    }

    public class SearchResource
    {
        private readonly IClientService service;

        public SearchResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public class ListRequest : YouTubeBaseServiceRequest<SearchListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "search")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("q", RequestParameterType.Query)]
            public virtual string Q { get; set; }

            [RequestParameter("type", RequestParameterType.Query)]
            public virtual string Type { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }
    }

    public class SubscriptionsResource
    {
        private readonly IClientService service;

        public SubscriptionsResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public virtual InsertRequest Insert(Subscription body, string part)
        {
            return new InsertRequest(service, body, part);
        }

        public virtual DeleteRequest Delete(string id)
        {
            return new DeleteRequest(service, id);
        }

        public class ListRequest : YouTubeBaseServiceRequest<SubscriptionListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "subscriptions")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("mine", RequestParameterType.Query)]
            public virtual bool? Mine { get; set; }

            [RequestParameter("forChannelId", RequestParameterType.Query)]
            public virtual string ForChannelId { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }

        public class InsertRequest : YouTubeBaseServiceRequest<Subscription>
        {
            public InsertRequest(IClientService service, Subscription body, string part) : base(service, "insert", "POST", "subscriptions", body)
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }

        public class DeleteRequest : YouTubeBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string id) : base(service, "delete", "DELETE", "subscriptions")
            {
                Id = id;
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }
        }
    }

    public class VideoCategoriesResource
    {
        private readonly IClientService service;

        public VideoCategoriesResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public class ListRequest : YouTubeBaseServiceRequest<VideoCategoryListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "videoCategories")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("regionCode", RequestParameterType.Query)]
            public virtual string RegionCode { get; set; }

            [RequestParameter("hl", RequestParameterType.Query)]
            public virtual string Hl { get; set; }
        }
    }

    public class VideosResource
    {
        private readonly IClientService service;

        public VideosResource(IClientService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string part)
        {
            return new ListRequest(service, part);
        }

        public virtual InsertMediaUpload Insert(Video body, string part, Stream stream, string contentType)
        {
            return new InsertMediaUpload(service, body, part, stream, contentType);
        }

        public virtual DeleteRequest Delete(string id)
        {
            return new DeleteRequest(service, id);
        }

        public virtual RateRequest Rate(string id, RateRequest.RatingEnum rating)
        {
            return new RateRequest(service, id, rating);
        }

        public virtual GetRatingRequest GetRating(string id)
        {
            return new GetRatingRequest(service, id);
        }

        public class ListRequest : YouTubeBaseServiceRequest<VideoListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "list", "GET", "videos")
            {
                Part = part;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            [RequestParameter("chart", RequestParameterType.Query)]
            public virtual ChartEnum? Chart { get; set; }

            [RequestParameter("videoCategoryId", RequestParameterType.Query)]
            public virtual string VideoCategoryId { get; set; }

            [RequestParameter("regionCode", RequestParameterType.Query)]
            public virtual string RegionCode { get; set; }

            [RequestParameter("hl", RequestParameterType.Query)]
            public virtual string Hl { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            public enum ChartEnum
            {
                [StringValue("mostPopular")] MostPopular
            }
        }

        public class DeleteRequest : YouTubeBaseServiceRequest<string>
        {
            public DeleteRequest(IClientService service, string id) : base(service, "delete", "DELETE", "videos")
            {
                Id = id;
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }
        }

        public class RateRequest : YouTubeBaseServiceRequest<string>
        {
            public RateRequest(IClientService service, string id, RatingEnum rating) : base(service, "rate", "POST", "videos/rate")
            {
                Id = id;
                Rating = rating;
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }

            [RequestParameter("rating", RequestParameterType.Query)]
            public virtual RatingEnum Rating { get; private set; }

            public enum RatingEnum
            {
                [StringValue("none")] None,
                [StringValue("like")] Like,
                [StringValue("dislike")] Dislike
            }
        }

        public class GetRatingRequest : YouTubeBaseServiceRequest<VideoGetRatingResponse>
        {
            public GetRatingRequest(IClientService service, string id) : base(service, "getRating", "GET", "videos/getRating")
            {
                Id = id;
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; private set; }
        }

        public class InsertMediaUpload : ResumableUpload<Video, Video>
        {
            public InsertMediaUpload(IClientService service, Video body, string part, Stream stream, string contentType)
                : base(service, string.Format("/{0}/{1}{2}", "upload", service.BasePath, "videos"), "POST", stream, contentType)
            {
                Part = part;
                Body = body;
            }

            [RequestParameter("part", RequestParameterType.Query)]
            public virtual string Part { get; private set; }
        }
    }
}
