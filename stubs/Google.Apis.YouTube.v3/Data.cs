// Stand-in for the Google.Apis.YouTube.v3 data classes: only the members this project reads (JSON names match case-insensitively).
using System;
using System.Collections.Generic;

namespace Google.Apis.YouTube.v3.Data
{
    /// <summary>
    /// These classes implement no IDirectResponseSchema and have no ETag, unlike the response
    /// classes in the YouTube library.
    /// </summary>
    public class ChannelListResponse { public virtual IList<Channel> Items { get; set; } }
    public class Channel { public virtual ChannelContentDetails ContentDetails { get; set; } }

    public class ChannelContentDetails
    {
        public virtual string GooglePlusUserId { get; set; }
        public virtual RelatedPlaylistsData RelatedPlaylists { get; set; }

        public class RelatedPlaylistsData { public virtual string Uploads { get; set; } }
    }

    public class PlaylistItemListResponse
    {
        public virtual IList<PlaylistItem> Items { get; set; }
        public virtual string NextPageToken { get; set; }
    }

    public class PlaylistItem { public virtual PlaylistItemSnippet Snippet { get; set; } }

    public class PlaylistItemSnippet
    {
        public virtual string ChannelTitle { get; set; }
        public virtual string Title { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime? PublishedAt { get; set; }
        public virtual ResourceId ResourceId { get; set; }
    }

    public class ResourceId { public virtual string VideoId { get; set; } }

    public class VideoListResponse { public virtual IList<Video> Items { get; set; } }

    public class Video
    {
        public virtual VideoSnippet Snippet { get; set; }
        public virtual VideoStatistics Statistics { get; set; }
    }

    public class VideoSnippet
    {
        /// <summary>Filled with a List&lt;string&gt;: the caller casts it to one.</summary>
        public virtual IList<string> Tags { get; set; }
    }

    public class VideoStatistics
    {
        public virtual ulong? ViewCount { get; set; }
        public virtual ulong? LikeCount { get; set; }
        public virtual ulong? DislikeCount { get; set; }
    }
}
