/*
 * Declares named counters: Next yields a long for a counter id, and NextWithFormatString yields
 * text shaped by a format string.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    /// <summary>
    /// Counter service interface.
    /// </summary>
    public interface ICounterService
    {
        # region Counter

        long Next(string counterId);

        string NextWithFormatString(string counterId, string formatString);

        #endregion
    }
}
