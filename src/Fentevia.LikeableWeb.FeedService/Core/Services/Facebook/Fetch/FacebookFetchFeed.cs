/*
 * Carries one fetched Facebook post: its text and links, the posting user, an optional place with
 * coordinates, its likes and timestamps, and its comments and photos. The comment and photo lists
 * are public fields that start out empty, so a new instance can be filled with Add without
 * allocating them first.
 */
using System;
using System.Collections.Generic;
using Fentevia.LikeableWeb.FeedService.Core.Declarations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{

    public class FacebookFetchFeed
    {
        public string PostId { get; set; }
        public string Text { get; set; }
        public string VideoUrl { get; set; }

        public long UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }

        public string LocationName { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public long Likes { get; set; }

        public List<FacebookFetchComment> Comments = new List<FacebookFetchComment>();

        public List<FacebookFetchPhoto> Photos = new List<FacebookFetchPhoto>();
        
        public string LinkUrl { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public AttachedMedia AttachedMedia { get; set; }
    }
}
