namespace Fentevia.LikeableWeb.FeedService.Tests.Support
{
    using System;
    using System.Data.Common;
    using System.Data.Entity;

    using MySqlConnector;

    /// <summary>
    /// Gives each test class its own empty database on the MariaDB that stubs/mariadb/start.sh starts
    /// (or on the server LIKEABLEWEB_TEST_DB names); EF's initializer creates the tables on first use.
    /// </summary>
    public static class TestDatabase
    {
        private static readonly string Server = Environment.GetEnvironmentVariable("LIKEABLEWEB_TEST_DB")
            ?? "Server=127.0.0.1;Port=3406;User ID=likeableweb;Password=likeableweb";

        static TestDatabase()
        {
            DbConfiguration.SetConfiguration(new MySql.Data.EntityFramework.MySqlEFConfiguration());
        }

        public static Func<DbConnection> Fresh(string databaseName)
        {
            using (var connection = new MySqlConnection(Server))
            using (var command = new MySqlCommand("DROP DATABASE IF EXISTS `" + databaseName + "`; CREATE DATABASE `" + databaseName + "`", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            // EF creates the tables once per connection string and process, so each call gets its own.
            var connectionString = new MySqlConnectionStringBuilder(Server) { Database = databaseName, ApplicationName = Guid.NewGuid().ToString("N") }.ConnectionString;
            return () => new MySqlConnection(connectionString);
        }
    }
}
