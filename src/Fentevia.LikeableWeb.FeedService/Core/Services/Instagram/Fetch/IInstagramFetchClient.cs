/*
 * Declares how InstagramService fetches Instagram media: by tag, or through a user's login
 * credentials over all time or over a date window. limit defaults to 500 when the caller leaves it
 * out.
 */
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public interface IInstagramFetchClient
    {
        List<InstagramFetchMedia> GetAllMediaForTag(string tagName, int limit = 500);
        List<InstagramFetchMedia> GetAllMediaForUser(string login, string password, int limit = 500);
        List<InstagramFetchMedia> GetMediaForUser(string login, string password, System.DateTime fromDate, System.DateTime toDate, int limit = 500);
    }
}
