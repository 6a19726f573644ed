/*
 * Checks an application client's credentials by looking for a client record whose id and secret
 * both match the supplied values, and returns true only when such a record exists.
 */
using System.Linq;
using Fentevia.LikeableWeb.FeedService.Data;

namespace Fentevia.LikeableWeb.FeedService.API.Services
{
    public class AuthenticationApplicationService 
    {
        private readonly ILikeableWebDatabase _database;

        public AuthenticationApplicationService(ILikeableWebDatabase database)
        {
            _database = database;
        }

        public bool ApplicationUserIsValid(string appClientId, string appClientSecret)
        {
            // A null or empty id is rejected before the database is queried.
            if (string.IsNullOrEmpty(appClientId))
            {
                return false;
            }

            // Both fields must match on the same record, so a valid secret that belongs to a
            // different client fails.
            var checkApp = _database.ApplicationsClients.Any(a =>
                a.AppClientId == appClientId && a.AppClientSecret == appClientSecret);

            if (!checkApp)
            {
                return false;
            }

            return true;
        }
    }
}
