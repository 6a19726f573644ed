/*
 * Flag values marking which media a feed item carries, for example Photo | Video gives 6.
 */
using System;

namespace FenteVia.LikeableWeb.Contract.Declarations
{
    [Flags]
    public enum AttachedMediaType
    {
        None = 0,
        Photo = 2,
        Video = 4,
    }
}
