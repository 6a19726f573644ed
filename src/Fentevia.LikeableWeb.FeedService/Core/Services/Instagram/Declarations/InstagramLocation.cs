/*
 * Holds an Instagram location: a numeric id, a name and non-nullable decimal coordinates.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Declarations
{
    public class InstagramLocation
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }
}
