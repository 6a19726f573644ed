/*
 * Holds one Facebook photo as prepared for storage: its id, link, alt text and pixel size.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store
{
    public class FacebookStorePhoto
    {
        public string PhotoId { get; set; }
        public string LinkUrl { get; set; }
        public string Alt { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
