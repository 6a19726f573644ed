/*
 * Holds one Instagram comment for storage: a string id, text, creation time and author.
 */
using System;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    public class InstagramStoreComment
    {
        public string CommentId { get; set; }
        public string Text { get; set; }
        public DateTime CreatedTime { get; set; }
        public string From { get; set; }
    }
}
