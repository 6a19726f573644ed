/*
 * Holds one comment on a Facebook post, as it is handed to the store service.
 */
using System;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store
{
    public class FacebookStoreComment
    {
        public string CommentId { get; set; }
        public string Text { get; set; }
        public long Likes { get; set; }
        public DateTime Created { get; set; }
    }
}
