namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations
{
    /// <summary>
    /// The user fields copied from an InstaSharp media item.
    /// </summary>
    public class InstagramUser
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ProfilePicture { get; set; }
        public string Bio { get; set; }
        public string UserWebSite { get; set; }
    }
}
