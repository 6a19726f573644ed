/*
 * Declares the read operations the API needs for an application: an optional start date, a list of
 * news feeds taken with a fetch limit and a from-date, and one feed by id. Both feed reads default
 * onlyApproved to true.
 */
using System;
using System.Collections.Generic;

using FenteVia.LikeableWeb.Contract.NewsFeed;
using Fentevia.LikeableWeb.FeedService.Data;

namespace Fentevia.LikeableWeb.FeedService.API.Services
{
    public interface ISocialMediaApiService
    {
        DateTime? GetApplicationStartDate(string applicationId);

        IEnumerable<NewsFeed> GetApplicationNewsFeeds(string applicationId, int maxFetchLimit, DateTime serviceUpdatedFromDate, bool onlyApproved = true);

        NewsFeed GetNewsFeed(string applicationId, string likeableWebFeedId, bool onlyApproved = true);
    }
}
