/*
 * Checks that the Store methods of AccountService and ApplicationService insert a new row and, for
 * an existing id, update that row in place. Every store and every read goes through its own
 * context, so each read sees only what reached the database.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Data
{
    using System;
    using System.Data.Common;
    using System.Linq;
    using Fentevia.LikeableWeb.FeedService.Core.Services;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Data.Entities;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using Xunit;

    public class StoreServiceTests
    {
        private readonly Func<DbConnection> _database = TestDatabase.Fresh("store_tests");

        [Fact]
        public void AccountStore_AddsNew_ThenUpdatesExisting()
        {
            Store(db => new AccountService(db).Store(new Account { AccountId = "A1", Name = "First", Created = DateTime.Now }));
            Assert.Equal("First", Read(db => db.Accounts.Single().Name));
            Store(db => new AccountService(db).Store(new Account { AccountId = "A1", Name = "Renamed", Created = DateTime.Now }));
            // Single fails if the second Store added a second row instead of updating the first.
            Assert.Equal("Renamed", Read(db => db.Accounts.Single().Name));
        }

        [Fact]
        public void ApplicationStore_AddsNew_ThenUpdatesExisting()
        {
            Store(db => new ApplicationService(db).Store(new Application { ApplicationId = "APP1", Name = "First", Created = DateTime.Now }));
            Assert.Equal("First", Read(db => db.Applications.Single().Name));
            Store(db => new ApplicationService(db).Store(new Application { ApplicationId = "APP1", Name = "Renamed", Description = "Now described", Created = DateTime.Now }));
            // Description, absent in the first store, is written on update together with the new
            // name.
            Assert.Equal("Renamed Now described", Read(db => db.Applications.ToList().Select(a => a.Name + " " + a.Description).Single()));
        }

        private void Store(Action<LikeableWebDatabase> store)
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                store(db);
            }
        }

        private T Read<T>(Func<LikeableWebDatabase, T> read)
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                return read(db);
            }
        }
    }
}
