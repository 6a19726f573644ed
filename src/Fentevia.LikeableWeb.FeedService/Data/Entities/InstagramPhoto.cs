/*
 * Models one photo of an Instagram media item, linked by InstagramMediaId. It keeps a URL, an
 * integer Resolution, and Width and Height as longs.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class InstagramPhoto
    {
        [Key]
        public string InstagramPhotoId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.InstagramMedia

        /// <summary>
        /// Names the InstagramMedia navigation property as the target of this key.
        /// </summary>
        [ForeignKey("InstagramMedia")]
        public string InstagramMediaId { get; set; }
        public virtual InstagramMedia InstagramMedia { get; set; }

        #endregion

        public string Url { get; set; }
        public int Resolution { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
