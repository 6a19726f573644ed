/*
 * Contract for fetching a channel's uploaded videos, up to a limit that defaults to 500.
 */
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Fetch
{
    public interface IYoutubeFetchClient
    {
        List<YoutubeFetchVideo> GetAllVideosForUser(string ChannelId, int limit = 500);
    }
}
