using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    /// <summary>
    /// One rendition of a post's image. Resolution is stored as its int value.
    /// </summary>
    public class InstagramStorePhoto
    {
        public string Url { get; set; }
        public PhotoResolutionType Resolution { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
