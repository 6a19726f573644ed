namespace FenteVia.LikeableWeb.Contract.NewsFeed
{
    public class NewsFeedVideo
    {
        /// <summary>
        /// This has the same shape as NewsFeedPhoto, but the two types are kept apart.
        /// </summary>
        public string LinkUrl { get; set; }

        public string Alt { get; set; }

        public long Width { get; set; }

        public long Height { get; set; }
    }
}
