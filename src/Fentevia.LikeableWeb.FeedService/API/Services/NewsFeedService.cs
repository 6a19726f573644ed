using System;
using System.Collections.Generic;
using System.Linq;
using FenteVia.LikeableWeb.Contract.Declarations;
using FenteVia.LikeableWeb.Contract.NewsFeed;

namespace Fentevia.LikeableWeb.FeedService.API.Services
{
    public class NewsFeedService
    {
        // Services
        private readonly IEnumerable<ISocialMediaApiService> _socialMediaApiServices;

        // Configuration
        private readonly int _maxFetchLimit;

        public NewsFeedService(IEnumerable<ISocialMediaApiService> socialMediaApiServices, int maxFetchLimit)
        {
            _socialMediaApiServices = socialMediaApiServices;
            _maxFetchLimit = maxFetchLimit;
        }

        /// <summary>
        /// Returns the list of NewsFeeds limited by _maxFetchLimit and a next start tick.
        /// </summary>
        /// <param name="applicationId">Application unique identifier.</param>
        /// <param name="startTick">NewsFeeds ServiceUpdated value greather then the start tick.</param>
        /// <param name="onlyApproved">Include only the approved NewsFeeds.</param>
        /// <returns>Returns the list of NewsFeeds and a next start tick</returns>
        public NewsFeedResult GetNewsFeeds(string applicationId, long startTick, bool onlyApproved = true)
        {
            // In case startTick is 0, find the earliest tick for the application
            if (startTick <= 0)
            {
                // A non-positive start tick means the first load, so paging begins at the earliest
                // start date across all sources.
                startTick = GetStartTick(applicationId);
            }

            var serviceUpdatedFromDate = new DateTime(startTick);
            var serviceUpdatedToDate = serviceUpdatedFromDate;
            
            // Result dictionary from API services
            var serviceResult = new Dictionary<SourceSystem, List<NewsFeed>>();
            
            // Number of returned unfulfilled providers
            int numberOfServicesToCompensate = 0;

            // Iterate all services and fill the data from the datasource, or from API service
            foreach (var apiService in _socialMediaApiServices)
            {
                // All data
                var data = apiService.GetApplicationNewsFeeds(applicationId, _maxFetchLimit, serviceUpdatedFromDate, onlyApproved);

                if (data != null)
                {
                    // Returned and filtered NewsFeeds
                    var newsFeeds = data.ToList();
                    // Items dated before the requested start are discarded, so only items at or
                    // after the cursor count toward the limit check below.
                    newsFeeds.RemoveAll(x => x.ServiceUpdated < serviceUpdatedFromDate);

                    // Add the valid items to the result
                    if (newsFeeds.Any())
                    {
                        // The source system key is taken from the first item, so each source's
                        // items are assumed to share one source system; a second source reporting
                        // the same value would make Add throw.
                        var sourceSystem = newsFeeds.First().SourceSystem;
                        serviceResult.Add(sourceSystem, newsFeeds);

                        // Check the provider request status: is it fulfilled or not?
                        if (newsFeeds.Count() != _maxFetchLimit)
                        {
                            // Found all items from the current provider
                            numberOfServicesToCompensate++;
                        }
                        else
                        {
                            // Pivoting the tick value to the least value
                            var lastTick = newsFeeds.Last().ServiceUpdated;
                            // A full page means this source may hold more items beyond its last
                            // one, so the cutoff is pulled down to the lowest last tick among full
                            // sources. The equality test makes the first full source set the
                            // cutoff, since the cutoff starts equal to the start date.
                            if (lastTick < serviceUpdatedToDate || serviceUpdatedFromDate == serviceUpdatedToDate)
                            {
                                serviceUpdatedToDate = lastTick;
                            }
                        }
                    }
                }
            }

            // Remove the items from each provider list which are greather then the minimum provider ServiceUpdated date
            var unorderdResult = new List<NewsFeed>();
            // When every source that returned items came back short of the limit, nothing is left
            // unseen, so all items are kept without trimming. This also holds when no source
            // returned items.
            if (numberOfServicesToCompensate == serviceResult.Count())
            {
                // All services fulfilled returned all data, only add all Collected items
                foreach (var item in serviceResult)
                {
                    unorderdResult.AddRange(item.Value);
                }
            }
            else
            {
                // Not all services fulfilled returned all data, so cut off the remaining items from serviceResult types
                foreach (var item in serviceResult)
                {
                    // Items newer than the cutoff are dropped because a full source may have
                    // unseen items before them; they are fetched again on the next page, which
                    // starts just after the last kept item.
                    item.Value.RemoveAll(x => x.ServiceUpdated > serviceUpdatedToDate);
                    unorderdResult.AddRange(item.Value);
                }
            }

            // Order the results by the ServiceUpdated value ascending
            var newsFeedResult = unorderdResult.OrderBy(nf => nf.ServiceUpdated).ToList();

            // Calculate next tick value
            long nextTick;
            if (newsFeedResult.Count > 0)
            {
                var lastElement = newsFeedResult.Last().ServiceUpdated;
                // Adding one microsecond, the resolution the dates are stored with, moves the
                // cursor past the last returned item, so it is not returned again.
                nextTick = lastElement.AddMicroseconds(1).Ticks;
            }
            else
            {
                // With no items the cursor stays where it was, so the caller polls the same tick
                // again. If the start was looked up, it is the found earliest tick, or 0 when no
                // source has a start date.
                nextTick = startTick;
            }
            

            return new NewsFeedResult {NewsFeeds = newsFeedResult, NextStartTick = nextTick};
        }

        /// <summary>
        /// Returns the earliest Tick from all providers. This value will be taken as a start tick for the first loading.
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public long GetStartTick(string applicationId)
        {
            DateTime? minimumTicks = null;

            foreach (var apiService in _socialMediaApiServices)
            {
                var ticks = apiService.GetApplicationStartDate(applicationId);

                if (ticks.HasValue)
                {
                    // Take the earliest DateTime
                    if (minimumTicks.HasValue)
                    {
                        // Sources without a start date are ignored; the earliest of the rest wins.
                        if (ticks < minimumTicks)
                        {
                            minimumTicks = ticks;
                        }
                    }
                    else
                    {
                        minimumTicks = ticks;
                    }
                }
            }

            // Returns the ticks value from the earliest DateTime, or 0 ticks
            return minimumTicks.HasValue ? minimumTicks.Value.Ticks : 0;
        }

        /// <summary>
        /// With a source system given, only that service is asked and its onlyApproved setting is
        /// honoured. Without one, every service is asked in order with approval required, and the
        /// first non-null item is returned, or null if none match.
        /// </summary>
        public NewsFeed GetNewsFeed(
            string applicationId,
            string likeableWebFeedId,
            SourceSystem? sourceSystem = null,
            bool onlyApproved = true)
        {
            if (sourceSystem.HasValue)
            {
                var socialMediaApiService = GetApiServiceBySourceSystem(sourceSystem.Value);
                return socialMediaApiService.GetNewsFeed(applicationId, likeableWebFeedId, onlyApproved);
            }

            // Try to find NewsFeed item from all services by LikeableWebFeedId
            return _socialMediaApiServices
                .Select(apiService => apiService.GetNewsFeed(applicationId, likeableWebFeedId, true))
                .FirstOrDefault(newsFeed => newsFeed != null);
        }

        /// <summary>
        /// Find a service our of the intented service collection by type.
        /// </summary>
        /// <param name="sourceSystem">Service source system.</param>
        /// <returns>ISocialMediaApiService service instance.</returns>
        private ISocialMediaApiService GetApiServiceBySourceSystem(SourceSystem sourceSystem)
        {
            foreach (var socialMediaApiService in _socialMediaApiServices)
            {
                // Matching is by concrete service type, so a source system is only found when the
                // matching service class is registered.
                if (sourceSystem == SourceSystem.Facebook && socialMediaApiService is Facebook.FacebookApiService)
                {
                    return socialMediaApiService;
                }

                if (sourceSystem == SourceSystem.Instagram && socialMediaApiService is Instagram.InstagramApiService)
                {
                    return socialMediaApiService;
                }

                if (sourceSystem == SourceSystem.Youtube && socialMediaApiService is Youtube.YoutubeApiService)
                {
                    return socialMediaApiService;
                }
            }

            // This is reached for any source system not handled above or with no registered
            // service for it.
            throw new NotImplementedException("SourceSystem not definied!");
        }
    }
}
