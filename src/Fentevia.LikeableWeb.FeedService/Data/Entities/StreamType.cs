/*
 * Distinguishes the two kinds of stream: by user or by tag.
 */
namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public enum StreamType
    {
        User,
        Tag
    }
}
