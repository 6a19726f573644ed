/*
 * Holds one fetched Instagram comment: a numeric id, text, creation time and author.
 */
using System;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public class InstagramFetchComment
    {
        public int CommentId { get; set; }
        public string Text { get; set; }
        public DateTime CreatedTime { get; set; }
        public string From { get; set; }
    }
}
