/*
 * Models one photo attached to a Facebook feed entry, linked by FacebookFeedId. It keeps the
 * source PhotoId, a link, alt text, and Width and Height stored as longs.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class FacebookPhoto
    {
        [Key]
        public string FacebookPhotoId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.FacebookPlacePage

        /// <summary>
        /// Names the FacebookFeed navigation property below as the target of this key.
        /// </summary>
        [ForeignKey("FacebookFeed")]
        public string FacebookFeedId { get; set; }
        public virtual FacebookFeed FacebookFeed { get; set; }

        #endregion

        public string PhotoId { get; set; }
        public string LinkUrl { get; set; }
        public string Alt { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }
}
