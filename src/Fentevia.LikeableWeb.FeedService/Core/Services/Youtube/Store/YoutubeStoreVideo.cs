/*
 * Per-video input to YoutubeStoreVideoService: the fetched fields plus the stream the video
 * belongs to. Text fields are cleaned with RemoveTags, and Tags is joined with TagsToString, only
 * when they are compared or written to the entity.
 */
using System;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;
using log4net;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Store
{
    public class YoutubeStoreVideo
    {
        #region Properties
        /// <summary>
        /// Together with VideoId it identifies the stored row, and it also prefixes the ids of new
        /// rows.
        /// </summary>
        public string YoutubeStreamId { get; set; }
        public string VideoId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        public string Url { get; set; }
        public long Likes { get; set; }
        public long Dislikes { get; set; }
        public long ViewCount { get; set; }
        public List<string> Tags { get; set; }
        #endregion
    }
}
