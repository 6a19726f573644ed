/*
 * Runs the Youtube feed path end to end against a real database and a local API server. Each
 * instance recreates the "yt_tests" database and seeds it with one application and two active
 * streams with an old sync date. For one of those streams the server returns videos; for the other
 * it returns none. The instance then starts the youtube-api script and builds the Autofac
 * container from settings that point at both. Tests resolve services inside a lifetime scope, run
 * them, and then check stored videos, feed ids and sync dates through a new database context.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Youtube
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using Autofac;
    using Fentevia.LikeableWeb.FeedService.API.Services;
    using Fentevia.LikeableWeb.FeedService.Configurations;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Youtube;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Store;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Data.Entities;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using FenteVia.LikeableWeb.Contract.Declarations;
    using Xunit;

    public sealed class YoutubeTests : IDisposable
    {
        /// <summary>
        /// Seed sync date; the tests check whether a fetch moved a stream past it.
        /// </summary>
        private static readonly DateTime OldSync = new DateTime(2020, 1, 1);
        /// <summary>
        /// The field initializer runs before the constructor body, so the database is dropped and
        /// recreated before seeding.
        /// </summary>
        private readonly Func<DbConnection> _database = TestDatabase.Fresh("yt_tests");
        private readonly StandInServer _server;
        private readonly IContainer _container;

        public YoutubeTests()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                db.Applications.Add(new Application { ApplicationId = "APP1", Name = "App", Created = DateTime.Now });
                db.YoutubeStreams.Add(new YoutubeStream { YoutubeStreamId = "S1", ApplicationId = "APP1", Name = "Sample", ChannelId = "UCfenteviaSample0000001", IsActive = true, SyncDate = OldSync });
                db.YoutubeStreams.Add(new YoutubeStream { YoutubeStreamId = "S2", ApplicationId = "APP1", Name = "Gone", ChannelId = "UCnoSuchChannel", IsActive = true, SyncDate = OldSync });
                db.SaveChanges();
            }
            // Started last, so a failing constructor leaves no server behind.
            _server = new StandInServer("stubs/youtube-api/server.py");
            // The services get the test database through this factory instead of a configured
            // connection string.
            var settings = new ConfigurationSettings { InternalDatabaseConnectionFactoryMethod = _database };
            settings.YoutubeSettings.ApiKey = "fentevia-youtube-key";
            // The API base address is the local server's URL, so fetches never leave loopback.
            settings.YoutubeSettings.ApiBaseUri = _server.Url;
            _container = AutofacConfiguration.GetConfiguration(settings).Build();
        }

        public void Dispose()
        {
            // The container is disposed first so no resolved service is still using the server
            // when it stops.
            _container.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Resolves and runs inside a lifetime scope that is disposed afterwards, so scoped
        /// components do not outlive one call.
        /// </summary>
        private T InScope<T>(Func<ILifetimeScope, T> work)
        {
            using (var scope = _container.BeginLifetimeScope()) { return work(scope); }
        }

        [Fact]
        public void FetchAndStoreStoresTheChannelsVideos()
        {
            var result = InScope(s => s.Resolve<YoutubeVideoService>().FetchAndStoreUsingStreamId("S1"));

            using (var db = new LikeableWebDatabase(_database()))
            {
                // Ordering by Created gives the expected order of video ids.
                var videos = db.YoutubeVideos.OrderBy(v => v.Created).ToList();
                Assert.Equal(new[] { "vS1aAAAAAAA", "vS1bBBBBBBB", "vS1cCCCCCCC" }, videos.Select(v => v.VideoId));
                // The ids reported as new are exactly the stored feed ids, compared in sorted
                // order.
                Assert.Equal(videos.Select(v => v.YoutubeVideoId).OrderBy(id => id), result.NewLikeableWebFeedIds.OrderBy(id => id));
                // The expected string repeats one tag, so duplicates are kept when the tags are
                // stored.
                Assert.Equal("#spring #launch #fentevia #launch", videos[0].Tags);
                // Trim ignores whitespace around the stored description.
                Assert.Equal("Our new season in one minute.", videos[0].Description.Trim());
                Assert.Equal("Behind the scenes", videos[1].Title);
                Assert.Equal(15230, videos[0].ViewCount);
                // A fetch that found the channel moves the sync date forward.
                Assert.True(db.YoutubeStreams.Single(s => s.YoutubeStreamId == "S1").SyncDate > OldSync);
            }
        }

        [Fact]
        public void UnknownChannelLeavesSyncDate()
        {
            // The server knows no videos for S2's channel.
            InScope(s => s.Resolve<YoutubeVideoService>().FetchAndStoreUsingStreamId("S2"));

            using (var db = new LikeableWebDatabase(_database()))
            {
                // The sync date stays at the seed value when nothing was fetched.
                Assert.Equal(OldSync, db.YoutubeStreams.Single(s => s.YoutubeStreamId == "S2").SyncDate);
                Assert.Empty(db.YoutubeVideos);
            }
        }

        [Fact]
        public void StoreAddsNewSkipsUnchangedAndUpdatesChanged()
        {
            // The closure below reuses this object, so changing Likes alters what the next store
            // call sends.
            var video = new YoutubeStoreVideo { YoutubeStreamId = "S1", VideoId = "v1", UserId = "u", UserName = "n", UserPresentationName = "n", Title = "t", Description = "d", Url = "http://x/v1", Created = new DateTime(2026, 1, 2, 3, 4, 5), Likes = 1, Tags = new List<string> { "a" } };
            Func<Core.Services.StoreResult> store = () => InScope(s => s.Resolve<YoutubeStoreVideoService>().StoreVideos("S1", new[] { video }));

            // Three stores: the first adds, the second is identical, and the third follows the
            // likes change.
            var added = store();
            var unchanged = store();
            video.Likes = 2;
            var changed = store();

            // The new feed id starts with the stream id.
            Assert.Equal(new[] { "S1_YTB0000001" }, added.NewLikeableWebFeedIds);
            // An identical second store reports neither a new nor an updated id.
            Assert.Empty(unchanged.NewLikeableWebFeedIds.Concat(unchanged.UpdatedLikeableWebFeedIds));
            // The change is reported under the same id, as an update rather than a new feed.
            Assert.Equal(new[] { "S1_YTB0000001" }, changed.UpdatedLikeableWebFeedIds);
            using (var db = new LikeableWebDatabase(_database()))
            {
                // Still one row, now holding the new like count, so the update happened in place.
                Assert.Equal(2, db.YoutubeVideos.Single().Likes);
            }
        }

        [Fact]
        public void NewsFeedFindsAVideoByItsOwnId()
        {
            using (var db = new LikeableWebDatabase(_database()))
            {
                foreach (var id in new[] { "1", "2" })
                {
                    // Rows are inserted directly with the feed ids S1_YTB1 and S1_YTB2, bypassing
                    // the store service.
                    db.YoutubeVideos.Add(new YoutubeVideo { YoutubeVideoId = "S1_YTB" + id, YoutubeStreamId = "S1", VideoId = "v" + id, Created = DateTime.Now, YoutubeCreated = DateTime.Now, YoutubeUpdated = DateTime.Now });
                }
                db.SaveChanges();
            }

            // Looks the video up by its feed id within the application and the Youtube source.
            var feed = InScope(s => s.Resolve<NewsFeedService>().GetNewsFeed("APP1", "S1_YTB2", SourceSystem.Youtube));

            // PostId carries the Youtube video id, so the second seeded row was found.
            Assert.Equal("v2", feed.PostId);
            Assert.Equal("S1_YTB2", feed.LikeableWebFeedId);
        }
    }
}
