/*
 * Names three photo resolution choices: Thumbnail, Standard and Low.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations
{
    public enum PhotoResolutionType
    {
        Thumbnail,
        Standard,
        Low
    }
}
