/*
 * Models one Facebook post stored for a page stream. FacebookFeedId is the row key,
 * FacebookPageStreamId links the post to its owning stream, and comments and photos hang off it as
 * child collections. Alongside the source FeedId, author, text, media and location fields, it
 * keeps local Created and Updated times next to FacebookCreated and FacebookUpdated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class FacebookFeed
    {
        public FacebookFeed()
        {
            // Both child lists start empty, so a new feed can take comments and photos before it
            // is saved.
            Comments = new List<FacebookComment>();
            Photos = new List<FacebookPhoto>();
        }

        [Key]
        public string FacebookFeedId { get; set; }

        #region System.Data.Objects.SqlClient.SqlFunctions.FacebookFeed

        [ForeignKey("FacebookPageStream")]
        public string FacebookPageStreamId { get; set; }
        public virtual FacebookPageStream FacebookPageStream { get; set; }

        #endregion

        public string FeedId { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }
        public long Likes { get; set; }
        public string LinkUrl { get; set; }
        public string VideoUrl { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public string Tags { get; set; }
        public string LocationName { get; set; }

        /// <summary>
        /// Both coordinates are nullable, so a post without a location stores nulls. The (11, 8)
        /// arguments go to DataTypePrecision, whose model setup the database context runs.
        /// </summary>
        [DataTypePrecision(11, 8)]
        public decimal? Latitude { get; set; }

        [DataTypePrecision(11, 8)]
        public decimal? Longitude { get; set; }

        public int AttachedMediaType { get; set; }

        public int Status { get; set; }

        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }

        public DateTime FacebookCreated { get; set; }
        public DateTime FacebookUpdated { get; set; }

        public virtual ICollection<FacebookComment> Comments { get; set; }
        public virtual ICollection<FacebookPhoto> Photos { get; set; }
    }
}
