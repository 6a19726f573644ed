/*
 * Reads stored YouTube video rows through the injected database context and shapes them into
 * NewsFeed items for one application. Each query filters on the owning YoutubeStream's
 * ApplicationId. The class keeps no state between calls beyond the database reference.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using FenteVia.LikeableWeb.Contract.Declarations;
using FenteVia.LikeableWeb.Contract.NewsFeed;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.API.Services.Youtube
{
    /// <summary>
    /// Every feed item it builds is tagged as a YouTube source with video media.
    /// </summary>
    public class YoutubeApiService : ISocialMediaApiService
    {
        /// <summary>
        /// Every query goes through this context, so any filtering or tracking the context applies
        /// also applies here.
        /// </summary>
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        public YoutubeApiService(ILikeableWebDatabase likeableWebDatabase)
        {
            this._likeableWebDatabase = likeableWebDatabase;
        }

        /// <summary>
        /// Finds the earliest YoutubeCreated among the application's videos. The cast to DateTime?
        /// makes FirstOrDefault return null, not DateTime.MinValue, when the application has no
        /// videos.
        /// </summary>
        public DateTime? GetApplicationStartDate(string applicationId)
        {
            return this._likeableWebDatabase.YoutubeVideos
                .Where(ytb => ytb.YoutubeStream.ApplicationId == applicationId)
                .OrderBy(ytb => ytb.YoutubeCreated)
                .Select(ytb => (DateTime?)ytb.YoutubeCreated)
                .Take(1)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns videos of active streams whose YoutubeUpdated is at or after
        /// serviceUpdatedFromDate, with the least recently updated first. The comparison is
        /// inclusive, so a row updated exactly at the given date is returned again if that date is
        /// passed back in. Take runs after AsEnumerable, so the limit is applied in memory to the
        /// fetched rows. For example, with 120 matching rows and maxFetchLimit 50, all 120 are read
        /// and the 50 oldest by update are kept.
        /// </summary>
        public IEnumerable<NewsFeed> GetApplicationNewsFeeds(string applicationId, int maxFetchLimit, DateTime serviceUpdatedFromDate, bool onlyApproved = true)
        {
            return this._likeableWebDatabase.YoutubeVideos
                .Where(ytb => ytb.YoutubeStream.ApplicationId == applicationId && ytb.YoutubeUpdated >= serviceUpdatedFromDate && ytb.YoutubeStream.IsActive == true)
                .OrderBy(ytb => ytb.YoutubeUpdated)
                .Select(ytb => new NewsFeed
                {
                    SourceSystem = SourceSystem.Youtube,
                    Source = ytb.YoutubeStream.Name,
                    LikeableWebFeedId = ytb.YoutubeVideoId,
                    PostId = ytb.VideoId,
                    UserId = ytb.UserId,
                    UserName = ytb.UserName,
                    UserPresentationName = ytb.UserPresentationName,
                    HrefTitle = ytb.Title,
                    Caption = ytb.Description,
                    Text = ytb.Description,
                    Tags = ytb.Tags,
                    Href = ytb.Url,
                    Likes = ytb.Likes,
                    Dislikes = ytb.Dislikes,
                    ViewCount = ytb.ViewCount,
                    Created = ytb.Created,
                    Updated = ytb.Created,
                    ServiceUpdated = ytb.YoutubeUpdated,
                    AttachedMediaType = AttachedMediaType.Video,
                    Videos = new List<NewsFeedVideo>
                    {
                        new NewsFeedVideo
                        {
                            // The single video entry reuses the same Url as Href, so both point at
                            // the video page.
                            LinkUrl = ytb.Url
                        }
                    }
                })
                .AsEnumerable()
                .Take(maxFetchLimit)
                .ToList();
        }

        /// <summary>
        /// Unlike GetApplicationNewsFeeds, this lookup does not check the stream's IsActive flag.
        /// </summary>
        public NewsFeed GetNewsFeed(string applicationId, string likeableWebFeedId, bool onlyApproved = true)
        {
            // Matches on YoutubeVideoId, which is also what is returned as LikeableWebFeedId.
            // Returns null when nothing matches.
            return this._likeableWebDatabase.YoutubeVideos.Where(ytb => ytb.YoutubeStream.ApplicationId == applicationId && ytb.YoutubeVideoId == likeableWebFeedId)
              .Select(ytb => new NewsFeed
              {
                  SourceSystem = SourceSystem.Youtube,
                  Source = ytb.YoutubeStream.Name,
                  LikeableWebFeedId = ytb.YoutubeVideoId,
                  PostId = ytb.VideoId,
                  UserId = ytb.UserId,
                  UserName = ytb.UserName,
                  UserPresentationName = ytb.UserPresentationName,
                  HrefTitle = ytb.Title,
                  Caption = ytb.Description,
                  Text = ytb.Description,
                  Tags = ytb.Tags,
                  Href = ytb.Url,
                  Likes = ytb.Likes,
                  Dislikes = ytb.Dislikes,
                  ViewCount = ytb.ViewCount,
                  Created = ytb.Created,
                  Updated = ytb.Created,
                  ServiceUpdated = ytb.YoutubeUpdated,
                  AttachedMediaType = AttachedMediaType.Video,
                  Videos = new List<NewsFeedVideo>
                  {
                      new NewsFeedVideo
                      {
                          LinkUrl = ytb.Url
                      }
                  }
              }).FirstOrDefault();
        }
    }
}
