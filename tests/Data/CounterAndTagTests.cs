/*
 * Checks CounterService, which hands out numbers per counter id and keeps them in the database.
 * Also checks TagService, which keeps the tag rows of each post, and caption parsing in TagHelper.
 * Each test instance runs TestDatabase.Fresh for its own database and reads results back through a
 * new context.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Data
{
    using System;
    using System.Data.Common;
    using System.Linq;
    using Fentevia.LikeableWeb.FeedService.Core.Helpers;
    using Fentevia.LikeableWeb.FeedService.Core.Services;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Data.Entities;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using Xunit;

    public class CounterServiceTests
    {
        private readonly Func<DbConnection> _database = TestDatabase.Fresh("counter_tests");

        [Fact]
        public void Next_CountsPerIdFromOne_AndContinuesInANewContext()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                var counters = new CounterService(db);
                Assert.Equal(1, counters.Next("S1_YTB"));
                // The format call takes the next number of the same counter, 2, and formats it
                // with D7 as seven digits, giving S1_YTB0000002.
                Assert.Equal("S1_YTB0000002", counters.NextWithFormatString("S1_YTB", "S1_YTB{0:D7}"));
                // A different id starts its own count at 1.
                Assert.Equal(1, counters.Next("S2_YTB"));
            }
            using (var db = new LikeableWebDatabase(_database()))
            {
                // A new context continues at 3, so the count lives in the database, not in the
                // service.
                Assert.Equal(3, new CounterService(db).Next("S1_YTB"));
            }
        }
    }

    public class TagServiceTests
    {
        private readonly Func<DbConnection> _database = TestDatabase.Fresh("tag_tests");
        private readonly Application _application = new Application { ApplicationId = "APP1", Name = "App", Created = DateTime.Now };

        [Fact]
        public void StoreTags_ReplacesOnlyThatPostsTags()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                var tags = new TagService(db);
                tags.StoreTags(_application, "S1", "P1", new[] { "old", "kept" });
                tags.StoreTags(_application, "S1", "P2", new[] { "other" });
                // Replaces P1's tags: old goes, kept stays once and new is added, while P2's other
                // is untouched.
                tags.StoreTags(_application, "S1", "P1", new[] { "kept", "new" });
            }
            Assert.Equal(new[] { "P1 kept", "P1 new", "P2 other" }, StoredTags());
        }

        [Fact]
        public void StoreTags_WithNull_ClearsThePostsTags()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                var tags = new TagService(db);
                tags.StoreTags(_application, "S1", "P1", new[] { "old" });
                // Null removes the post's tags rather than being ignored.
                tags.StoreTags(_application, "S1", "P1", null);
            }
            Assert.Empty(StoredTags());
        }

        [Fact]
        public void CaptionToTags_TakesNoTagFromAHashFollowedByASpace()
        {
            // The hash before a space yields nothing, and the tag that is found loses its leading
            // hash.
            Assert.Equal(new[] { "coffee" }, TagHelper.CaptionToTags("Good # morning #coffee"));
        }

        private string[] StoredTags()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                // Ordered by post, then by name, so the array comparison does not depend on row
                // order.
                return db.Tags.OrderBy(t => t.FeedMediaId).ThenBy(t => t.TagName).ToList().Select(t => t.FeedMediaId + " " + t.TagName).ToArray();
            }
        }
    }
}
