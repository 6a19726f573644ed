/*
 * Holds one stored Instagram image. InstagramService.StoreMedia fills only Resolution, Url, Width
 * and Height; PhotoId, LinkUrl, Alt and Tags stay null there.
 */
using Fentevia.LikeableWeb.FeedService.Core.Declarations;
using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    public class InstagramStorePhoto
    {
        public string PhotoId { get; set; }
        public string Url { get; set; }
        public PhotoResolutionType Resolution { get; set; }
        public string LinkUrl { get; set; }
        public string Alt { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
        public string Tags { get; set; }
    }
}
