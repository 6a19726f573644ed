using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Fetch
{
    public interface IYoutubeFetchClient
    {
        /// <summary>
        /// Has no date bounds and returns up to the limit, 500 by default.
        /// </summary>
        List<YoutubeFetchVideo> GetAllVideosForUser(string ChannelId, int limit = 500);
    }
}
