/*
 * Declares one operation that returns a sequence of FacebookFetchFeed items for a span between two
 * dates.
 */
using System;
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    public interface IFacebookFetchService
    {
        IEnumerable<FacebookFetchFeed> Fetch(DateTime fromDate, DateTime toDate);
    }
}
