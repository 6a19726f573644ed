/*
 * Reads Instagram media rows from the injected database and turns them into NewsFeed objects for
 * one application, matching each row through its stream's ApplicationId. One query finds the
 * earliest media creation time, one pages through media updated since a given time, and one
 * fetches a single item by its feed id. The class holds no state besides the database handle, so
 * its methods can be called in any order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FenteVia.LikeableWeb.Contract.NewsFeed;
using FenteVia.LikeableWeb.Contract.Declarations;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.API.Services.Instagram
{
    public class InstagramApiService : ISocialMediaApiService
    {
        /// <summary>
        /// Gives access to the InstagramMedias set that every query reads; it is set once in the
        /// constructor.
        /// </summary>
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        public InstagramApiService(ILikeableWebDatabase likeableWebDatabase)
        {
            _likeableWebDatabase = likeableWebDatabase;
        }

        /// <summary>
        /// Casting to DateTime? before FirstOrDefault makes an application with no media yield null
        /// rather than DateTime.MinValue, and the ascending sort on InstagramCreated makes the one
        /// row taken the oldest.
        /// </summary>
        public DateTime? GetApplicationStartDate(string applicationId)
        {
            return (from inst in _likeableWebDatabase.InstagramMedias
                    where inst.InstagramStream.ApplicationId == applicationId
                    orderby inst.InstagramCreated
                    select (DateTime?)inst.InstagramCreated).Take(1).FirstOrDefault();
        }

        /// <summary>
        /// Only media from active streams whose InstagramUpdated is at or after
        /// serviceUpdatedFromDate match; sorting ascending before Take keeps the oldest updates
        /// first, so with 120 matches and maxFetchLimit 50 the 50 earliest come back. Because the
        /// bound is inclusive, a caller that passes the last returned ServiceUpdated gets that item
        /// again.
        /// </summary>
        public IEnumerable<NewsFeed> GetApplicationNewsFeeds(string applicationId, int maxFetchLimit, DateTime serviceUpdatedFromDate, bool onlyApproved = true)
        {
            // ToList runs the query here, so callers that enumerate the result more than once do
            // not run it again.
            return (from inst in _likeableWebDatabase.InstagramMedias
                    where inst.InstagramStream.ApplicationId == applicationId && inst.InstagramUpdated >= serviceUpdatedFromDate &&
                    inst.InstagramStream.IsActive
                    orderby inst.InstagramUpdated
                    select new NewsFeed
                    {
                        SourceSystem = SourceSystem.Instagram,
                        Source = inst.InstagramStream.Name,
                        LikeableWebFeedId = inst.InstagramMediaId,
                        PostId = inst.MediaId,
                        UserId = inst.UserId,
                        UserName = inst.UserName,
                        UserPresentationName = inst.UserPresentationName,
                        LocationName = inst.LocationName,
                        Latitude = inst.Latitude,
                        Longitude = inst.Longitude,
                        Caption = inst.Caption,
                        Text = inst.Text,
                        Tags = inst.Tags,
                        Href = inst.Link,
                        Likes = inst.Likes,
                        Created = inst.Created,
                        Updated = inst.Created,
                        ServiceUpdated = inst.InstagramUpdated,
                        AttachedMediaType = (AttachedMediaType)inst.AttachedMediaType,
                        Photos = inst.Photos.Select(x => new NewsFeedPhoto { LinkUrl = x.Url, Width = x.Width, Height = x.Height })
                    }).Take(maxFetchLimit).ToList();
        }


        /// <summary>
        /// Matching on both applicationId and the feed id means an id that belongs to another
        /// application yields null, just as an unknown id does.
        /// </summary>
        public NewsFeed GetNewsFeed(string applicationId, string likeableWebFeedId, bool onlyApproved = true)
        {
            return (from inst in _likeableWebDatabase.InstagramMedias
                    where inst.InstagramStream.ApplicationId == applicationId && inst.InstagramMediaId == likeableWebFeedId
                    select new NewsFeed
                    {
                        SourceSystem = SourceSystem.Instagram,
                        Source = inst.InstagramStream.Name,
                        LikeableWebFeedId = inst.InstagramMediaId,
                        PostId = inst.MediaId,
                        UserId = inst.UserId,
                        UserName = inst.UserName,
                        UserPresentationName = inst.UserPresentationName,
                        LocationName = inst.LocationName,
                        Latitude = inst.Latitude,
                        Longitude = inst.Longitude,
                        Caption = inst.Caption,
                        Text = inst.Text,
                        Tags = inst.Tags,
                        Href = inst.Link,
                        Likes = inst.Likes,
                        Created = inst.Created,
                        Updated = inst.Created,
                        ServiceUpdated = inst.InstagramUpdated,
                        AttachedMediaType = (AttachedMediaType)inst.AttachedMediaType,
                        Photos = inst.Photos.Select(x => new NewsFeedPhoto { LinkUrl = x.Url, Width = x.Width, Height = x.Height })
                    }).FirstOrDefault();
        }
    }
}
