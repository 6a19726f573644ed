namespace FenteVia.LikeableWeb.Contract.Declarations
{
    /// <summary>
    /// A stored item's Status below Declined counts as approved; new rows start at 0.
    /// </summary>
    public enum NewsFeedStatus
    {
        Declined = 1
    }
}
