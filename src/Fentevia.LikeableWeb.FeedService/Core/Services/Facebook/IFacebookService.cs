/*
 * Declares fetching and storing, either on a tick or for one given page stream id.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook
{
    public interface IFacebookService
    {
        void FetchAndStoreTick();

        void FetchAndStoreUsingFacebookPageStreamId(string facebookPageStreamId);
    }
}
