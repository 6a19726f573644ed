/*
 * Pulls posts from Facebook pages and stores them for each configured stream. FetchAndStoreTick
 * reads every stream id and runs FetchAndStoreUsingStreamId on each. That method works out a time
 * window from the stream's SyncDate and fetches posts for that window. StoreFeeds maps the posts
 * to store models and passes them to FacebookStoreFeedService. When anything was fetched,
 * ApplicationNotificationService is told about the result. The stream's SyncDate then moves to the
 * window end, so the next run carries on from there. Any exception is logged and rethrown, which
 * stops a tick before the remaining streams are handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch;
using Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;
using log4net;
using System.Reflection;
using Environment = System.Environment;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook
{
    public class FacebookService : ISocialMediaService
    {
        static readonly ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ILikeableWebDatabase _likeableWebDatabase;
        private readonly IFacebookFetchClient _facebookFetchClient;
        private readonly FacebookStoreFeedService _facebookStoreFeedService;
        private readonly ApplicationNotificationService _applicationNotificationService;
        /// <summary>
        /// Smallest fetch window, 12 hours; shorter windows are widened backwards from their end.
        /// </summary>
        private readonly TimeSpan _minTimeWindow = new TimeSpan(0,12,0,0);

        public FacebookService(ILikeableWebDatabase likeableWebDatabase, 
                               IFacebookFetchClient facebookFetchClient,
                               FacebookStoreFeedService facebookStoreFeedService,
                               ApplicationNotificationService applicationNotificationService)
        {
            _likeableWebDatabase = likeableWebDatabase;
            _facebookFetchClient = facebookFetchClient;
            _facebookStoreFeedService = facebookStoreFeedService;
            _applicationNotificationService = applicationNotificationService;
        }

        public void FetchAndStoreTick()
        {
            // ToList finishes the id query before the loop, which then saves changes per stream.
            var facebookPageStreamIds = _likeableWebDatabase.FacebookStreams.Select(i => i.FacebookPageStreamId).ToList();
            foreach (var facebookPageStreamId in facebookPageStreamIds)
            {
                FetchAndStoreUsingStreamId(facebookPageStreamId);
            }
        }

        /// <summary>
        /// Returns the plain StoreResult built from the stream id when the stream is missing or
        /// inactive, or when no posts come back.
        /// </summary>
        public StoreResult FetchAndStoreUsingStreamId(string facebookPageStreamId)
        {
            var result = new StoreResult(facebookPageStreamId);
            var stream = _likeableWebDatabase.FacebookStreams.Where(fs => fs.FacebookPageStreamId == facebookPageStreamId).FirstOrDefault();
            if (stream != null && stream.IsActive)
            {
                try
                {
                    // Calculate fetch dates
                    DateTime startDate = stream.SyncDate;
                    // The window runs from SyncDate for FetchIntervalInDays days and is capped at
                    // the current time below.
                    DateTime endDate = startDate.AddDays(stream.FetchIntervalInDays);
                    var now = DateTime.Now;

                    // Make sure that end date is not in the future
                    if (endDate > now)
                    {
                        endDate = now;
                    }

                    // Fetch range between start/end, make sure it's least 12 hours to make sure we capture all feeds.
                    var difference = endDate - startDate;
                    // Example: SyncDate 08:00, interval 1 day, now 14:00 the same day gives end
                    // 14:00 and a 6-hour span, so start moves back to 02:00, before SyncDate; a
                    // span of exactly 12 hours is left alone.
                    if (difference < _minTimeWindow)
                    {
                        startDate = endDate - _minTimeWindow;
                    }

                    var infoString = string.Format("Start fetching data for FacebookPageStreamName: '{1}'{0}StartDate: {2}, EndDate: {3}{0}",
                                                    Environment.NewLine, stream.Name, startDate.ToString("yyyyMMdd HH:mm:ss"), endDate.ToString("yyyyMMdd HH:mm:ss"));
                    Log.Debug(infoString);

                    // Get feeds
                    var feeds = _facebookFetchClient.GetFeeds(stream.PageId, startDate, endDate, 500);

                    // Store feeds
                    if (feeds.Any())
                    {
                        // The store service's result replaces the empty one; ApplySettings then
                        // adds the source system and application id that the notification needs.
                        result = StoreFeeds(facebookPageStreamId, feeds);
                        result.ApplySettings(FenteVia.LikeableWeb.Contract.Declarations.SourceSystem.Facebook, stream.ApplicationId);
                        infoString = string.Format("Data added for FacebookPageStreamName: '{1}'{0}Result: {2}{0}", Environment.NewLine, stream.Name, result);
                        // Logs at Info only when feeds were added or updated, otherwise at Debug.
                        if (result.UpdatedLikeableWebFeedIds.Count > 0 || result.NewLikeableWebFeedIds.Count > 0)
                        {
                            Log.Info(infoString);
                        }
                        else
                        {
                            Log.Debug(infoString);
                        }

                        // The notification runs before SyncDate is saved, so if it throws, the
                        // same window is fetched again on the next run.
                        _applicationNotificationService.NotificationStoreResultDelegator(result);
                    }

                    // SyncDate advances even when nothing was fetched.
                    stream.SyncDate = endDate;
                    _likeableWebDatabase.Attach(stream);
                    _likeableWebDatabase.SaveChanges();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    // Rethrowing after logging lets the caller see the failure and ends the
                    // current tick.
                    throw e;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each fetched post one to one into a FacebookStoreFeed, turning Text into Caption
        /// and the AttachedMedia enum into its integer value. It copies the post's comments and
        /// photos into the child lists, then stores all posts in one call to the store service.
        /// </summary>
        private StoreResult StoreFeeds(string facebookPageStreamId, IEnumerable<FacebookFetchFeed> facebookFetchFeeds)
        {
            var storeFeeds = new List<FacebookStoreFeed>();
            foreach (var feed in facebookFetchFeeds)
            {
                var storeFeed = new FacebookStoreFeed
                {
                    FacebookPageStreamId = facebookPageStreamId,
                    FeedId = feed.PostId,
                    UserId = feed.UserId,
                    UserName = feed.UserName,
                    UserPresentationName = feed.UserPresentationName,
                    LocationName = feed.LocationName,
                    Latitude = feed.Latitude,
                    Longitude = feed.Longitude,
                    Likes = feed.Likes,
                    LinkUrl = feed.LinkUrl,
                    VideoUrl = feed.VideoUrl,
                    Caption = feed.Text,
                    AttachedMediaType = (int)feed.AttachedMedia,
                    Created = feed.Created,
                    Updated = feed.Updated
                };

                // Adds to the Comments list made by the FacebookStoreFeed constructor.
                foreach (var comment in feed.Comments)
                {
                    var storeComment = new FacebookStoreComment
                    {
                        CommentId = comment.Id,
                        Text = comment.Text,
                        Likes = comment.Likes,
                        Created = comment.Created
                    };

                    storeFeed.Comments.Add(storeComment);
                }

                // Adds each photo's size and alt text to the Photos list made by the constructor.
                foreach (var photo in feed.Photos)
                {
                    var storePhoto = new FacebookStorePhoto
                    {
                        PhotoId = photo.Id,
                        LinkUrl = photo.LinkUrl,
                        Alt = photo.Alt,
                        Width = photo.Width,
                        Height = photo.Height
                    };

                    storeFeed.Photos.Add(storePhoto);
                }

                storeFeeds.Add(storeFeed);
            }

            // Store everything in database
            var storeResult = _facebookStoreFeedService.StoreFeeds(facebookPageStreamId, storeFeeds);
            return storeResult;
        }
    }
}
