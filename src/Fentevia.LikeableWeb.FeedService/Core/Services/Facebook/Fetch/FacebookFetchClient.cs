/*
 * Fetches a Facebook page's posts for a date range and turns them into FacebookFetchFeed objects.
 * GetFeeds first builds an SDK client with an app access token, then asks
 * FacebookFetchQueryService for three FQL queries and sends them together in one "/fql" request.
 * ConvertFacebookResult reads the three result sets: set 1 gives user profiles and set 2 gives
 * places, both joined onto each post from set 0. Comments and media are then copied onto each
 * feed. Any failure aborts the whole batch and is rethrown wrapped, with context added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Fentevia.LikeableWeb.FeedService.Configurations;
using Fentevia.LikeableWeb.FeedService.Core.Declarations;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    /// <summary>
    /// Holds no state between calls except the settings, so every GetFeeds call makes a new client
    /// and requests a new token.
    /// </summary>
    public class FacebookFetchClient : IFacebookFetchClient
    {
        private readonly FacebookSettings _facebookSettings;

        public FacebookFetchClient(FacebookSettings facebookSettings)
        {
            this._facebookSettings = facebookSettings;
        }

        /// <summary>
        /// Returns null when the FQL response is null, otherwise the posts that have text or media.
        /// The limit is only passed on to the query generator.
        /// </summary>
        public List<FacebookFetchFeed> GetFeeds(string pageId, DateTime fromDate, DateTime toDate, int limit = 500)
        {
            var client = GenerateFacebookClient();
            // GetFacebookResult reads indexes 0 to 2, so the generator must return at least three
            // queries, in the order posts, profiles, places.
            var queries = FacebookFetchQueryService.GenerateFacebookQueries(pageId, fromDate, toDate, limit);

            dynamic dataFromQuery;
            try
            {
                dataFromQuery = GetFacebookResult(client, queries);

                return ConvertFacebookResult(dataFromQuery);
            }
            catch (Exception e)
            {
                // Dates are formatted so a failing range can be found from the message alone; the
                // original exception stays as InnerException.
                var data = "PageId: " + pageId +
                           ", FromDate: " + fromDate.ToString("yyyyMMdd HH:mm:ss") +
                           ", ToDate: " + toDate.ToString("yyyyMMdd HH:mm:ss");

                // Conversion errors arrive here already wrapped once by ConvertFacebookResult, so
                // they end up two levels deep.
                throw new Exception("FacebookFetchClient.GetFacebookResult Throwed exception, Data: " + data, e);
            }
        }

        private FacebookClient GenerateFacebookClient()
        {
            var facebookClient = new FacebookClient();
            // The token request runs before any query, so a bad AppId or AppSecret fails here,
            // outside the try block in GetFeeds.
            facebookClient.AccessToken = GetAccessToken(facebookClient);

            return facebookClient;
        }

        /// <summary>
        /// Sends the three queries as named members of q in a single request, and returns the
        /// response as dynamic with no checking.
        /// </summary>
        private dynamic GetFacebookResult(FacebookClient client, string[] queries)
        {
            // Get stream
            var queryFacebook = client.Get("/fql",
                new
                {
                    q = new
                    {
                        query0 = queries[0],
                        query1 = queries[1],
                        query2 = queries[2]
                    }
                });

            return queryFacebook;
        }

        private List<FacebookFetchFeed> ConvertFacebookResult(dynamic dataFromQuery)
        {
            // Null is returned rather than an empty list, so callers must handle both.
            if (dataFromQuery == null) return null;        // Don't have any data.

            try
            {
                var fbProfiles = new List<FacebookUserProfile>();
                var fbPlaces = new List<FacebookPlace>();
                var fbFeeds = new List<FacebookFetchFeed>();

                // Profiles and places are read before posts because every post is matched against
                // both lists.
                var profileData = dataFromQuery.fql_result_set[1].data;

                foreach (var item in profileData)
                {
                    var facebookUserProfile = new FacebookUserProfile
                    {
                        UserId = item.id,
                        UserName = item.username,
                        UserPresentationName = item.name
                    };

                    fbProfiles.Add(facebookUserProfile);
                }

                var placeData = dataFromQuery.fql_result_set[2].data;

                foreach (var item in placeData)
                {
                    // A place missing any of the four fields throws, and that discards every post
                    // in the batch, not just the one that uses the place.
                    if (item.page_id != null && item.name != null && item.latitude != null && item.longitude != null)
                    {
                        var facebookPlace = new FacebookPlace
                        {
                            PageId = item.page_id,
                            LocationName = item.name,
                            Latitude = (decimal) item.latitude,
                            Longitude = (decimal) item.longitude
                        };

                        fbPlaces.Add(facebookPlace);
                    }
                    else
                    {
                        throw new Exception(string.Format(
                            "FacebookFetchClient.ConvertFacebookResult Invalid item found in place table."));
                    }
                }

                var query = dataFromQuery.fql_result_set[0].data;

                foreach (var post in query)
                {
                    // Each post searches the whole profile list, so the work grows as posts times
                    // profiles. A post whose actor has no profile aborts the batch.
                    var userProfile = fbProfiles.FirstOrDefault(profile => profile.UserId == post.actor_id);
                    if (userProfile == null)
                        throw new
                            Exception(string.Format(
                                "FacebookFetchClient.ConvertFacebookResult User profile missing for userid {0}",
                                post.actor_id.ToString()));

                    var fbFeed = new FacebookFetchFeed
                    {
                        UserId = post.actor_id,
                        UserName = userProfile.UserName,
                        UserPresentationName = userProfile.UserPresentationName,
                        LocationName = "",
                        Latitude = null,
                        Longitude = null,

                        Likes = post.likes.count ?? 0,
                        LinkUrl = post.permalink,
                        PostId = post.post_id,
                        Created = TimeConvertHelper.GMTUnixTimestampToLocalDateTime(post.created_time),
                        Updated = TimeConvertHelper.GMTUnixTimestampToLocalDateTime(post.updated_time),
                        AttachedMedia = AttachedMedia.None,
                        Text = post.message
                    };

                    // A post with no place, or one not in the place set, keeps the empty location.
                    var place = fbPlaces.FirstOrDefault(p => p.PageId == post.place);

                    if (place != null)
                    {
                        fbFeed.LocationName = place.LocationName;
                        fbFeed.Latitude = place.Latitude;
                        fbFeed.Longitude = place.Longitude;
                    }

                    GetCommentsFromFacebookResult(post, fbFeed);
                    GetMediaFromFacebookResult(post, fbFeed);

                    // A feed is dropped when it has no text and no media. For example, a post with
                    // an empty message and only comments is skipped.
                    if (!string.IsNullOrEmpty(fbFeed.Text) || fbFeed.AttachedMedia != AttachedMedia.None)
                    {
                        fbFeeds.Add(fbFeed);
                    }
                }

                // List<FacebookFetchFeed>
                return fbFeeds;
            }
            catch (Exception e)
            {
                throw new Exception("FacebookFetchClient.ConvertFacebookResult Throwed exception ", e);
            }
        }

        /// <summary>
        /// Sets AttachedMedia from the last media item handled. With a photo followed by a video,
        /// the result is Video, but the photos stay in Photos.
        /// </summary>
        private void GetMediaFromFacebookResult(dynamic post, FacebookFetchFeed feed)
        {
            if (post.attachment.media == null) return;

            foreach (var item in post.attachment.media)
            {
                // A null item ends the loop, so any media items after it are not read.
                if (item == null) break;

                if (item.type == "video")
                {
                    feed.VideoUrl = item.video.source_url;
                    feed.AttachedMedia = AttachedMedia.Video;
                }
                else if (item.type == "photo")
                {
                    if (item.photo != null && item.photo.images != null)
                    {
                        // Each image size becomes its own FacebookFetchPhoto, using src as both Id
                        // and LinkUrl, so a photo with three sizes adds three entries.
                        foreach (var photo in item.photo.images)
                        {
                            feed.AttachedMedia = AttachedMedia.Photo;
                            var media = new FacebookFetchPhoto
                            {
                                Id = photo.src,
                                LinkUrl = photo.src,
                                Width = photo.width,
                                Height = photo.height,
                                Alt = photo.alt
                            };

                            feed.Photos.Add(media);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds comments only when comment_list is present. It relies on Comments already being
        /// created by FacebookFetchFeed.
        /// </summary>
        private void GetCommentsFromFacebookResult(dynamic post, FacebookFetchFeed feed)
        {
            if (post.comments.comment_list != null)
            {
                foreach (var item in post.comments.comment_list)
                {
                    var comment = new FacebookFetchComment
                    {
                        Text = item.text,
                        Likes = item.likes,
                        Id = item.id,
                        Created = TimeConvertHelper.GMTUnixTimestampToLocalDateTime(item.time)
                    };

                    feed.Comments.Add(comment);
                }
            }
        }

        // Get AccessToken for here.
        // http://developers.facebook.com/docs/authentication/ --> Use an app access token
        // http://developers.facebook.com/docs/facebook-login/access-tokens/ ---> app access tokens

        private string GetAccessToken(FacebookClient facebookClient)
        {
            // Uses the client_credentials grant to get an app token from the app id and secret; no
            // user login is involved.
            dynamic accessToken = facebookClient.Get("oauth/access_token",
                new
                {
                    client_id = this._facebookSettings.AppId,
                    client_secret = this._facebookSettings.AppSecret,
                    grant_type = "client_credentials"
                });

            return accessToken.access_token;
        }

        #region Cycle references.

        /// <summary>
        /// Used only inside ConvertFacebookResult to join the profile and place result sets onto
        /// posts.
        /// </summary>
        private class FacebookUserProfile
        {
            public long UserId { set; get; } // Only for profile.
            public string UserName { set; get; }
            public string UserPresentationName { set; get; }
        }

        private class FacebookPlace
        {
            /// <summary>
            /// Matched against each post's place value to attach a location.
            /// </summary>
            public long PageId { set; get; }
            public string LocationName { set; get; }
            public decimal Latitude { set; get; }
            public decimal Longitude { set; get; }
        }

        #endregion
    }
}
