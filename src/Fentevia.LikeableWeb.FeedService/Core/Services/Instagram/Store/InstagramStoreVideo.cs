/*
 * Plain data holder for one video's id, link, alternative text and pixel size.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    public class InstagramStoreVideo
    {
        public string Id { get; set; }
        public string LinkUrl { get; set; }
        public string Alt { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
