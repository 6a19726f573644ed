/*
 * Looks up the client record whose AppClientId matches the given id in the database's
 * ApplicationsClients collection and returns the application id it belongs to.
 */
using System.Linq;
using Fentevia.LikeableWeb.FeedService.Data;

namespace Fentevia.LikeableWeb.FeedService.API.Services
{
    public class ApplicationClientService
    {
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        public ApplicationClientService(ILikeableWebDatabase likeableWebDatabase)
        {
            _likeableWebDatabase = likeableWebDatabase;
        }

        /// <summary>
        /// If several records share the client id, the first one found decides the result.
        /// </summary>
        public string GetApplicationId(string appClientId)
        {
            var appClient = _likeableWebDatabase.ApplicationsClients
                .FirstOrDefault(x => x.AppClientId == appClientId);

            if (appClient != null)
            {
                return appClient.ApplicationId;
            }

            // An unknown id returns an empty string, not null, so callers must check for empty.
            return string.Empty;
        }
    }
}
