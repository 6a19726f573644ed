/*
 * Holds one image of an Instagram media item; GetFetchMediaList sets PhotoResolution to thumbnail,
 * low or standard.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public class InstagramFetchPhoto
    {
        public string PhotoId { get; set; }
        public string Url { get; set; }
        public Declarations.PhotoResolutionType PhotoResolution { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
