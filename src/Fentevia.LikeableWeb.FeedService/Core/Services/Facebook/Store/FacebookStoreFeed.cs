/*
 * Carries one Facebook post from FacebookService to FacebookStoreFeedService for saving. It holds
 * the page stream id, the post's own data and lists of its comments and photos. The constructor
 * fills both lists with empty instances, so callers can add to them at once.
 */
using System;
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store
{
    public class FacebookStoreFeed
    {
        public FacebookStoreFeed()
        {
            // Made here so StoreFeeds can add comments and photos without null checks.
            Comments = new List<FacebookStoreComment>();
            Photos = new List<FacebookStorePhoto>();
        }

        public string FacebookPageStreamId { get; set; }
        public string FeedId { get; set; }
        public long UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }
        public long Likes { get; set; }
        public string LinkUrl { get; set; }
        public string VideoUrl { get; set; }
        public string Caption { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable, so a post without coordinates carries none.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        /// <summary>
        /// Holds the integer value of the fetched post's AttachedMedia enum.
        /// </summary>
        public int AttachedMediaType { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public List<FacebookStoreComment> Comments { get; set; }
        public List<FacebookStorePhoto> Photos { get; set; }
    }
}
