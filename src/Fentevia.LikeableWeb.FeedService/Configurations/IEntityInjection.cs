/*
 * Pairs a check and an action on the same ILikeableWebDatabase, so a caller can ask IsInjected
 * before running Inject.
 */
using Fentevia.LikeableWeb.FeedService.Data;

using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Configurations
{
    /// <summary>
    /// Entity injection interface.
    /// </summary>
    public interface IEntityInjection
    {
        bool IsInjected(ILikeableWebDatabase likeableWebDatabase);

        void Inject(ILikeableWebDatabase likeableWebDatabase);
    }
}
