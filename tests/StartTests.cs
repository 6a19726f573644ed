/*
 * Starts the built service executable against a freshly emptied database whose default character
 * set is latin1. It reads the service's output until a line containing " - Tick" appears, then
 * kills it. Finally it checks that a facebookcomment column is utf8mb4, which shows the service
 * created its tables and converted the character set before ticking.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using MySqlConnector;
    using Xunit;

    /// <summary>
    /// Starts the feed service program with its App.config on an empty likeablewebfeeddatabase.
    /// </summary>
    [Collection("likeablewebfeeddatabase")]
    public class StartTests
    {
        [Fact]
        public void ServiceCreatesAndConvertsTheDatabaseThenTicks()
        {
            var factory = TestDatabase.Fresh("likeablewebfeeddatabase");
            // Setting latin1 first makes the final utf8mb4 check prove a conversion rather than a
            // server default.
            Query(factory, "ALTER DATABASE likeablewebfeeddatabase CHARACTER SET latin1");
            var info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Fentevia.LikeableWeb.FeedService")) { RedirectStandardOutput = true };
            using (var service = Process.Start(info))
            {
                try
                {
                    string line;
                    // Reads until a tick line appears or the stream ends; a null line means output
                    // closed without a tick, so the assert below fails.
                    while ((line = service.StandardOutput.ReadLine()) != null && !line.Contains(" - Tick"))
                    {
                    }
                    Assert.NotNull(line);
                }
                finally
                {
                    // Kill(true) ends the whole process tree, and being in finally it runs even
                    // when the assertion fails.
                    service.Kill(true);
                }
            }

            Assert.Equal("utf8mb4", Query(factory, "SELECT CHARACTER_SET_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'facebookcomment' AND COLUMN_NAME = 'CommentId'"));
        }

        /// <summary>
        /// Opens a new connection from the factory and returns the first column of the first row.
        /// </summary>
        private static object Query(Func<System.Data.Common.DbConnection> factory, string sql)
        {
            using (var connection = (MySqlConnection)factory())
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
