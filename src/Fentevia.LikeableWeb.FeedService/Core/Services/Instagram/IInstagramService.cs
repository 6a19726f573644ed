/*
 * Declares fetching and storing, either on a tick or for one given stream id.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram
{
    public interface IInstagramService
    {
        void FetchAndStoreTick();

        void FetchAndStoreUsingInstagramStreamId(string instagramStreamId);
    }
}
