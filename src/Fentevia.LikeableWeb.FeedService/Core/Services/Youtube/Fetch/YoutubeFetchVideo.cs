/*
 * Plain data for one video as read from YouTube: ids, channel names, text, publish time, embed
 * URL, counters and tags, later copied into a YoutubeStoreVideo.
 */
using System;
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Fetch
{
    public class YoutubeFetchVideo
    {
        #region Properties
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
        /// <summary>
        /// Null when the video reported no tags.
        /// </summary>
        public List<string> Tags { get; set; }
        #endregion
        
    }
}
