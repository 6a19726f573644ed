/*
 * Runs Instagram streams end to end against the local server in stubs/instagram-api. It covers a
 * user stream that logs in, a tag stream read page by page, a failed login, and
 * InstagramStoreMediaService's add, skip and update rules. Container points every Instagram URI at
 * the given server and, when a stream is passed, first seeds application A1 with it. FetchAndStore
 * drives InstagramService for stream S1 and returns an open database context for the caller to
 * inspect and dispose.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Instagram
{
    using System;
    using System.Data.Common;
    using System.Linq;
    using Autofac;
    using Fentevia.LikeableWeb.FeedService.Configurations;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Store;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Data.Entities;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using Xunit;

    /// <summary>
    /// Instagram user and tag streams against the Instagram stand-in (stubs/instagram-api) and MariaDB.
    /// </summary>
    public class InstagramTests
    {
        private static readonly DateTime Jan1 = new DateTime(2026, 1, 1);

        private static IContainer Container(Func<DbConnection> factory, string url, InstagramStream stream = null)
        {
            // With no stream, no rows are written, so factory may be null, as in the wrong
            // password test, which needs no database.
            if (stream != null)
            {
                using (var db = new LikeableWebDatabase(factory()))
                {
                    db.Applications.Add(new Application { ApplicationId = "A1", Name = "Bakery", Created = Jan1 });
                    db.InstagramPageStreams.Add(stream);
                    db.SaveChanges();
                }
            }
            var settings = new ConfigurationSettings { InternalDatabaseConnectionFactoryMethod = factory };
            var instagram = settings.InstagramSettings;
            instagram.AppId = "likeableweb-app";
            instagram.AppSecret = "likeableweb-secret";
            instagram.RedirectUri = "http://localhost/instagram/callback";
            // Passed a null url, these become bare paths, which the store test accepts because it
            // never fetches.
            instagram.ApiUri = url + "/v1";
            instagram.AuthUri = url + "/oauth";
            instagram.WebUri = url;
            return AutofacConfiguration.GetConfiguration(settings).Build();
        }

        /// <summary>
        /// User streams carry a user name and password; tag streams carry only the tag name.
        /// </summary>
        private static InstagramStream Stream(StreamType type, string user = null, string password = null, string tag = null) => new InstagramStream
        {
            InstagramStreamId = "S1", ApplicationId = "A1", Name = "S1", SyncDate = Jan1, IsActive = true,
            StreamType = (int)type, UserName = user, Password = password, TagName = tag
        };

        /// <summary>Runs InstagramService for the stream and checks what every stored media gets.</summary>
        private static LikeableWebDatabase FetchAndStore(string name, InstagramStream stream, int expectedNew)
        {
            var factory = TestDatabase.Fresh(name);
            using (var server = new StandInServer("stubs/instagram-api/server.py"))
            using (var container = Container(factory, server.Url.TrimEnd('/'), stream))
            using (var scope = container.BeginLifetimeScope())
            {
                Assert.Equal(expectedNew, scope.Resolve<InstagramService>().FetchAndStoreUsingStreamId("S1").NewLikeableWebFeedIds.Count);
            }
            // Not disposed here; the caller's using block owns it.
            var db = new LikeableWebDatabase(factory());
            // The photo total must equal three per new media.
            Assert.Equal(expectedNew * 3, db.InstagramPhotos.Count());
            // The stream's sync date moves past Jan1 once the fetch has run.
            Assert.True(db.InstagramPageStreams.Single().SyncDate > Jan1);
            return db;
        }

        [Fact]
        public void UserStreamLogsInAndStoresTheUsersMedia()
        {
            using (var db = FetchAndStore("ig_user", Stream(StreamType.User, "nordicbakery", "rye-bread-26"), 3))
            {
                var media = db.InstagramFeeds.Single(m => m.MediaId == "5001_1001");
                Assert.Equal("Fresh #ryebread this morning #copenhagen", media.Caption);
                Assert.Equal("Nyhavn", media.LocationName);
                // Tags are kept per media, so copenhagen on two of the user's media gives two
                // rows.
                Assert.Equal(new[] { "bakery", "copenhagen", "copenhagen", "ryebread" }, db.Tags.Select(t => t.TagName).OrderBy(t => t));
            }
        }

        [Fact]
        public void TagStreamStoresEveryPageOfTheTag()
        {
            using (var db = FetchAndStore("ig_tag", Stream(StreamType.Tag, tag: "copenhagen"), 4))
            {
                Assert.Equal(new[] { "5001_1001", "5003_1001", "5004_1002", "5005_1002" }, db.InstagramFeeds.Select(m => m.MediaId).OrderBy(m => m));
                // One copenhagen row for each of the four media, including those from later pages.
                Assert.Equal(4, db.Tags.Count(t => t.TagName == "copenhagen"));
            }
        }

        [Fact]
        public void WrongPasswordGivesNoMedia()
        {
            using (var server = new StandInServer("stubs/instagram-api/server.py"))
            using (var container = Container(null, server.Url.TrimEnd('/')))
            {
                // A failed login gives an empty list rather than an exception.
                Assert.Empty(container.Resolve<IInstagramFetchClient>().GetAllMediaForUser("nordicbakery", "wrong"));
            }
        }

        [Fact]
        public void StoreAddsNewSkipsUnchangedAndRewritesChanged()
        {
            var factory = TestDatabase.Fresh("ig_store");
            using (var container = Container(factory, null, Stream(StreamType.Tag, tag: "rye")))
            {
                // Each store uses a new lifetime scope and therefore a new database context.
                Core.Services.StoreResult Store(InstagramStoreMedia media)
                {
                    using (var scope = container.BeginLifetimeScope())
                    {
                        // InstagramService loads the stream into the scope's database before storing.
                        scope.Resolve<ILikeableWebDatabase>().InstagramPageStreams.Single();
                        return scope.Resolve<InstagramStoreMediaService>().StoreMedia("S1", new[] { media });
                    }
                }
                InstagramStoreMedia Media() => new InstagramStoreMedia
                {
                    InstagramMediaStreamId = "S1", MediaId = "M1", Link = "http://p/M1", Likes = 1, Caption = "Bread #rye",
                    Tags = new[] { "rye" }, Created = Jan1, User = { Id = "7", UserName = "u", FullName = "U" },
                    Photos = { new InstagramStorePhoto { Url = "http://img/1.jpg", Width = 9, Height = 9 } }
                };

                var added = Store(Media());
                Assert.Single(added.NewLikeableWebFeedIds);
                var unchanged = Store(Media());
                // Storing the same media again reports nothing new and nothing updated.
                Assert.Empty(unchanged.NewLikeableWebFeedIds.Concat(unchanged.UpdatedLikeableWebFeedIds));

                var changed = Media();
                changed.Likes = 2;
                changed.Photos.Add(new InstagramStorePhoto { Url = "http://img/2.jpg" });
                // More likes and a second photo make the media changed, and it is reported under
                // the id returned when it was added.
                Assert.Equal(added.NewLikeableWebFeedIds, Store(changed).UpdatedLikeableWebFeedIds);
            }
            using (var db = new LikeableWebDatabase(factory()))
            {
                var media = db.InstagramFeeds.Single();
                Assert.Equal(2, media.Likes);
                Assert.Equal(new[] { "http://img/1.jpg", "http://img/2.jpg" }, media.Photos.Select(p => p.Url).OrderBy(u => u));
                // The rye tag is stored once, not once per store.
                Assert.Equal("rye", db.Tags.Single().TagName);
            }
        }
    }
}
