/*
 * Models one video of an Instagram media item. The link to the media item exists only on this
 * side, through InstagramMediaId. It keeps a VideoId, a URL, an integer Resolution and Status, and
 * Width and Height as longs.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class InstagramVideo
    {
        [Key]
        public string InstagramVideoId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.InstagramVideo

        /// <summary>
        /// Names the InstagramMedia navigation property as the target of this key.
        /// </summary>
        [ForeignKey("InstagramMedia")]
        public string InstagramMediaId { get; set; }
        public virtual InstagramMedia InstagramMedia { get; set; }

        #endregion

        public string VideoId { get; set; }
        public string Url { get; set; }
        public int Resolution { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
        public int Status { get; set; }
    }
}
