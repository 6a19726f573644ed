/*
 * Records one tag name for an item of a stream and ties it to an Application. The ordered
 * composite key of StreamId, FeedMediaId and TagName allows each such triple only once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class Tag
    {
        [Key]
        [Column(Order = 0)]
        public string StreamId { get; set; }
        [Key]
        [Column(Order = 1)]
        public string FeedMediaId { get; set; }
        [Key]
        [Column(Order = 2)]
        public string TagName { get; set; }

        [ForeignKey("Application")]
        public string ApplicationId { get; set; }
        public virtual Application Application { get; set; }
    }
}
