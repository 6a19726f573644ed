/*
 * Models a Facebook page stream owned by one Application. It names a PageId and a PageStreamId and
 * keeps two sync dates, a fetch interval in days, notification settings and an IsActive switch. It
 * also owns the FacebookFeed rows stored for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class FacebookPageStream
    {
        public FacebookPageStream()
        {
            // An empty list lets feeds be added to a new stream right away.
            FacebookFeeds = new List<FacebookFeed>();
        }

        [Key]
        public string FacebookPageStreamId { get; set; }
        [ForeignKey("Application")]
        public string ApplicationId { get; set; }

        public virtual Application Application { get; set; }

        public string PageStreamId { get; set; }

        public string PageId { get; set; }
        public string Name { get; set; }
        public DateTime SyncDate { get; set; }
        public DateTime SyncDateStart { get; set; }

        public int FetchIntervalInDays { get; set; }
        public int Notification { get; set; }
        public string NotificationEmail { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<FacebookFeed> FacebookFeeds { get; set; }
    }
}
