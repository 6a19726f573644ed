namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    public class FacebookFetchProfile
    {
        /// <summary>
        /// This is a long, but NewsFeed.UserId is a string, so it must be converted when
        /// copied.
        /// </summary>
        public long UserId { get; set; }

        public string UserName { get; set; }

        public string UserPresentationName { get; set; }
    }
}
