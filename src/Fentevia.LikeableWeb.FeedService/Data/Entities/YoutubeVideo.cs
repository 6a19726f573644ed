/*
 * Models one YouTube video stored under a YoutubeStream, linked by YoutubeStreamId. It keeps the
 * source VideoId, author fields, a title, a description and a URL, plus like, dislike and view
 * counts as longs. It also stores tags, an integer Status, and both local and YouTube timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class YoutubeVideo
    {
        [Key]
        public string YoutubeVideoId { get; set; }

        /// <summary>
        /// Names the YoutubeStream navigation property as the target of this key.
        /// </summary>
        [ForeignKey("YoutubeStream")]
        public string YoutubeStreamId { get; set; }
        public virtual YoutubeStream YoutubeStream { get; set; }

        public string VideoId { get; set; }

        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public DateTime Created { get; set; }
        public string Url { get; set; }

        public long Likes { get; set; }
        public long Dislikes { get; set; }
        public long ViewCount { get; set; }
        
        public string Tags { get; set; }

        public int Status { get; set; }

        public DateTime YoutubeCreated { get; set; }
        public DateTime YoutubeUpdated { get; set; }
    }
}
