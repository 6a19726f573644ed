using System;
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public interface IInstagramFetchClient
    {
        /// <summary>
        /// Fetches by tag alone, with no credentials or date range.
        /// </summary>
        List<InstagramFetchMedia> GetAllMediaForTag(string tag, int limit = 500);
        List<InstagramFetchMedia> GetAllMediaForUser(string login, string password, int limit = 500);
        /// <summary>
        /// Unlike the GetAll variants, this narrows by date range. Like them, it caps the result at
        /// the limit, defaulting to 500.
        /// </summary>
        List<InstagramFetchMedia> GetMediaForUser(string login, string password, DateTime fromDate, DateTime toDate, int limit = 500);
    }
}
