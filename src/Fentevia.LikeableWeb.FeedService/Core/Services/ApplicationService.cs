using System.Linq;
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

        /// <summary>
        /// Adds the application when no row has its id yet, otherwise overwrites the whole row, then
        /// saves.
        /// </summary>
        public void Store(Application application)
        {
            if (_likeableWebDatabase.Applications.Any(x => x.ApplicationId == application.ApplicationId))
            {
                _likeableWebDatabase.Attach(application);
            }
            else
            {
                _likeableWebDatabase.Add(application);
            }

            _likeableWebDatabase.SaveChanges();
        }
    }
}
