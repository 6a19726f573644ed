/*
 * Compares two optional coordinates after rounding both to four decimal places, with halves
 * rounded away from zero; two nulls count as equal, and one null counts as different.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Helpers
{
    using System;

    public class CompareHelper
    {
        public static bool IsGeoPosSame(decimal? geoPos, decimal? geoPosStore)
        {
            if (geoPos.HasValue && geoPosStore.HasValue)
            {
                // For example, 12.34565 and 12.3457 both round to 12.3457, so they match.
                decimal geoPosRounded = decimal.Round(geoPos.Value, 4, MidpointRounding.AwayFromZero);
                decimal geoPosStoreRounded = decimal.Round(geoPosStore.Value, 4, MidpointRounding.AwayFromZero);
                if (geoPosRounded == geoPosStoreRounded)
                {
                    return true;
                }
            }

            return !geoPos.HasValue && !geoPosStore.HasValue;
        }
    }
}
