/*
 * Runs the YouTube sync: for each stored stream it fetches the channel's videos, stores them and
 * records the sync time. FetchAndStoreTick reads all stream ids and calls
 * FetchAndStoreUsingStreamId on each one. That method skips missing or inactive streams and
 * fetches up to the configured limit through IYoutubeFetchClient. It then copies each fetched
 * video into a YoutubeStoreVideo and hands the batch to YoutubeStoreVideoService. The store result
 * is tagged with its source system and application, logged and passed to the notification service,
 * and exceptions in this step are logged per stream.
 */
using System;
using System.Linq;
using log4net;
using System.Reflection;
using System.Collections.Generic;
using Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Fetch;
using Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Store;
using Fentevia.LikeableWeb.FeedService.Configurations;
using FenteVia.LikeableWeb.Contract.Declarations;
using Fentevia.LikeableWeb.FeedService.Data.Entities;
using Fentevia.LikeableWeb.FeedService.Data;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube
{
    public class YoutubeVideoService : ISocialMediaService
    {


        #region Properties
        private readonly ILikeableWebDatabase _likeableWebDatabase;
        private readonly IYoutubeFetchClient _youtubeFetchClient;
        private readonly YoutubeStoreVideoService _youtubeStoreVideoService;
        private readonly YoutubeSettings _youtubeSettings;
        private readonly ApplicationNotificationService _applicationNotificationService;
        #endregion

        #region Constructor
        public YoutubeVideoService(ILikeableWebDatabase likeableWebDatabase, 
            IYoutubeFetchClient youtubeFetchClient, 
            YoutubeStoreVideoService youtubeStoreVideoService, 
            YoutubeSettings youtubeSettings,
            ApplicationNotificationService applicationNotificationService)
        {
            _likeableWebDatabase = likeableWebDatabase;
            _youtubeFetchClient = youtubeFetchClient;
            _youtubeStoreVideoService = youtubeStoreVideoService;
            _youtubeSettings = youtubeSettings;
            _applicationNotificationService = applicationNotificationService;
        }
        #endregion

        public void FetchAndStoreTick()
        {
            // ToList runs the query up front, so all ids are loaded before each per-stream call
            // queries the database again.
            var streamIds = _likeableWebDatabase.YoutubeStreams.Select(i => i.YoutubeStreamId).ToList();
            foreach (var id in streamIds)
            {
                FetchAndStoreUsingStreamId(id);
            }
        }

        public StoreResult FetchAndStoreUsingStreamId(string youtubeStreamId)
        {
            // Returned with no ids when the stream is missing or inactive, has no videos, or fails
            // before storing.
            var result = new StoreResult(youtubeStreamId);
            var stream = _likeableWebDatabase.YoutubeStreams.Where(ytb => ytb.YoutubeStreamId == youtubeStreamId).FirstOrDefault();
            if (stream != null && stream.IsActive)
            {
                try
                {
                    var logMsg = string.Format("Start fetching data for Youtube Channel: '{1}'{0}", Environment.NewLine, stream.ChannelId);
                    Log.Debug(logMsg);

                    // Taken before fetching, so SyncDate marks when this run started, not when it
                    // ended.
                    DateTime timestamp = DateTime.Now;
                    // FetchLimit caps how many videos one channel contributes per run.
                    var videos = _youtubeFetchClient.GetAllVideosForUser(stream.ChannelId, _youtubeSettings.FetchLimit);
                    // With no videos, storing and notification are skipped, but SyncDate is still
                    // updated.
                    if (videos.Any())
                    {
                        result = this.StoreVideos(youtubeStreamId, videos);
                        result.ApplySettings(SourceSystem.Youtube, stream.ApplicationId);

                        logMsg = string.Format("Data for Youtube Stream: '{1}'{0}Result: {2}{0}", Environment.NewLine, stream.Name, result == null ? "" : result.ToString());
                        // Logs at Info only when something was added or updated; a run with no
                        // changes logs at Debug.
                        if (result != null && (result.UpdatedLikeableWebFeedIds.Count > 0 || result.NewLikeableWebFeedIds.Count > 0))
                        {
                            Log.Info(logMsg);
                        }
                        else
                        {
                            Log.Debug(logMsg);
                        }
                        _applicationNotificationService.NotificationStoreResultDelegator(result);
                    }
                    
                    // Skipped when the fetch or a later step throws, so that stream's SyncDate
                    // keeps its old value.
                    stream.SyncDate = timestamp;
                    _likeableWebDatabase.Attach(stream);
                    _likeableWebDatabase.SaveChanges();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies each fetched video field by field and adds the stream id that the store step
        /// needs for lookup and id generation; the Tags list is shared by reference, not copied.
        /// </summary>
        StoreResult StoreVideos(string youtubeStreamId, IEnumerable<YoutubeFetchVideo> youtubeFetchVideos)
        {
            var youtubeStoreVideos = new List<YoutubeStoreVideo>();
            foreach (var youtubeFetchVideo in youtubeFetchVideos)
            {
                var youtubeStoreVideo = new YoutubeStoreVideo
                {
                    YoutubeStreamId = youtubeStreamId,
                    VideoId = youtubeFetchVideo.VideoId,
                    UserId = youtubeFetchVideo.UserId,
                    UserName = youtubeFetchVideo.UserName,
                    UserPresentationName = youtubeFetchVideo.UserPresentationName,
                    Description = youtubeFetchVideo.Description,
                    Created = youtubeFetchVideo.Created,
                    Dislikes = youtubeFetchVideo.Dislikes,
                    Likes = youtubeFetchVideo.Likes,
                    Tags = youtubeFetchVideo.Tags,
                    Title = youtubeFetchVideo.Title,
                    Url = youtubeFetchVideo.Url,
                    ViewCount = youtubeFetchVideo.ViewCount
                };

                youtubeStoreVideos.Add(youtubeStoreVideo);
            }

            return _youtubeStoreVideoService.StoreVideos(youtubeStreamId, youtubeStoreVideos);
        }

        #region resource
        /// <summary>
        /// Logger named after the declaring class.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
