/*
 * Counts new and updated videos in two settable totals and prints both as one line.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Store
{
    public class YoutubeStoreResult
    {
        public int NewVideos { get; set; }
        public int UpdatedVideos { get; set; }

        public override string ToString()
        {
            // With 0 new and 4 updated this yields "NewVideos: 0, UpdatedVideos: 4".
            return string.Concat("NewVideos: ", NewVideos, ", UpdatedVideos: ", UpdatedVideos);
        }
    }
}
