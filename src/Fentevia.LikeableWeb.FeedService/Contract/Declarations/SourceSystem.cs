/*
 * Names the network a feed item came from, stored as integers 0 to 2.
 */
namespace FenteVia.LikeableWeb.Contract.Declarations
{
    public enum SourceSystem
    {
        Facebook = 0,
        Instagram = 1,
        Youtube = 2
    }
}
