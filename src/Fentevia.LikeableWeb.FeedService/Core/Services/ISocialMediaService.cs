/*
 * Declares the fetch-and-store work: a tick with no result, and a run for one stream id that
 * reports a StoreResult.
 */
using log4net;

using Fentevia.LikeableWeb.FeedService.Core.Declarations;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Properties;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    public interface ISocialMediaService
    {
        void FetchAndStoreTick();

        StoreResult FetchAndStoreUsingStreamId(string streamId);
    }
}
