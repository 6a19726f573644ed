/*
 * Carries one Instagram media item as produced by InstagramFetchClient and read by
 * InstagramService.StoreMedia.
 */
using System;
using System.Collections.Generic;
using Fentevia.LikeableWeb.FeedService.Core.Declarations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public class InstagramFetchMedia
    {
        public string Id { get; set; }
        public long Likes { get; set; }
        public Declarations.InstagramUser User { get; set; }
        public Declarations.InstagramLocation Location { get; set; }
        public AttachedMedia AttachedMedia { get; set; }
        public DateTime Created { get; set; }
        public string Link { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Null when the source item had no tag list; otherwise a separate copy of it.
        /// </summary>
        public List<string> Tags { get; set; }
        /// <summary>
        /// Stays 0 when the source item had no comment list.
        /// </summary>
        public int NumberOfComments { get; set; }
        /// <summary>
        /// Photos and Videos are public fields that start out empty.
        /// </summary>
        public List<InstagramFetchPhoto> Photos = new List<InstagramFetchPhoto>();
        public List<InstagramFetchVideo> Videos = new List<InstagramFetchVideo>();
    }
}
