/*
 * Holds one Facebook post comment's id, text, like count and creation time;
 * FacebookFetchFeed.Comments collects them.
 */
using System;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    public class FacebookFetchComment
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public long Likes { get; set; }
        public DateTime Created { get; set; }
    }
}
