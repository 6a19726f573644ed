/*
 * Defines how Facebook feeds for a page are requested, bounded by two dates and an optional limit
 * that defaults to 500.
 */
using System;
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    public interface IFacebookFetchClient
    {
        List<FacebookFetchFeed> GetFeeds(string pageId, DateTime fromDate, DateTime toDate, int limit = 500);
    }
}
