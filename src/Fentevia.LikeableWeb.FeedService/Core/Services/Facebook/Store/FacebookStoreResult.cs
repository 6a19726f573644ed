/*
 * Counts new and updated feeds in two settable totals and prints both as one line.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store
{
    public class FacebookStoreResult
    {
        public int NewFeeds { get; set; }
        public int UpdatedFeeds { get; set; }

        public override string ToString()
        {
            // With 3 new and 0 updated this yields "NewFeeds: 3, UpdatedFeeds: 0".
            return string.Concat("NewFeeds: ", NewFeeds, ", UpdatedFeeds: ", UpdatedFeeds);
        }
    }
}
