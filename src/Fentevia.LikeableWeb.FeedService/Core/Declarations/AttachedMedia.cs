using System;

namespace Fentevia.LikeableWeb.FeedService.Core.Declarations
{
    /// <summary>
    /// Attached Media Flags
    /// </summary>
    [Flags]
    public enum AttachedMedia
    {
        /// <summary>
        /// The values are powers of two so they can be combined. Value 1 is not used.
        /// </summary>
        None = 0,
        Photo = 2,
        Video = 4
    }
}
