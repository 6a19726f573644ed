/*
 * Inserts or updates a batch of fetched Instagram posts for one stream and reports which entries
 * were created or updated. For each post, StoreMedia looks up the stored row by stream id and
 * media id. A missing row is created with a counter-based id; an existing one is compared field by
 * field through MediaObjectHasChanged, and unchanged rows are skipped. A created or changed row is
 * saved first, then its tags are replaced through TagService, then its photos are deleted and
 * added again, each step committing on its own. Any exception stops the rest of the batch and is
 * logged, and the ids recorded so far are still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InstaSharp.Endpoints;
using log4net;
using System.Reflection;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;
using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    public class InstagramStoreMediaService
    {
        public InstagramStoreMediaService(ILikeableWebDatabase likeableWebDatabase, 
                                          ICounterService counterService,
                                          TagService tagService)
        {
            _likeableWebDatabase = likeableWebDatabase;
            _counterService = counterService;
            _tagService = tagService;
        }

        public StoreResult StoreMedia(string instagramStreamId, IEnumerable<InstagramStoreMedia> instagramStoreMedias)
        {
            // Created before the try, so ids recorded before a failure still reach the caller.
            var storeResult = new StoreResult(instagramStreamId);
            try
            {
                foreach (var instagramStoreMedia in instagramStoreMedias)
                {
                    // One timestamp per item, so a new row gets the same value for
                    // InstagramCreated and InstagramUpdated.
                    var now = DateTime.Now;
                    var isNewEntity = false;
                    var hasChanged = false;
                    // Throws when the stream already holds more than one row for this media id;
                    // the general catch below handles that and ends the whole batch.
                    var instagramMedia = GetInstagramMediaById(instagramStoreMedia.InstagramMediaStreamId, instagramStoreMedia.MediaId);

                    if (instagramMedia == null)
                    {
                        isNewEntity = true;
                        instagramMedia = new InstagramMedia();
                        // The counter id is also the prefix of the format string: for stream S1
                        // the counter is S1_INF, and if the service formats its next value 42 with
                        // S1_INF{0:D7} the id becomes S1_INF0000042.
                        var instagramFeedIndexCounterId = instagramStoreMedia.InstagramMediaStreamId + "_INF";
                        instagramMedia.InstagramMediaId = _counterService.NextWithFormatString(instagramFeedIndexCounterId, instagramFeedIndexCounterId + "{0:D7}");
                        instagramMedia.InstagramStreamId = instagramStoreMedia.InstagramMediaStreamId;
                        instagramMedia.MediaId = instagramStoreMedia.MediaId;
                        instagramMedia.InstagramCreated = now;
                    }
                    else
                    {
                        // An existing row is rewritten only when a difference is found; otherwise
                        // nothing is saved and its id is not added to either result list.
                        hasChanged = MediaObjectHasChanged(instagramMedia, instagramStoreMedia);
                    }

                    if (isNewEntity || hasChanged)
                    {
                        instagramMedia.Link = instagramStoreMedia.Link;
                        instagramMedia.Likes = instagramStoreMedia.Likes;
                        instagramMedia.UserId = instagramStoreMedia.User.Id;
                        instagramMedia.UserName = instagramStoreMedia.User.UserName;
                        instagramMedia.UserPresentationName = instagramStoreMedia.User.FullName;
                        instagramMedia.Caption = instagramStoreMedia.Caption;
                        instagramMedia.Text = TextTagHelper.RemoveTags(instagramStoreMedia.Caption);
                        instagramMedia.Tags = TextTagHelper.TagsToString(instagramStoreMedia.Tags);
                        instagramMedia.AttachedMediaType = instagramStoreMedia.AttachedMediaType;
                        instagramMedia.Created = instagramStoreMedia.Created;
                        instagramMedia.InstagramUpdated = now;

                        // With no incoming location the stored location fields keep their values,
                        // and MediaObjectHasChanged skips location in that case as well.
                        if (instagramStoreMedia.Location != null)
                        {
                            instagramMedia.LocationName = instagramStoreMedia.Location.Name;
                            instagramMedia.Latitude = instagramStoreMedia.Location.Latitude;
                            instagramMedia.Longitude = instagramStoreMedia.Location.Longitude;
                        }

                        if (isNewEntity)
                        {
                            _likeableWebDatabase.Add(instagramMedia);
                        }
                        else
                        {
                            _likeableWebDatabase.Attach(instagramMedia);
                        }

                        // The media row must exist before tags and photos refer to it by id. Its id
                        // is recorded only once it is saved.
                        _likeableWebDatabase.SaveChanges();
                        (isNewEntity ? storeResult.NewLikeableWebFeedIds : storeResult.UpdatedLikeableWebFeedIds).Add(instagramMedia.InstagramMediaId);

                        // need to save media object - before append tags (reference constraints...)
                        _tagService.StoreTags(instagramMedia.InstagramStream.Application, 
                                              instagramMedia.InstagramStreamId, 
                                              instagramMedia.InstagramMediaId,
                                              instagramStoreMedia.Tags);

                        // Runs after the media save and the tag update, so the photo rows can
                        // refer to a saved media id.
                        StorePhotos(instagramMedia, instagramStoreMedia);
                    }
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
            {
                // Builds one log line from every validation failure: the entity type name, then
                // each failing property name and its message.
                string msg = "";
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    msg += validationErrors.Entry.Entity.GetType().Name + " ";
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        msg += validationError.PropertyName + " " + validationError.ErrorMessage + " ";
                    }
                }
                Log.Error(msg, dbEx);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException dbUpEx)
            {
                Log.Error(dbUpEx.InnerException.ToString(), dbUpEx);
            }
            catch (Exception ex)
            {
                // This also catches the duplicate-media exception from GetInstagramMediaById.
                Log.Error(ex);
            }

            return storeResult;
        }

        /// <summary>
        /// Returns true at the first difference it finds. Strings are compared with
        /// culture-invariant ordering, and two nulls count as equal. Text and Tags are compared
        /// with the same derived values StoreMedia would write, so an unchanged caption doesn't
        /// count as a change. Created is compared by Ticks, so DateTimeKind is ignored, and photos
        /// are compared only by how many there are.
        /// </summary>
        public bool MediaObjectHasChanged(InstagramMedia instagramMedia, InstagramStoreMedia instagramStoreMedia)
        {
            if (instagramMedia.Likes               != instagramStoreMedia.Likes                          ||
                String.Compare(instagramMedia.Link, instagramStoreMedia.Link, 
                               StringComparison.InvariantCulture) != 0                                  ||
                String.Compare(instagramMedia.Caption, instagramStoreMedia.Caption, 
                               StringComparison.InvariantCulture) != 0                                  ||
                String.Compare(instagramMedia.Text, 
                               TextTagHelper.RemoveTags(instagramStoreMedia.Caption),
                               StringComparison.InvariantCulture) != 0                                  ||
                String.Compare(instagramMedia.UserId, instagramStoreMedia.User.Id, 
                               StringComparison.InvariantCulture) != 0                                  ||
                String.Compare(instagramMedia.UserName, instagramStoreMedia.User.UserName, 
                               StringComparison.InvariantCulture) != 0                                  ||
                String.Compare(instagramMedia.UserPresentationName, instagramStoreMedia.User.FullName, 
                               StringComparison.InvariantCulture) != 0                                  ||
                String.Compare(instagramMedia.Tags, TextTagHelper.TagsToString(instagramStoreMedia.Tags), 
                               StringComparison.InvariantCulture) != 0                                  ||
                instagramMedia.AttachedMediaType                  != instagramStoreMedia.AttachedMediaType ||
                instagramMedia.Created.Ticks                      != instagramStoreMedia.Created.Ticks     ||
                instagramMedia.Photos.Count                       != instagramStoreMedia.Photos.Count)
            {
                return true;
            }

            // Location counts only when the incoming post has one, which matches StoreMedia
            // leaving stored location fields alone otherwise.
            if (instagramStoreMedia.Location != null)
            {
                if (String.Compare(instagramMedia.LocationName, instagramStoreMedia.Location.Name, StringComparison.InvariantCulture) != 0)
                {
                    return true;
                }

                // A stored null coordinate skips the check. Both sides are rounded to four
                // decimals away from zero, so 55.67615 and 55.6762 both become 55.6762 and count
                // as equal.
                if (instagramMedia.Latitude != null)
                {
                    if (Decimal.Round((decimal)instagramMedia.Latitude, 4, MidpointRounding.AwayFromZero) != Decimal.Round(instagramStoreMedia.Location.Latitude, 4, MidpointRounding.AwayFromZero))
                    {
                        return true;
                    }
                }

                if (instagramMedia.Longitude != null)
                {
                    if (Decimal.Round((decimal)instagramMedia.Longitude, 4, MidpointRounding.AwayFromZero) != Decimal.Round(instagramStoreMedia.Location.Longitude, 4, MidpointRounding.AwayFromZero))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the media's photo set: the old photos are deleted and committed first, then one
        /// row is added per incoming photo, numbered in incoming order.
        /// </summary>
        private void StorePhotos(InstagramMedia instagramMedia, InstagramStoreMedia instagramStoreMedia)
        {
            // delete all photos on this object
            DeletePhotos(instagramMedia);
            var cnt = 0;
            foreach (var photo in instagramStoreMedia.Photos)
            {
                cnt += 1;
                // The counter starts at 1 and D2 pads it to two digits, so the first photo of
                // S1_INF0000042 gets S1_INF0000042_PHT01; a hundredth photo would get _PHT100.
                var photoEntry = new InstagramPhoto
                {
                    InstagramPhotoId = instagramMedia.InstagramMediaId + string.Format("_PHT{0:D2}", cnt),
                    InstagramMedia = instagramMedia,
                    Url = photo.Url,
                    Resolution = (int)photo.Resolution,
                    Height = photo.Height,
                    Width = photo.Width,
                };
                _likeableWebDatabase.Add(photoEntry);
            }

            _likeableWebDatabase.SaveChanges();
        }

        private void DeletePhotos(InstagramMedia instagramMedia)
        {
            // Each pass deletes the current first photo, and the loop runs until Photos is empty,
            // so it depends on Delete taking the entity out of that collection.
            while (instagramMedia.Photos.Any())
            {
                var instagramPhoto = instagramMedia.Photos.First();
                _likeableWebDatabase.Delete(instagramPhoto);
            }
            _likeableWebDatabase.SaveChanges();
        }

        private InstagramMedia GetInstagramMediaById(string streamId, string mediaId)
        {
            // Counting first makes a duplicate pair raise an exception instead of one row being
            // picked; the second query then returns the row, or null when none exists.
            var instagramMediaMatches = _likeableWebDatabase.InstagramMedias.Count(x => x.InstagramStreamId == streamId && x.MediaId == mediaId);
            if (instagramMediaMatches > 1)
            {
                throw new Exception("Can't be two media objects in the same stream!!");
            }

            return _likeableWebDatabase.InstagramMedias.FirstOrDefault(x => x.InstagramStreamId == streamId && x.MediaId == mediaId);
        }

        private readonly ILikeableWebDatabase _likeableWebDatabase;
        private readonly ICounterService _counterService;
        private readonly TagService _tagService;
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }

}
