/*
 * Collects the feed ids created and updated during one store pass for a stream. StoreMedia fills
 * both lists, and ApplySettings adds the source system and application afterwards.
 */
using System.Collections.Generic;
using FenteVia.LikeableWeb.Contract.Declarations;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    public class StoreResult
    {
        public StoreResult(string streamId)
        {
            StreamId = streamId;
            NewLikeableWebFeedIds = new List<string>();
            UpdatedLikeableWebFeedIds = new List<string>();
        }

        public void ApplySettings(SourceSystem sourceSystem, string applicationId)
        {
            SourceSystem = sourceSystem;
            ApplicationId = applicationId;
        }

        public SourceSystem SourceSystem { get; set; }
        public string ApplicationId { get; set; }
        public string StreamId { get; set; }

        public List<string> NewLikeableWebFeedIds { get; set; }
        public List<string> UpdatedLikeableWebFeedIds { get; set; }

        /// <summary>
        /// Reports counts only, for example "New Nbr of Items: 2, Updated Nbr of Items: 1".
        /// </summary>
        public override string ToString()
        {
            return "New Nbr of Items: " + NewLikeableWebFeedIds.Count +
                   ", Updated Nbr of Items: " + UpdatedLikeableWebFeedIds.Count;
        }

    }
}
