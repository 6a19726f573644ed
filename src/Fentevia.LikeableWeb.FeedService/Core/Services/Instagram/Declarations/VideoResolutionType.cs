/*
 * Names two video resolution choices, Standard and Low, without Thumbnail.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations
{
    public enum VideoResolutionType
    {
        Standard,
        Low
    }
}
