/*
 * Holds one page of news feed items plus a tick value; NewsFeeds starts as an empty list, so it is
 * not null until a caller sets it.
 */
namespace Fentevia.LikeableWeb.FeedService.API
{
    using System.Collections.Generic;

    public class NewsFeedResult
    {
        public NewsFeedResult()
        {
            NewsFeeds = new List<FenteVia.LikeableWeb.Contract.NewsFeed.NewsFeed>();
        }

        public IEnumerable<FenteVia.LikeableWeb.Contract.NewsFeed.NewsFeed> NewsFeeds { get; set; }

        public long NextStartTick { get; set; }
    }
}
