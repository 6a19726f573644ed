/*
 * Models one Instagram media item stored under an InstagramStream. It keeps the source MediaId,
 * likes, link, author fields, caption, text, tags, an optional location and timestamps, and it
 * owns a list of InstagramPhoto children. The context exposes these rows as its InstagramFeeds set
 * and, through the interface, as InstagramMedias.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class InstagramMedia
    {
        public InstagramMedia()
        {
            // Photos starts empty, so a new item can collect photos before it is saved.
            Photos = new List<InstagramPhoto>();
        }

        [Key]
        public string InstagramMediaId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.InstagramMedia

        [ForeignKey("InstagramStream")]
        public string InstagramStreamId { get; set; }
        public virtual InstagramStream InstagramStream { get; set; }

        #endregion

        public string MediaId { get; set; }
        public long Likes { get; set; }
        public string Link { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }

        public string Tags { get; set; }
        public string LocationName { get; set; }

        [DataTypePrecision(11, 8)]
        public decimal? Latitude { get; set; }

        [DataTypePrecision(11, 8)]
        public decimal? Longitude { get; set; }

        public int AttachedMediaType { get; set; }

        public DateTime Created { get; set; }
        public DateTime InstagramCreated { get; set; }
        public DateTime InstagramUpdated { get; set; }

        /// <summary>
        /// This is a List, while the other entities use ICollection. No InstagramVideo collection
        /// is declared here, so videos are reached only through InstagramVideo.InstagramMedia.
        /// </summary>
        public virtual List<InstagramPhoto> Photos { get; set; }
    }
}
