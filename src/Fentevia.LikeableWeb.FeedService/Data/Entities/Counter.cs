/*
 * Stores one long count for each CounterId, which is the row key.
 */
using System.ComponentModel.DataAnnotations;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class Counter
    {
        [Key]
        public string CounterId { get; set; }
        public long Count { get; set; }
    }
}
