/*
 * Carries one feed item from any source system, with its counts, location, link details and its
 * comments, photos and videos. The constructor sets all three collections to empty lists, so a
 * newly built item can be enumerated without null checks. The setters can still replace them with
 * null.
 */
using FenteVia.LikeableWeb.Contract.Declarations;

namespace FenteVia.LikeableWeb.Contract.NewsFeed
{
    using System;
    using System.Collections.Generic;

    public class NewsFeed
    {
        public NewsFeed()
        {
            Comments = new List<NewsFeedComment>();
            Photos = new List<NewsFeedPhoto>();
            Videos = new List<NewsFeedVideo>();
        }

        public string LikeableWebFeedId { get; set; }
        public string PostId { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public string Tags { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserPresentationName { get; set; }
        public long Likes { get; set; }
        public long Dislikes { get; set; }
        public long ViewCount { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// Nullable, so an item with no coordinates holds null rather than zero, since zero is a
        /// real point.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Href { get; set; }
        public string HrefTitle { get; set; }
        public string HrefDescription { get; set; }
        /// <summary>
        /// This is a flags value, so an item with both photos and videos holds Photo | Video.
        /// </summary>
        public AttachedMediaType AttachedMediaType { get; set; }
        public SourceSystem SourceSystem { get; set; }
        public string Source { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public DateTime ServiceUpdated { get; set; }
        public IEnumerable<NewsFeedComment> Comments { get; set; }
        public IEnumerable<NewsFeedPhoto> Photos { get; set; }
        public IEnumerable<NewsFeedVideo> Videos { get; set; }
    }
}
