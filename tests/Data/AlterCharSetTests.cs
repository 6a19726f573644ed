/*
 * Checks that AlterCharSet converts the facebookcomment Text column to a given character set and
 * leaves it unchanged for a name that carries extra SQL. The result is read back from
 * information_schema.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Data
{
    using System;
    using System.Data.Common;
    using System.Linq;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using Xunit;

    [Collection("likeablewebfeeddatabase")]
    public class AlterCharSetTests
    {
        // AlterCharSet's SQL names this schema.
        private readonly Func<DbConnection> _database = TestDatabase.Fresh("likeablewebfeeddatabase");

        [Fact]
        public void AlterCharSet_ConvertsColumns_AndRejectsAnInvalidName()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                // Creates the still empty tables before any charset change.
                db.Database.Initialize(false);
                db.AlterCharSet("latin1; DROP TABLE Tag");
                // The rejected name leaves the column at utf8mb4, the charset it was created with.
                Assert.Equal("utf8mb4", CommentTextCharSet(db));
                db.AlterCharSet("latin1");
                Assert.Equal("latin1", CommentTextCharSet(db));
            }
        }

        private static string CommentTextCharSet(LikeableWebDatabase db)
        {
            return db.Database.SqlQuery<string>("SELECT CHARACTER_SET_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1 AND COLUMN_NAME = @p2",
                "likeablewebfeeddatabase", "facebookcomment", "Text").Single();
        }
    }
}
