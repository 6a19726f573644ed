/*
 * Describes one Instagram media item in the form handed to InstagramStoreMediaService, tied to its
 * stream by InstagramMediaStreamId.
 */
using System;
using System.Collections.Generic;
using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store
{
    public class InstagramStoreMedia
    {
        /// <summary>
        /// Creates Photos, Videos and User up front, so callers can add photos and use a nested
        /// User initializer without allocating these first.
        /// </summary>
        public InstagramStoreMedia()
        {
            Photos = new List<InstagramStorePhoto>();
            Videos = new List<InstagramStoreVideo>();
            User = new InstagramUser();
        }

        public string InstagramMediaStreamId { get; set; }
        public string MediaId { get; set; }
        public string Link { get; set; }
        public long Likes { get; set; }
        public InstagramUser User { get; set; }
        public InstagramLocation Location { get; set; }
        public string Caption { get; set; }
        public IEnumerable<string> Tags { get; set; }
        /// <summary>
        /// Holds the AttachedMedia flags stored as an int.
        /// </summary>
        public int AttachedMediaType { get; set; }
        public DateTime Created { get; set; }
        public List<InstagramStorePhoto> Photos { get; set; }
        public List<InstagramStoreVideo> Videos { get; set; }
    }
}
