/*
 * Models an Instagram stream owned by one Application. It keeps a sync date, a user name and
 * password pair, a TagName, an integer StreamType, notification settings, an IsActive switch, and
 * the InstagramMedia rows stored for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class InstagramStream
    {
        public InstagramStream()
        {
            // Starts with no media, so items can be added to a new stream directly.
            InstagramMedias = new List<InstagramMedia>();
        }

        [Key]
        public string InstagramStreamId { get; set; }
        [ForeignKey("Application")]
        public string ApplicationId { get; set; }

        public virtual Application Application { get; set; }

        public string Name { get; set; }
        public DateTime SyncDate { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }

        public string TagName { get; set; }
        public int StreamType { get; set; }

        public int Notification { get; set; }
        public string NotificationEmail { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<InstagramMedia> InstagramMedias { get; set; }
    }
}
