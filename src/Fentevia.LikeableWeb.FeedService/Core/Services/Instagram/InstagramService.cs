/*
 * Runs the periodic Instagram import. For each InstagramStream it decides whether to fetch,
 * fetches through IInstagramFetchClient, maps the results to InstagramStoreMedia, hands them to
 * InstagramStoreMediaService and passes the StoreResult to the notification service. User streams
 * fetch either since the last sync or in full; tag streams fetch only after a configured interval.
 * Each stream's SyncDate is the state shared between ticks. It moves forward to the fetch start
 * time only after a fetch that ran without an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenteVia.LikeableWeb.Contract.Declarations;
using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch;
using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;
using log4net;
using Fentevia.LikeableWeb.FeedService.Configurations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram
{
    public class InstagramService : ISocialMediaService
    {
        /// <summary>
        /// Source of the stream definitions and target of the SyncDate updates.
        /// </summary>
        private readonly ILikeableWebDatabase _likeableWebDatabase;
        private readonly IInstagramFetchClient _instagramFetchClient;
        private readonly InstagramStoreMediaService _instagramStoreMediaService;
        private readonly InstagramSettings _settings;
        private readonly ApplicationNotificationService _applicationNotificationService;
        
        public InstagramService(ILikeableWebDatabase likeableWebDatabase, IInstagramFetchClient instagramFetchClient, InstagramStoreMediaService instagramStoreMediaService, InstagramSettings settings, ApplicationNotificationService applicationNotificationService)
        {
            _likeableWebDatabase = likeableWebDatabase;
            _instagramFetchClient = instagramFetchClient;
            _instagramStoreMediaService = instagramStoreMediaService;
            _settings = settings;
            _applicationNotificationService = applicationNotificationService;
        }

        /// <summary>
        /// One scheduler tick: handles every stream id in turn and ignores each per-stream result.
        /// </summary>
        public void FetchAndStoreTick()
        {
            // ToList finishes the query before the loop, so each per-stream call can query and
            // save the same database during the iteration.
            var instagramStreamIds = _likeableWebDatabase.InstagramPageStreams.Select(i => i.InstagramStreamId).ToList();

            foreach (var instagramStreamId in instagramStreamIds)
            {
                FetchAndStoreUsingStreamId(instagramStreamId);
            }
        }

        /// <summary>
        /// Fetches and stores one stream and returns what was stored. An unknown id or an inactive
        /// stream returns the empty StoreResult created for the id. So does any run that throws,
        /// because exceptions are logged and not rethrown.
        /// </summary>
        public StoreResult FetchAndStoreUsingStreamId(string instagramStreamId)
        {
            var storeResult = new StoreResult(instagramStreamId);

            var instagramPageStream = _likeableWebDatabase.InstagramPageStreams.Where(inps => inps.InstagramStreamId == instagramStreamId).FirstOrDefault();
            if (instagramPageStream != null && instagramPageStream.IsActive)
            {
                try
                {
                    var logMessage = String.Format("Start fetching data for instagramPageStreamName: '{1}'{0}", Environment.NewLine, instagramPageStream.Name);
                    Log.Debug(logMessage);

                    var fetchedMediaList = new List<InstagramFetchMedia>();
                    // Taken before the fetch, so that once it is saved as SyncDate, items arriving
                    // during the fetch fall into the next window.
                    var fetchStartTime = DateTime.Now;
                    // Set only on branches that actually fetched. A tag stream skipped by the
                    // interval, or an unknown type, leaves SyncDate untouched.
                    var updateLastSyncTimeIfSuccess = false;

                    // Switch for stream type
                    switch ((StreamType)instagramPageStream.StreamType)
                    {
                        // User streams log in with the stored user name and password. If the last
                        // sync was 3 hours ago, that is under the fixed 5-hour threshold, so only
                        // media from SyncDate to now are fetched. After 6 hours, everything up to
                        // FetchLimit is fetched again.
                        case StreamType.User:

                            //If the last sync is recent then fetch only the time span since then
                            if (fetchStartTime - instagramPageStream.SyncDate < new TimeSpan(5, 0, 0))
                            {
                                //Fetch data since last fetch time
                                fetchedMediaList = _instagramFetchClient.GetMediaForUser(instagramPageStream.UserName, instagramPageStream.Password, instagramPageStream.SyncDate, fetchStartTime, _settings.FetchLimit);
                            }
                            else
                            {
                                //Fetch all data
                                fetchedMediaList = _instagramFetchClient.GetAllMediaForUser(instagramPageStream.UserName, instagramPageStream.Password, _settings.FetchLimit);
                            }

                            // Update the SyncTime
                            updateLastSyncTimeIfSuccess = true;

                            // SyncDate moves forward even when the fetch returned nothing,
                            // including the empty list returned after a failed login.
                            break;

                        // Tag streams are refetched in full, but only once more than
                        // FetchByTagTimeSpan has passed since SyncDate. With a 30-minute span, a
                        // stream synced 10 minutes ago is skipped and keeps its old SyncDate.
                        case StreamType.Tag:

                            //Only updateList if specified timespan is passed.
                            if (fetchStartTime - instagramPageStream.SyncDate > _settings.FetchByTagTimeSpan)
                            {
                                fetchedMediaList = _instagramFetchClient.GetAllMediaForTag(instagramPageStream.TagName, _settings.FetchLimit);

                                // Update the SyncTime
                                updateLastSyncTimeIfSuccess = true;
                            }
                            else
                            {
                                Log.Debug("Fetch ignored for instagram-tag: " + instagramPageStream.TagName + " since timespan is too short!");
                            }
                            break;

                        default:
                            // An unrecognised stream type fetches nothing and leaves SyncDate
                            // unchanged.
                            Log.Error("Instagram StreamType:" + instagramPageStream.StreamType + " is not definied!");
                            break;
                    }

                    // Storing and notification happen only when something was fetched; otherwise
                    // storeResult stays the empty one created above.
                    if (fetchedMediaList.Any())
                    {
                        // The StoreResult returned by the store service replaces the initial one.
                        storeResult = StoreMedia(instagramStreamId, fetchedMediaList);
                         
                        // Source system and application id are attached before the result is
                        // logged and passed on.
                        storeResult.ApplySettings(SourceSystem.Instagram, instagramPageStream.ApplicationId);

                        logMessage = String.Format("Data added for Instagram Stream: '{1}'{0}Result: {2}{0}", Environment.NewLine, instagramPageStream.Name, storeResult);

                        // Runs that changed nothing are logged only at Debug; Info is kept for
                        // runs that added or updated feeds.
                        if (storeResult.UpdatedLikeableWebFeedIds.Count > 0 || storeResult.NewLikeableWebFeedIds.Count > 0)
                        {
                          Log.Info(logMessage);
                        }
                        else
                        {
                          Log.Debug(logMessage);
                        }

                        _applicationNotificationService.NotificationStoreResultDelegator(storeResult);
                    }

                    // If a fetch was made save the sync-time to the active-stream
                    if (updateLastSyncTimeIfSuccess)
                    {
                        // Reached only if fetching and storing did not throw. An exception skips
                        // this step, so the same window is fetched again on the next tick.
                        instagramPageStream.SyncDate = fetchStartTime;
                        _likeableWebDatabase.Attach<InstagramStream>(instagramPageStream);
                        _likeableWebDatabase.SaveChanges();
                    }
                }
                catch (Exception exception)
                {
                    // Errors from fetching, storing, notifying or saving all end here, and none
                    // reach the caller.
                    Log.Error(exception);
                }
            }

            return storeResult;
        }


        /// <summary>
        /// Maps the fetched media to store objects for one stream and passes persistence to
        /// InstagramStoreMediaService.
        /// </summary>
        private StoreResult StoreMedia(string instagramStreamId, IEnumerable<InstagramFetchMedia> instagramFetchMedias)
        {
            var storeMedias = new List<InstagramStoreMedia>();

            foreach (var instagramFetchMedia in instagramFetchMedias)
            {
                // The nested User initializer sets properties on the InstagramUser that the
                // InstagramStoreMedia constructor already created; without that object it would
                // throw. Tags.ToList makes a separate copy of the tag list.
                var storeMedia = new InstagramStoreMedia()
                                     {
                                         InstagramMediaStreamId = instagramStreamId,
                                         MediaId = instagramFetchMedia.Id,
                                         Link = instagramFetchMedia.Link,
                                         Likes = instagramFetchMedia.Likes,
                                         Caption = instagramFetchMedia.Caption,
                                         AttachedMediaType = (int)instagramFetchMedia.AttachedMedia,
                                         Created = instagramFetchMedia.Created,
                                         Tags = instagramFetchMedia.Tags.ToList(),
                                         User =
                                             {
                                                 Id = instagramFetchMedia.User.Id,
                                                 UserName = instagramFetchMedia.User.UserName,
                                                 FullName = instagramFetchMedia.User.FullName,
                                                 FirstName = instagramFetchMedia.User.FirstName,
                                                 LastName = instagramFetchMedia.User.LastName,
                                                 ProfilePicture = instagramFetchMedia.User.ProfilePicture,
                                                 Bio = instagramFetchMedia.User.Bio,
                                                 UserWebSite = instagramFetchMedia.User.UserWebSite,
                                             }
                                     };

                // Location is copied into a new object only when present; otherwise it stays null.
                if (instagramFetchMedia.Location != null)
                {
                    storeMedia.Location = new Core.Services.Instagram.Declarations.InstagramLocation
                                             {
                                                 Id = instagramFetchMedia.Location.Id,
                                                 Name = instagramFetchMedia.Location.Name,
                                                 Latitude = instagramFetchMedia.Location.Latitude,
                                                 Longitude = instagramFetchMedia.Location.Longitude
                                             };
                }

                // Each fetched photo becomes one store photo, in the same order; GetFetchMediaList
                // produces three per item. Only resolution, URL and size are carried over.
                foreach (var instagramFetchPhoto in instagramFetchMedia.Photos)
                {
                    var instagramStorePhoto = new InstagramStorePhoto
                                                  {
                                                      Resolution = instagramFetchPhoto.PhotoResolution ,
                                                      Url = instagramFetchPhoto.Url,
                                                      Width = instagramFetchPhoto.Width,
                                                      Height = instagramFetchPhoto.Height,
                                                  };

                    storeMedia.Photos.Add(instagramStorePhoto);
                }

                storeMedias.Add(storeMedia);
            }

            // The whole batch is passed in one call, together with the stream id.
            return _instagramStoreMediaService.StoreMedia(instagramStreamId, storeMedias);
        }

        /// <summary>
        /// Logger named after this class.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
