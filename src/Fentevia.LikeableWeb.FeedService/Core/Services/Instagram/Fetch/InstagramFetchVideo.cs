/*
 * Holds one video of an Instagram media item: its id, link, alt text and pixel size.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public class InstagramFetchVideo
    {
        public string Id { get; set; }
        public string LinkUrl { get; set; }
        public string Alt { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
