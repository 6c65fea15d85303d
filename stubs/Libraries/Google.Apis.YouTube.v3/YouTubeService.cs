// Stand-in for Google.Apis.YouTube.v3 (YouTubeService): the Data API v3 client on the served Google.Apis core.
using System;
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Activities = new ActivitiesResource(this);
            Channels = new ChannelsResource(this);
            CommentThreads = new CommentThreadsResource(this);
            Comments = new CommentsResource(this);
            GuideCategories = new GuideCategoriesResource(this);
            PlaylistItems = new PlaylistItemsResource(this);
            Playlists = new PlaylistsResource(this);
            Search = new SearchResource(this);
            Subscriptions = new SubscriptionsResource(this);
            VideoCategories = new VideoCategoriesResource(this);
            Videos = new VideosResource(this);
            BaseUri = GetEffectiveUri(BaseUriOverride, "https://www.googleapis.com/youtube/v3/");
            BatchUri = GetEffectiveUri(null, "https://www.googleapis.com/batch/youtube/v3");
        }

        public override IList<string> Features
        {
            get { return new string[0]; }
        }

        public override string Name
        {
            get { return "youtube"; }
        }

        public override string BaseUri { get; }

        public override string BasePath
        {
            get { return "youtube/v3/"; }
        }

        public override string BatchUri { get; }

        public override string BatchPath
        {
            get { return "batch/youtube/v3"; }
        }

        public virtual ActivitiesResource Activities { get; }
        public virtual ChannelsResource Channels { get; }
        public virtual CommentThreadsResource CommentThreads { get; }
        public virtual CommentsResource Comments { get; }
        public virtual GuideCategoriesResource GuideCategories { get; }
        public virtual PlaylistItemsResource PlaylistItems { get; }
        public virtual PlaylistsResource Playlists { get; }
        public virtual SearchResource Search { get; }
        public virtual SubscriptionsResource Subscriptions { get; }
        public virtual VideoCategoriesResource VideoCategories { get; }
        public virtual VideosResource Videos { get; }
    }

    public abstract class YouTubeBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        private readonly string _methodName;
        private readonly string _httpMethod;
        private readonly string _restPath;
        private readonly object _body;

        protected YouTubeBaseServiceRequest(IClientService service, string methodName, string httpMethod, string restPath, object body = null)
            : base(service)
        {
            _methodName = methodName;
            _httpMethod = httpMethod;
            _restPath = restPath;
            _body = body;
            InitParameters();
        }

        public override string MethodName
        {
            get { return _methodName; }
        }

        public override string HttpMethod
        {
            get { return _httpMethod; }
        }

        public override string RestPath
        {
            get { return _restPath; }
        }

        protected override object GetBody()
        {
            return _body;
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            foreach (var property in GetType().GetProperties())
            {
                var attribute = (RequestParameterAttribute)Attribute.GetCustomAttribute(property, typeof(RequestParameterAttribute));
                if (attribute != null)
                {
                    RequestParameters[attribute.Name] = new Parameter { Name = attribute.Name, ParameterType = "query", IsRequired = false };
                }
            }
        }
    }
}
