/*
 * Models one comment under a Facebook feed entry. It is linked by FacebookFeedId to its
 * FacebookFeed and keeps the source CommentId, the text, a like count and the creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class FacebookComment
    {
        [Key]
        public string FacebookCommentId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.FacebookPlacePage

        /// <summary>
        /// Names the FacebookFeed navigation property as the target of this key.
        /// </summary>
        [ForeignKey("FacebookFeed")]
        public string FacebookFeedId { get; set; }
        public virtual FacebookFeed FacebookFeed { get; set; }

        #endregion

        public string CommentId { get; set; }
        public string Text { get; set; }
        public long Likes { get; set; }
        public DateTime Created { get; set; }
    }
}
