using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    /// <summary>
    /// Holds the feed service's database access for operations on registered application records.
    /// </summary>
    public class ApplicationService
    {
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        public ApplicationService(ILikeableWebDatabase likeableWebDatabase)
        {
            // No null check here, so a null database is kept as given.
            _likeableWebDatabase = likeableWebDatabase;
        }

        public void Store(Application application)
        {
        }
    }
}
