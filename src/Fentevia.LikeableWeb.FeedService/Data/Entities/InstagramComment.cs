/*
 * Models one comment on an Instagram media item, linked by InstagramMediaId. It keeps the source
 * CommentId, the text and CreatedTime. From is a plain string, not a link to another row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class InstagramComment
    {
        [Key]
        public string InstagramCommentId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.InstagramMedia

        /// <summary>
        /// Names the InstagramMedia navigation property as the target of this key.
        /// </summary>
        [ForeignKey("InstagramMedia")]
        public string InstagramMediaId { get; set; }
        public virtual InstagramMedia InstagramMedia { get; set; }

        #endregion

        public string CommentId { get; set; }
        public string Text { get; set; }
        public DateTime CreatedTime { get; set; }

        public string From { get; set; }
    }
}
