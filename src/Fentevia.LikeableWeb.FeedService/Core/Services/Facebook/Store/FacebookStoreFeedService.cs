/*
 * Stores a batch of Facebook page-stream posts in the LikeableWeb database, together with their
 * tags, comments and photos, and reports which posts were new and which were updated. StoreFeeds
 * goes through the input in order. For each post it looks up the stored row by stream id and
 * source feed id, and either creates it with a counter-generated id or compares it field by field
 * with FeedObjectHasChanged. It writes the post only if the post is new or differs. After the post
 * is saved, its tags go to TagService, and StoreFeedComments and StoreFeedPhotos then upsert its
 * children under the post's FacebookFeedId, saving each item separately.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store
{
    public class FacebookStoreFeedService
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by every method here; each stored entity is followed by its own SaveChanges
        /// rather than one save per batch.
        /// </summary>
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        /// <summary>
        /// Supplies the sequential ids for new feeds, comments and photos, keyed by a string
        /// prefix.
        /// </summary>
        private readonly ICounterService _counterService;
        private readonly TagService _tagService;

        public FacebookStoreFeedService(ILikeableWebDatabase likeableWebDatabase, ICounterService counterService, TagService tagService)
        {
            _likeableWebDatabase = likeableWebDatabase;
            _counterService = counterService;
            _tagService = tagService;
        }

        /// <summary>
        /// Returns a StoreResult labelled with the given stream id whose two id lists hold the
        /// FacebookFeedIds written during this call. Lookups use each item's own
        /// FacebookPageStreamId, not this argument. Posts judged unchanged appear in neither list,
        /// and their comments and photos are not written.
        /// </summary>
        public StoreResult StoreFeeds(string facebookPageStreamId, IEnumerable<FacebookStoreFeed> facebookStoreFeeds)
        {
            var storeResult = new StoreResult(facebookPageStreamId);

            // The try wraps the whole loop rather than each item, so the first exception stops all
            // later feeds, while feeds saved before it stay saved and stay listed in the result.
            try
            {
                foreach (var facebookStoreFeed in facebookStoreFeeds)
                {
                    // Local-clock time taken once per feed; it becomes FacebookCreated for a new
                    // row and FacebookUpdated for every written row.
                    var created = DateTime.Now;
                    bool isNewFeedObject = false;
                    bool objectHasChanged = false;

                    // A post is identified by the pair of stream id and source FeedId; the
                    // generated FacebookFeedId plays no part in the lookup.
                    var facebookFeed = GetFacebookFeedById(facebookStoreFeed.FacebookPageStreamId,
                                                           facebookStoreFeed.FeedId);
                    if (facebookFeed == null)
                    {
                        isNewFeedObject = true;
                        facebookFeed = new FacebookFeed();
                        var facebookFeedIdString = facebookStoreFeed.FacebookPageStreamId + "_FBF";
                        // The counter key is the stream id plus _FBF, so numbering runs per
                        // stream; the format pads the number to seven digits, e.g. stream S1 with
                        // 42 gives S1_FBF0000042.
                        facebookFeed.FacebookFeedId = _counterService.NextWithFormatString(facebookFeedIdString,
                                                                                       facebookFeedIdString +
                                                                                       "{0:D7}");
                        facebookFeed.FacebookPageStreamId = facebookStoreFeed.FacebookPageStreamId;
                        facebookFeed.FeedId = facebookStoreFeed.FeedId;
                        // Set only on creation, so it keeps the first-seen time across later
                        // updates.
                        facebookFeed.FacebookCreated = created;
                    }
                    else
                    {
                        objectHasChanged = FeedObjectHasChanged(facebookFeed, facebookStoreFeed);
                    }

                    //jestlize existuji nejake zmeny ...
                    if (isNewFeedObject || objectHasChanged)
                    {
                        //feeds
                        facebookFeed.Likes = facebookStoreFeed.Likes;
                        // Stored as the invariant-culture string, the same form
                        // FeedObjectHasChanged compares against.
                        facebookFeed.UserId = facebookStoreFeed.UserId.ToString(CultureInfo.InvariantCulture);
                        facebookFeed.UserName = facebookStoreFeed.UserName.ToString(CultureInfo.InvariantCulture);
                        facebookFeed.UserPresentationName = facebookStoreFeed.UserPresentationName.ToString(CultureInfo.InvariantCulture);
                        facebookFeed.LinkUrl = facebookStoreFeed.LinkUrl;
                        facebookFeed.VideoUrl = facebookStoreFeed.VideoUrl;
                        facebookFeed.Caption = facebookStoreFeed.Caption;
                        // Text is the caption with its tags removed, and Tags is built from the
                        // keys found in the same caption; keys is reused for TagService below, so
                        // both see the same set.
                        facebookFeed.Text = TextTagHelper.RemoveTags(facebookStoreFeed.Caption);
                        var keys = TextTagHelper.StringToTags(facebookStoreFeed.Caption);
                        facebookFeed.Tags = TextTagHelper.TagsToString(keys);
                        facebookFeed.LocationName = facebookStoreFeed.LocationName;
                        facebookFeed.Latitude = facebookStoreFeed.Latitude;
                        facebookFeed.Longitude = facebookStoreFeed.Longitude;
                        facebookFeed.AttachedMediaType = facebookStoreFeed.AttachedMediaType;
                        facebookFeed.Created = facebookStoreFeed.Created;
                        facebookFeed.Updated = facebookStoreFeed.Updated;
                        facebookFeed.FacebookUpdated = created;

                        if (isNewFeedObject)
                        {
                            // New rows are added, and existing rows are attached before the save.
                            _likeableWebDatabase.Add(facebookFeed);
                        }
                        else
                        {
                            _likeableWebDatabase.Attach(facebookFeed);
                        }
                        // The post is saved before tags, comments and photos, which all refer to
                        // it by FacebookFeedId. Its id is recorded only once it is saved.
                        _likeableWebDatabase.SaveChanges();
                        (isNewFeedObject ? storeResult.NewLikeableWebFeedIds : storeResult.UpdatedLikeableWebFeedIds).Add(facebookFeed.FacebookFeedId);


                        //tags
                        _tagService.StoreTags(facebookFeed.FacebookPageStream.Application, facebookFeed.FacebookPageStreamId, facebookFeed.FacebookFeedId, keys);

                        //comments
                        StoreFeedComments(facebookFeed, facebookStoreFeed);

                        //photos
                        StoreFeedPhotos(facebookFeed, facebookStoreFeed);
                    }
                }
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
            {
                // Builds one log line listing each failing entity's type name followed by every
                // property name and error message, in the form TypeName Property Message Property
                // Message.
                var message = "";
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    message = message + validationErrors.Entry.Entity.GetType().Name + " ";
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        message += validationError.PropertyName + " " + validationError.ErrorMessage + " ";
                    }
                }

                Log.Error(message, dbEx);
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // The inner exception's text becomes the log message, with the outer exception
                // passed along for the stack trace.
                Log.Error(ex.InnerException.ToString(), ex);
            }            
            catch (Exception ex)
            {
                // Any other error is logged and not rethrown, so callers see only a result with
                // fewer ids.
                Log.Error(ex);
            }

            return storeResult;
        }

        /// <summary>
        /// Returns true when any compared value differs. A stored null UserId counts as matching
        /// any incoming id, and String.Compare treats two nulls as equal. Photos and comments are
        /// compared only by count, so an edited comment alone, with everything else equal, leaves
        /// the post unchanged and its children unwritten.
        /// </summary>
        public bool FeedObjectHasChanged(FacebookFeed facebookFeed, FacebookStoreFeed facebookStoreFeed)
        {
            bool dataIsEqual = false;

            // Text is compared with RemoveTags of the incoming caption, the same way it is derived
            // when stored, so an unchanged post compares equal; Created and Updated must match to
            // the tick.
            if (facebookFeed.Likes == facebookStoreFeed.Likes &&
                (facebookFeed.UserId == null || String.Compare(facebookFeed.UserId, facebookStoreFeed.UserId.ToString(CultureInfo.InvariantCulture), StringComparison.InvariantCulture) == 0) &&
                String.Compare(facebookFeed.UserName, facebookStoreFeed.UserName, StringComparison.InvariantCulture) == 0 &&
                String.Compare(facebookFeed.UserPresentationName, facebookStoreFeed.UserPresentationName, StringComparison.InvariantCulture) == 0 &&
                String.Compare(facebookFeed.LinkUrl, facebookStoreFeed.LinkUrl, StringComparison.InvariantCulture) == 0 &&
                String.Compare(facebookFeed.VideoUrl, facebookStoreFeed.VideoUrl, StringComparison.InvariantCulture) == 0 &&
                String.Compare(facebookFeed.Caption, facebookStoreFeed.Caption, StringComparison.InvariantCulture) == 0 &&
                String.Compare(facebookFeed.Text, TextTagHelper.RemoveTags(facebookStoreFeed.Caption),
                               StringComparison.InvariantCulture) == 0 &&
                String.Compare(facebookFeed.LocationName, facebookStoreFeed.LocationName, StringComparison.InvariantCulture) == 0 &&
                CompareHelper.IsGeoPosSame(facebookFeed.Latitude, facebookStoreFeed.Latitude) &&
                CompareHelper.IsGeoPosSame(facebookFeed.Longitude, facebookStoreFeed.Longitude) &&
                facebookFeed.AttachedMediaType == facebookStoreFeed.AttachedMediaType &&
                facebookFeed.Created.Ticks == facebookStoreFeed.Created.Ticks &&
                facebookFeed.Updated.Ticks == facebookStoreFeed.Updated.Ticks &&
                facebookFeed.Photos.Count == facebookStoreFeed.Photos.Count &&
                facebookFeed.Comments.Count == facebookStoreFeed.Comments.Count)
            {
                dataIsEqual = true;
            }
            return !dataIsEqual;
        }

        private FacebookFeed GetFacebookFeedById(string facebookPageStreamId, string facebookFeedId)
        {
            // Returns the first row matching stream and source feed id, or null when none exists.
            return _likeableWebDatabase.FacebookFeeds.FirstOrDefault(f => f.FacebookPageStreamId == facebookPageStreamId && f.FeedId == facebookFeedId);
        }

        /// <summary>
        /// Upserts each incoming comment under the given post, matching on FacebookFeedId and
        /// CommentId. Text, likes and creation time are overwritten on every existing match. Each
        /// comment is saved on its own, so a failure midway leaves the earlier comments saved.
        /// </summary>
        private void StoreFeedComments(FacebookFeed facebookFeed, FacebookStoreFeed facebookStoreFeed)
        {
            foreach (var facebookStoreComment in facebookStoreFeed.Comments)
            {
                bool isNewFacebookComment = false;

                var facebookComment = GetFacebookCommentByIds(facebookFeed.FacebookFeedId,
                                                              facebookStoreComment.CommentId);

                if (facebookComment == null)
                {
                    isNewFacebookComment = true;
                    facebookComment = new FacebookComment();
                    var facebookCommentIdString = facebookFeed.FacebookFeedId + "_FBC";
                    // Comment ids extend the post id with _FBC and a four-digit number, with a
                    // counter key per post, e.g. S1_FBF0000042_FBC0007.
                    facebookComment.FacebookCommentId = _counterService.NextWithFormatString(
                        facebookCommentIdString, facebookCommentIdString + "{0:D4}");
                    // Linked through the navigation property to the already saved post rather than
                    // by setting FacebookFeedId directly.
                    facebookComment.FacebookFeed = facebookFeed;
                    facebookComment.CommentId = facebookStoreComment.CommentId;
                }

                // These fields are copied for new and existing comments alike, without any change
                // check.
                facebookComment.Text = facebookStoreComment.Text;
                facebookComment.Likes = facebookStoreComment.Likes;
                facebookComment.Created = facebookStoreComment.Created;

                if (isNewFacebookComment)
                {
                    _likeableWebDatabase.Add(facebookComment);
                }
                else
                {
                    _likeableWebDatabase.Attach(facebookComment);
                }
                _likeableWebDatabase.SaveChanges();
            }
        }

        /// <summary>
        /// Comment lookup is scoped to one post, so the same source CommentId under two posts gives
        /// two rows.
        /// </summary>
        private FacebookComment GetFacebookCommentByIds(string facebookFeedId, string commentId)
        {
            return
                _likeableWebDatabase.FacebookComments.FirstOrDefault(
                    fc => fc.FacebookFeedId == facebookFeedId && fc.CommentId == commentId);
        }

        /// <summary>
        /// Follows the same upsert pattern as StoreFeedComments: match on post id and source
        /// PhotoId, create with a counter id when missing, overwrite the fields, and save each
        /// photo separately.
        /// </summary>
        private void StoreFeedPhotos(FacebookFeed facebookFeed, FacebookStoreFeed facebookStoreFeed)
        {
            foreach (var facebookStorePhoto in facebookStoreFeed.Photos)
            {
                bool isNewFacebookPhoto = false;

                var facebookPhoto = GetFacebookPhotoByIds(facebookFeed.FacebookFeedId, facebookStorePhoto.PhotoId);

                if (facebookPhoto == null)
                {
                    isNewFacebookPhoto = true;
                    facebookPhoto = new FacebookPhoto();
                    var facebookPhotoIdString = facebookFeed.FacebookFeedId + "_FBP";
                    // Photo ids extend the post id with _FBP and a four-digit number, counted per
                    // post, e.g. S1_FBF0000042_FBP0003.
                    facebookPhoto.FacebookPhotoId = _counterService.NextWithFormatString(facebookPhotoIdString,
                                                                                        facebookPhotoIdString +
                                                                                        "{0:D4}");
                    facebookPhoto.FacebookFeed = facebookFeed;
                    facebookPhoto.PhotoId = facebookStorePhoto.PhotoId;
                }

                // Link, alt text and dimensions are overwritten on every match, even when they are
                // unchanged.
                facebookPhoto.LinkUrl = facebookStorePhoto.LinkUrl;
                facebookPhoto.Alt = facebookStorePhoto.Alt;
                facebookPhoto.Width = facebookStorePhoto.Width;
                facebookPhoto.Height = facebookStorePhoto.Height;

                if (isNewFacebookPhoto)
                {
                    _likeableWebDatabase.Add(facebookPhoto);
                }
                else
                {
                    _likeableWebDatabase.Attach(facebookPhoto);
                }
                _likeableWebDatabase.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the first photo of the given post with this source PhotoId, or null.
        /// </summary>
        private FacebookPhoto GetFacebookPhotoByIds(string facebookFeedId, string photoId)
        {
            return
                _likeableWebDatabase.FacebookPhotos.FirstOrDefault(
                    fp => fp.FacebookFeedId == facebookFeedId && fp.PhotoId == photoId);
        }
    }
}
