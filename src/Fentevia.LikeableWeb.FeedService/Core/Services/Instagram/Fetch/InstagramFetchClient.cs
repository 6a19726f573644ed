/*
 * Turns raw InstaSharp Media items from InstagramWebClient into InstagramFetchMedia objects. Each
 * public method gets one list of media from the web client, either by tag or by user credentials
 * and time window, and passes it through GetFetchMediaList. That method copies the user, location,
 * tags, comment count and three image sizes, and parses the caption through GetMediaCaption. A
 * caption that fails to parse is logged and left null; the rest of the batch is still converted.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using InstaSharp;
using InstaSharp.Endpoints;
using InstaSharp.Endpoints.Users;
using InstaSharp.Model;
using InstaSharp.Model.Responses;
using log4net;
using Fentevia.LikeableWeb.FeedService.Core.Declarations;
using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations;
using Authenticated = InstaSharp.Endpoints.Tags.Authenticated;
using Unauthenticated = InstaSharp.Endpoints.Tags.Unauthenticated;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public class InstagramFetchClient : IInstagramFetchClient
    {
        /// <summary>
        /// The web client does the HTTP work, the login and the paging; this class only converts
        /// what it returns.
        /// </summary>
        private readonly InstagramWebClient _webClient;

        public InstagramFetchClient(InstagramWebClient webClient)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Whole pages are kept, so the result can hold more than limit items.
        /// </summary>
        public List<InstagramFetchMedia> GetAllMediaForTag(string tagName, int limit = 500)
        {
            var mediaList = _webClient.GetAllTagMedia(tagName, limit);
            return GetFetchMediaList(mediaList);
        }

        public List<InstagramFetchMedia> GetAllMediaForUser(string login, string password, int limit = 500)
        {
            // A fixed early start date, so the window covers the account's whole history up to the
            // current local time.
            var startTime = new DateTime(2000, 01, 01);
            var toTime = DateTime.Now;
            var mediaList = _webClient.GetUserMedia(login, password, startTime, toTime, limit);
            return GetFetchMediaList(mediaList);
        }

        public List<InstagramFetchMedia> GetMediaForUser(string login, string password, DateTime fromDate, DateTime toDate, int limit = 500)
        {
            var mediaList = _webClient.GetUserMedia(login, password, fromDate, toDate, limit);

            return GetFetchMediaList(mediaList);
        }

        /// <summary>
        /// Converts each Media in input order; an empty input gives an empty list.
        /// </summary>
        private List<InstagramFetchMedia> GetFetchMediaList(IEnumerable<Media> clientMediaList)
        {
            var fetchMediaList = new List<InstagramFetchMedia>();

            foreach (var clientMedia in clientMediaList)
            {
                // The caption is parsed as JSON. If it is empty or cannot be parsed, caption.text
                // is null and so is the stored Caption.
                var caption = GetMediaCaption(clientMedia.Caption);

                // Likes keeps only the count of the item's like list. Every item starts out marked
                // as a photo. Location and Tags start null and are set below only when the source
                // item has them.
                var fetchMedia = new InstagramFetchMedia()
                                     {
                                         Id = clientMedia.Id,
                                         Link = clientMedia.Link,
                                         Likes = clientMedia.Likes.Count,
                                         Caption = caption.text,
                                         Created = clientMedia.CreatedTime,
                                         User = new Core.Services.Instagram.Declarations.InstagramUser
                                                    {
                                                        Id = clientMedia.User.Id,
                                                        UserName = clientMedia.User.Username,
                                                        FullName = clientMedia.User.FullName,
                                                        FirstName = clientMedia.User.FirstName,
                                                        LastName = clientMedia.User.LastName,
                                                        ProfilePicture = clientMedia.User.ProfilePicture,
                                                        Bio = clientMedia.User.Bio,
                                                        UserWebSite = clientMedia.User.Website,
                                                    },
                                         Location = null,
                                         Tags = null,
                                         AttachedMedia = AttachedMedia.Photo,
                                         Photos = new List<InstagramFetchPhoto>()
                                                     {
                                                       new InstagramFetchPhoto
                                                           {
                                                            // The three images are always added in this order:
                                                            // thumbnail, low, standard. Each gets its own URL
                                                            // and pixel size.
                                                            PhotoResolution =  Core.Services.Instagram.Declarations.PhotoResolutionType.Thumbnail,
                                                            Url = clientMedia.Images.Thumbnail.Url,
                                                            Height = clientMedia.Images.Thumbnail.Height,
                                                            Width = clientMedia.Images.Thumbnail.Width
                                                           },
                                                       new InstagramFetchPhoto
                                                           {
                                                            PhotoResolution =  Core.Services.Instagram.Declarations.PhotoResolutionType.Low,
                                                            Url = clientMedia.Images.LowResolution.Url,
                                                            Height = clientMedia.Images.LowResolution.Height,
                                                            Width = clientMedia.Images.LowResolution.Width
                                                           },
                                                       new InstagramFetchPhoto
                                                           {
                                                            PhotoResolution =  Core.Services.Instagram.Declarations.PhotoResolutionType.Standard,
                                                            Url = clientMedia.Images.StandardResolution.Url,
                                                            Height = clientMedia.Images.StandardResolution.Height,
                                                            Width = clientMedia.Images.StandardResolution.Width
                                                           }
                                                     }
                                     };

                // Items without a location keep Location null.
                if (clientMedia.Location != null)
                {
                    fetchMedia.Location = new Core.Services.Instagram.Declarations.InstagramLocation
                                       {
                                           Id = clientMedia.Location.Id,
                                           Name = clientMedia.Location.Name,
                                           Latitude = clientMedia.Location.Latitude,
                                           Longitude = clientMedia.Location.Longitude
                                       };
                }

                // The check ignores case, so "video" and "Video" both match. Videos get Photo and
                // Video combined by bitwise OR, which keeps the three still images, and they get
                // an empty Videos list.
                if (clientMedia.Type.ToLower() == "video")
                {
                    fetchMedia.AttachedMedia = AttachedMedia.Photo | AttachedMedia.Video;
                    fetchMedia.Videos = new List<InstagramFetchVideo>();
                }

                // Tags are copied into a new list rather than shared with the source; an item with
                // no tag list keeps Tags null.
                if (clientMedia.Tags != null)
                {
                    fetchMedia.Tags = new List<string>();
                    foreach (var tag in clientMedia.Tags)
                    {
                        fetchMedia.Tags.Add(tag);
                    }
                }

                // Without a comment list, NumberOfComments stays at its default of 0.
                if (clientMedia.Comments != null)
                {
                    fetchMedia.NumberOfComments = clientMedia.Comments.Count;
                }

                fetchMediaList.Add(fetchMedia);
            }

            return fetchMediaList;
        }

        /// <summary>
        /// Parses the caption string as JSON into a MediaCaption. A null or empty string returns an
        /// empty MediaCaption without any parsing.
        /// </summary>
        private MediaCaption GetMediaCaption(string caption)
        {
            var mediaCaption = new MediaCaption();

            try
            {
                if (!String.IsNullOrEmpty(caption))
                {
                    mediaCaption = Newtonsoft.Json.JsonConvert.DeserializeObject<MediaCaption>(caption);
                }
            }
            catch (Exception ex)
            {
                // Any parse error is only logged as a warning, and the empty MediaCaption is
                // returned, so one bad caption does not stop the conversion of the other items.
                _log.Warn("Error when parsing media caption: " + ex.Message, ex);
            }
            return mediaCaption;
        }

        /// <summary>
        /// Logger named after this class; it records caption parse warnings.
        /// </summary>
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }

    /// <summary>
    /// JSON shape of a caption; the property names match the created_time and text keys.
    /// </summary>
    public class MediaCaption
    {
        public string created_time { get; set; }
        public string text { get; set; }
    }
}
