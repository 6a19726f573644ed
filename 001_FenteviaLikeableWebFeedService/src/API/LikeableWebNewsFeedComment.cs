namespace Fentevia.LikeableWeb.FeedService.API
{
    /// <summary>
    /// Comment likes use long, as the item's Likes does.
    /// </summary>
    public class LikeableWebNewsFeedComment
    {
        public string Text { get; set; }
        
        public long Likes { get; set; }
    }
}
