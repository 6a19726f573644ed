// Stand-in for Google.Apis.YouTube.v3 (not served on NuGet): only the members this project calls, on Google.Apis.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Channels = new ChannelsResource(this);
            PlaylistItems = new PlaylistItemsResource(this);
            Videos = new VideosResource(this);
        }

        public override string Name => "youtube";
        public override string BaseUri => BaseUriOverride ?? "https://youtube.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];

        public virtual ChannelsResource Channels { get; }
        public virtual PlaylistItemsResource PlaylistItems { get; }
        public virtual VideosResource Videos { get; }
    }

    /// <summary>A GET list request on youtube/v3/{resource} with part and the given query parameters.</summary>
    public abstract class YouTubeListRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        private readonly string _resource;

        protected YouTubeListRequest(IClientService service, string resource, string part, params string[] parameters) : base(service)
        {
            _resource = resource;
            Part = part;
            InitParameters();
            foreach (var name in parameters)
                RequestParameters.Add(name, new Parameter { Name = name, IsRequired = false, ParameterType = "query" });
        }

        [RequestParameter("part", RequestParameterType.Query)]
        public virtual string Part { get; private set; }

        public override string MethodName => "list";
        public override string HttpMethod => "GET";
        public override string RestPath => "youtube/v3/" + _resource;

        protected override void InitParameters()
        {
            base.InitParameters();
            RequestParameters.Add("part", new Parameter { Name = "part", IsRequired = true, ParameterType = "query" });
        }
    }

    public class ChannelsResource
    {
        private readonly IClientService _service;
        public ChannelsResource(IClientService service) { _service = service; }
        /// <summary>
        /// Here part is a single string, unlike the library, whose List methods take a
        /// Repeatable&lt;string&gt; part.
        /// </summary>
        public virtual ListRequest List(string part) => new ListRequest(_service, part);

        public class ListRequest : YouTubeListRequest<ChannelListResponse>
        {
            /// <summary>
            /// Besides part, only id is registered here. The library's channels request also
            /// accepts filters such as forUsername and mine.
            /// </summary>
            public ListRequest(IClientService service, string part) : base(service, "channels", part, "id") { }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }
        }
    }

    public class PlaylistItemsResource
    {
        private readonly IClientService _service;
        public PlaylistItemsResource(IClientService service) { _service = service; }
        public virtual ListRequest List(string part) => new ListRequest(_service, part);

        public class ListRequest : YouTubeListRequest<PlaylistItemListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "playlistItems", part, "playlistId", "maxResults", "pageToken") { }

            [RequestParameter("playlistId", RequestParameterType.Query)]
            public virtual string PlaylistId { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }
        }
    }

    public class VideosResource
    {
        private readonly IClientService _service;
        public VideosResource(IClientService service) { _service = service; }
        public virtual ListRequest List(string part) => new ListRequest(_service, part);

        public class ListRequest : YouTubeListRequest<VideoListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "videos", part, "id") { }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }
        }
    }
}
