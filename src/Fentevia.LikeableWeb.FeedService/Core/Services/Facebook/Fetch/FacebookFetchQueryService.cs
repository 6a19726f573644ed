/*
 * Builds a three-part FQL multiquery for one Facebook page. The first query selects the page's
 * stream posts whose updated_time lies from fromDate up to but excluding toDate, capped at limit
 * rows. The other two queries look up the authors and places of those posts.
 */
using System;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch
{
    public class FacebookFetchQueryService
    {
        /// <summary>
        /// Generates multiquery for Facebook Graph query language
        /// </summary>
        public static string[] GenerateFacebookQueries(string pageId, DateTime fromDate, DateTime toDate, int limit)
        {
            var query = new string[3];

            // Facebook is calculating using GMT
            var from = Helpers.TimeConvertHelper.DateTimeToGMTUnixTimestamp(fromDate);
            // Both bounds go through the same conversion, so back-to-back windows meet without
            // overlap: a post updated exactly at toDate belongs to the window that starts there.
            var to = Helpers.TimeConvertHelper.DateTimeToGMTUnixTimestamp(toDate);

            query[0] = string.Format(@"
                    
                    SELECT
                        actor_id,
                        place,
                        message,
                        attachment,
                        comments,
                        created_time,
                        permalink,
                        post_id,
                        likes,
                        updated_time
                    FROM
                        stream
                     WHERE
                        source_id = {0} AND (updated_time >= '{1}' AND updated_time < '{2}' ) LIMIT {3}
                    ", pageId, from, to, limit);

            // #query0 refers to the first array element, so the three queries must stay in this
            // order.
            query[1] = string.Format(@"
                    SELECT id,username,name FROM profile WHERE id in (select actor_id from #query0)
                    ");

            query[2] = string.Format(@"
                    SELECT page_id, name, latitude, longitude FROM place WHERE page_id in (select place from #query0)
                    ");
            return query;
        }
    }
}
