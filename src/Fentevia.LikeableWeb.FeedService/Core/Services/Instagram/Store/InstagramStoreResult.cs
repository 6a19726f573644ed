/*
 * Counts new and updated media in two settable totals and prints both as one line.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    public class InstagramStoreResult
    {
        public int NewMedia { get; set; }
        public int UpdatedMedia { get; set; }

        public override string ToString()
        {
            // With 5 new and 2 updated this yields "NewMedia: 5, UpdatedMedia: 2".
            return string.Concat("NewMedia: ", NewMedia, ", UpdatedMedia: ", UpdatedMedia);
        }
    }
}
