/*
 * Declares the YouTube fetch-and-store contract: a periodic tick entry point and a fetch for one
 * given stream id.
 */
using Autofac;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;
using Fentevia.LikeableWeb.FeedService.Core.Services;
using Fentevia.LikeableWeb.FeedService.Core.Services.Youtube;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube
{
    public interface IYoutubeVideoService
    {
        void FetchAndStoreTick();
        void FetchAndStoreUsingYoutubeStreamId(string youtubeStreamId);
    }
}
