/*
 * Reads Facebook feed rows through the injected ILikeableWebDatabase and maps them to the shared
 * NewsFeed contract for one application at a time. Each query reaches the application through the
 * row's FacebookPageStream, so a feed belongs to an application only by way of its page stream.
 * The methods share no state besides the database handle, and they need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;
using FenteVia.LikeableWeb.Contract.Declarations;
using FenteVia.LikeableWeb.Contract.NewsFeed;

namespace Fentevia.LikeableWeb.FeedService.API.Services.Facebook
{
    /// <summary>
    /// Implements ISocialMediaApiService for the Facebook source, so every NewsFeed it builds has
    /// SourceSystem set to Facebook.
    /// </summary>
    public class FacebookApiService : ISocialMediaApiService
    {
        /// <summary>
        /// The only dependency, set once in the constructor; every query in the class goes through
        /// it.
        /// </summary>
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        public FacebookApiService(ILikeableWebDatabase likeableWebDatabase)
        {
            _likeableWebDatabase = likeableWebDatabase;
        }

        /// <summary>
        /// Looks at all of the application's posts, whatever their Status, and does not check
        /// whether the page stream is active.
        /// </summary>
        public DateTime? GetApplicationStartDate(string applicationId)
        {
            var fbFeed = _likeableWebDatabase.FacebookFeeds
                .Where(fbf => fbf.FacebookPageStream.ApplicationId == applicationId)
                .OrderBy(fbf => fbf.FacebookCreated)
                .Take(1)
                .Select(fbf => (DateTime?)fbf.FacebookCreated);
            // FacebookCreated is taken in ascending order, so this returns the earliest post date
            // for the application. Projecting the nullable date makes the result null, not
            // DateTime.MinValue, when the application has no posts.
            return fbFeed.FirstOrDefault();
        }

        /// <summary>
        /// Keeps only rows from active page streams whose FacebookUpdated is at or after
        /// serviceUpdatedFromDate. When onlyApproved is true, the integer Status must be below the
        /// Declined enum value; when it is false, every status passes.
        /// </summary>
        public IEnumerable<NewsFeed> GetApplicationNewsFeeds(string applicationId, int maxFetchLimit, DateTime serviceUpdatedFromDate, bool onlyApproved = true)
        {
            var result = _likeableWebDatabase.FacebookFeeds
               .Where(fbf =>
                 fbf.FacebookPageStream.ApplicationId == applicationId &&
                 fbf.FacebookUpdated >= serviceUpdatedFromDate &&
                 fbf.FacebookPageStream.IsActive &&
                 (!onlyApproved || fbf.Status < (int)NewsFeedStatus.Declined))
               .OrderBy(fbf => fbf.FacebookUpdated)
               .Select(fbf => new NewsFeed
               {
                   SourceSystem = SourceSystem.Facebook,
                   Source = fbf.FacebookPageStream.Name,
                   LikeableWebFeedId = fbf.FacebookFeedId,
                   PostId = fbf.FeedId,
                   UserId = fbf.UserId,
                   UserName = fbf.UserName,
                   UserPresentationName = fbf.UserPresentationName,                   
                   LocationName = fbf.LocationName,
                   Latitude = fbf.Latitude,
                   Longitude = fbf.Longitude,
                   Caption = fbf.Caption,
                   Text = fbf.Text,
                   Tags = fbf.Tags,
                   Href = fbf.LinkUrl,
                   Likes = fbf.Likes,                   
                   Created = fbf.Created,
                   Updated = fbf.Updated,
                   ServiceUpdated = fbf.FacebookUpdated,
                   AttachedMediaType = (AttachedMediaType)fbf.AttachedMediaType,
                   Comments = fbf.Comments.Select(x => new NewsFeedComment{ Text = x.Text, Likes = x.Likes}),
                   Photos = fbf.Photos.Select(x => new NewsFeedPhoto{LinkUrl = x.LinkUrl, Alt = x.Alt, Width = x.Width, Height = x.Height}),                   
               });

            // The rows are sorted by ascending FacebookUpdated, so Take keeps the oldest updates
            // first: with a limit of 50 and 80 matches, the 50 earliest are returned. Because the
            // date test is inclusive, starting the next call from the last ServiceUpdated returns
            // that row again. ToList runs the query here, and a limit of 0 yields an empty list.
            return result.Take(maxFetchLimit).ToList();
        }

        /// <summary>
        /// Unlike GetApplicationNewsFeeds, this has no active-stream or update-date filter, so a
        /// feed from an inactive page stream can still be returned.
        /// </summary>
        public NewsFeed GetNewsFeed(string applicationId, string likeableWebFeedId, bool onlyApproved = true)
        {
            var fbFeed = _likeableWebDatabase.FacebookFeeds
                .Where(fbf => fbf.FacebookPageStream.ApplicationId == applicationId
                    && fbf.FacebookFeedId == likeableWebFeedId
                    && (!onlyApproved || fbf.Status < (int)NewsFeedStatus.Declined));

            // The field mapping repeats the one in GetApplicationNewsFeeds, so a change to
            // NewsFeed fields must be made in both. FirstOrDefault returns null when no row
            // matches the id, the application or the approval rule.
            return fbFeed.Select(fbf => new NewsFeed
            {
                SourceSystem = SourceSystem.Facebook,
                Source = fbf.FacebookPageStream.Name,
                LikeableWebFeedId = fbf.FacebookFeedId,
                PostId = fbf.FeedId,
                UserId = fbf.UserId,
                UserName = fbf.UserName,
                UserPresentationName = fbf.UserPresentationName,
                LocationName = fbf.LocationName,
                Latitude = fbf.Latitude,
                Longitude = fbf.Longitude,
                Caption = fbf.Caption,
                Text = fbf.Text,
                Tags = fbf.Tags,
                Href = fbf.LinkUrl,
                Likes = fbf.Likes,               
                Created = fbf.Created,
                Updated = fbf.Updated,
                ServiceUpdated = fbf.FacebookUpdated,
                AttachedMediaType = (AttachedMediaType)fbf.AttachedMediaType,
                Comments = fbf.Comments.Select(x => new NewsFeedComment
                {
                    Text = x.Text,
                    Likes = x.Likes
                }),
                
                Photos = fbf.Photos.Select(x => new NewsFeedPhoto
                {
                    LinkUrl = x.LinkUrl,
                    Alt = x.Alt,
                    Width = x.Width,
                    Height = x.Height
                })
            }).FirstOrDefault();
        }
    }
}
