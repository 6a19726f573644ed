/*
 * Writes fetched videos into the database, inserting new rows and rewriting changed ones, and
 * reports which ids were added or updated. For each video, StoreVideos looks up the existing row
 * by stream and video id. If there is none it builds a new entity with a counter-based id;
 * otherwise it compares the fields with VideoObjectHasChanged. Each new or changed video is saved
 * on its own before its tags go to TagService. Errors are logged rather than thrown, so the caller
 * gets a StoreResult listing only the videos saved before a failure.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using log4net;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;
using System.Reflection;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Store
{
    public class YoutubeStoreVideoService
    {
        #region Properties
        private readonly ILikeableWebDatabase _likeableWebDatabase;
        /// <summary>
        /// Issues the per-stream sequence numbers that form new video ids.
        /// </summary>
        private readonly ICounterService _counterService;
        private readonly TagService _tagService;
        #endregion

        #region Constructor
        public YoutubeStoreVideoService(ILikeableWebDatabase likeableWebDatabase, ICounterService counterService, TagService tagService)
        {
            _likeableWebDatabase = likeableWebDatabase;
            _counterService = counterService;
            _tagService = tagService;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The first exception stops the loop and is logged, so the returned result may cover only
        /// part of the input.
        /// </summary>
        public StoreResult StoreVideos(string youTubeStreamId, IEnumerable<YoutubeStoreVideo> youtubeStoreVideos)
        {
            var storeResult = new StoreResult(youTubeStreamId);
            try
            {
                foreach (var youtubeStoreVideo in youtubeStoreVideos)
                {
                    var isNewVideoObject = false;
                    var isUpdatedVideoObject = false;
                    // One timestamp per video serves as both the created and the updated time of a
                    // new row.
                    var timestamp = DateTime.Now;

                    // Throws if the stream already holds two rows for this video, which ends the
                    // whole batch through the generic catch.
                    var youtubeVideo = GetYoutubeVideoById(youtubeStoreVideo.YoutubeStreamId, youtubeStoreVideo.VideoId);
                    if (youtubeVideo == null)
                    {
                        isNewVideoObject = true;
                        youtubeVideo = new Data.Entities.YoutubeVideo();
                        // The format pads its argument to seven digits: for stream S1 and value 42
                        // it yields S1_YTB0000042.
                        var counterId = youtubeStoreVideo.YoutubeStreamId + "_YTB";
                        youtubeVideo.YoutubeVideoId = _counterService.NextWithFormatString(counterId, counterId + "{0:D7}");
                        youtubeVideo.YoutubeStreamId = youtubeStoreVideo.YoutubeStreamId;
                        youtubeVideo.VideoId = youtubeStoreVideo.VideoId;
                        // YoutubeCreated is set only on insert, so updates keep the first stored
                        // value.
                        youtubeVideo.YoutubeCreated = timestamp;
                    }
                    else
                    {
                        isUpdatedVideoObject = VideoObjectHasChanged(youtubeVideo, youtubeStoreVideo);
                    }

                    // Unchanged existing rows are skipped entirely: no save, no result entry and
                    // no tag update.
                    if (isNewVideoObject || isUpdatedVideoObject)
                    {
                        // Text is stored with tags removed, the same cleaning
                        // VideoObjectHasChanged applies, so an unchanged video compares equal on
                        // the next run.
                        youtubeVideo.UserId = youtubeStoreVideo.UserId.RemoveTags();
                        youtubeVideo.UserName = youtubeStoreVideo.UserName.RemoveTags();
                        youtubeVideo.UserPresentationName = youtubeStoreVideo.UserPresentationName.RemoveTags();
                        youtubeVideo.Title = youtubeStoreVideo.Title.RemoveTags();
                        youtubeVideo.Description = youtubeStoreVideo.Description.RemoveTags();
                        youtubeVideo.Created = youtubeStoreVideo.Created;
                        youtubeVideo.Likes = youtubeStoreVideo.Likes;
                        youtubeVideo.Dislikes = youtubeStoreVideo.Dislikes;
                        youtubeVideo.ViewCount = youtubeStoreVideo.ViewCount;
                        youtubeVideo.Url = youtubeStoreVideo.Url;
                        youtubeVideo.Created = youtubeStoreVideo.Created;
                        youtubeVideo.YoutubeUpdated = timestamp;
                        // Stored as one joined string, which is the form compared on later runs.
                        youtubeVideo.Tags = youtubeStoreVideo.Tags.TagsToString();

                        if (isNewVideoObject)
                        {
                            _likeableWebDatabase.Add(youtubeVideo);
                        }
                        else
                        {
                            _likeableWebDatabase.Attach(youtubeVideo);
                        }

                        // Saved before storing tags so the video row exists first, and so a later
                        // failure keeps earlier videos. Its id is recorded only once it is saved.
                        _likeableWebDatabase.SaveChanges();
                        (isNewVideoObject ? storeResult.NewLikeableWebFeedIds : storeResult.UpdatedLikeableWebFeedIds).Add(youtubeVideo.YoutubeVideoId);

                        // Reads the stream's Application through the navigation property of the
                        // saved video; the original tag list is passed, not the joined string.
                        _tagService.StoreTags(youtubeVideo.YoutubeStream.Application, youtubeVideo.YoutubeStreamId, youtubeVideo.YoutubeVideoId, youtubeStoreVideo.Tags);
                    }
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Builds one line naming each failing entity type followed by its property errors,
                // for example "YoutubeVideo Title <message> ".
                var message = "";
                foreach (var validationErrors in ex.EntityValidationErrors)
                {
                    message += validationErrors.Entry.Entity.GetType().Name + " ";
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        message += validationError.PropertyName + " " + validationError.ErrorMessage + " ";
                    }
                }
                Log.Error(message, ex);
            }
            catch (DbUpdateException ex)
            {
                Log.Error(ex.InnerException.ToString(), ex);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            // Returned after a logged exception as well as on success.
            return storeResult;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Counts the matches first, so duplicates raise an error instead of one being picked
        /// silently; otherwise it returns the single match or null.
        /// </summary>
        Data.Entities.YoutubeVideo GetYoutubeVideoById(string streamId, string videoId)
        {
            var count = _likeableWebDatabase.YoutubeVideos.Count(x => x.YoutubeStreamId == streamId && x.VideoId == videoId);
            if (count > 1)
            {
                throw new Exception("Can't be two video objects in the same stream!!");
            }
            return _likeableWebDatabase.YoutubeVideos.FirstOrDefault(x => x.YoutubeStreamId == streamId && x.VideoId == videoId);
        }

        /// <summary>
        /// True when any stored field differs from the incoming one after the same RemoveTags and
        /// TagsToString cleaning used on write, with culture-invariant string comparison; counters
        /// count too, so a single new like or view rewrites the row.
        /// </summary>
        public bool VideoObjectHasChanged(YoutubeVideo youtubeVideo, YoutubeStoreVideo youtubeStoreVideo)
        {
            return youtubeVideo.Created != youtubeStoreVideo.Created ||
            string.Compare(youtubeVideo.Description, youtubeStoreVideo.Description.RemoveTags(), StringComparison.InvariantCulture) != 0 ||
            string.Compare(youtubeVideo.Title, youtubeStoreVideo.Title.RemoveTags(), StringComparison.InvariantCulture) != 0 ||
            string.Compare(youtubeVideo.UserId, youtubeStoreVideo.UserId.RemoveTags(), StringComparison.InvariantCulture) != 0 ||
            string.Compare(youtubeVideo.UserName, youtubeStoreVideo.UserName.RemoveTags(), StringComparison.InvariantCulture) != 0 ||
            string.Compare(youtubeVideo.UserPresentationName, youtubeStoreVideo.UserPresentationName.RemoveTags(), StringComparison.InvariantCulture) != 0 ||
            string.Compare(youtubeVideo.Url, youtubeStoreVideo.Url, StringComparison.InvariantCulture) != 0 ||
            string.Compare(youtubeVideo.Tags, youtubeStoreVideo.Tags.TagsToString(), StringComparison.InvariantCulture) != 0 ||
            youtubeVideo.Created != youtubeStoreVideo.Created ||
            youtubeVideo.Likes != youtubeStoreVideo.Likes ||
            youtubeVideo.Dislikes != youtubeStoreVideo.Dislikes ||
            youtubeVideo.ViewCount != youtubeStoreVideo.ViewCount;

        }
        #endregion

        #region Resourced

        /// <summary>
        /// Logger named after the declaring class and shared by all instances.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
