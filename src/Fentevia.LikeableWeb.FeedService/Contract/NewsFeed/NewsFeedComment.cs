/*
 * Holds the text and like count of one comment in NewsFeed.Comments.
 */
namespace FenteVia.LikeableWeb.Contract.NewsFeed
{
    public class NewsFeedComment
    {
        public string Text { get; set; }
        
        public long Likes { get; set; }
    }
}
