/*
 * Describes one photo in a feed item: its link, alt text, width and height.
 */
namespace FenteVia.LikeableWeb.Contract.NewsFeed
{
    public class NewsFeedPhoto
    {
        public string LinkUrl { get; set; }

        public string Alt { get; set; }

        public long Width { get; set; }

        public long Height { get; set; }
    }
}
