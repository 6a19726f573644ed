/*
 * Describes one photo attached to a fetched Facebook post: its id, link, alt text and pixel size.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    public class FacebookFetchPhoto
    {
        public string Id { get; set; }
        public string LinkUrl { get; set; }
        public string Alt { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
