/*
 * Runs Facebook page streams end to end. FacebookService fetches from the local Graph API server
 * in stubs/graph-api and stores into a database, the fetch client's filtering and failure are
 * checked on their own, and FacebookStoreFeedService's add, skip and update rules are covered.
 * Container seeds application A1 and stream S1 with a 30-day fetch interval from Jan1, then builds
 * the Autofac container with the Facebook app settings. The server address reaches the code
 * through the FACEBOOK_GRAPH_URL environment variable, which is set before each fetch.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Facebook
{
    using System;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using Autofac;
    using Fentevia.LikeableWeb.FeedService.Configurations;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Facebook;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Fetch;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Facebook.Store;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Data.Entities;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using Newtonsoft.Json.Linq;
    using Xunit;

    /// <summary>
    /// Facebook page streams against the Graph API stand-in (stubs/graph-api) and MariaDB. One class,
    /// so the tests never share FACEBOOK_GRAPH_URL at the same time.
    /// </summary>
    public class FacebookTests
    {
        private const string AppId = "218470365912847", AppSecret = "4fdd1cc72f8b45284e5c9424d46aa82c", PageId = "104372981265537";
        private static readonly DateTime Jan1 = new DateTime(2026, 1, 1);

        private static IContainer Container(Func<DbConnection> factory)
        {
            using (var db = new LikeableWebDatabase(factory()))
            {
                db.Applications.Add(new Application { ApplicationId = "A1", Name = "Cafe", Created = Jan1 });
                db.FacebookStreams.Add(new FacebookPageStream { FacebookPageStreamId = "S1", ApplicationId = "A1", PageId = PageId, Name = "Cafe Lumen",
                                                SyncDate = Jan1, SyncDateStart = Jan1, FetchIntervalInDays = 30, IsActive = true });
                db.SaveChanges();
            }
            var settings = new ConfigurationSettings { InternalDatabaseConnectionFactoryMethod = factory };
            settings.FacebookSettings.AppId = AppId;
            settings.FacebookSettings.AppSecret = AppSecret;
            return AutofacConfiguration.GetConfiguration(settings).Build();
        }

        [Fact]
        public void FetchAndStoreStoresThePagePostsOfTheWindow()
        {
            var factory = TestDatabase.Fresh("fb_service");
            using (var graph = new StandInServer("stubs/graph-api/server.py"))
            using (var container = Container(factory))
            using (var scope = container.BeginLifetimeScope())
            {
                Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", graph.Url);
                // Three posts fall inside the window from Jan1, and each comes back as a new
                // LikeableWeb feed id.
                Assert.Equal(3, scope.Resolve<FacebookService>().FetchAndStoreUsingStreamId("S1").NewLikeableWebFeedIds.Count);
            }
            using (var db = new LikeableWebDatabase(factory()))
            {
                var feeds = db.FacebookFeeds.OrderBy(f => f.Created).ToList();
                // Stored feed ids begin with the page id, which Substring drops so that only the
                // remainder is compared.
                Assert.Equal(new[] { "_1203948571620384", "_1209374650192837", "_1214827364019283" }, feeds.Select(f => f.FeedId.Substring(PageId.Length)));
                Assert.Equal(new[] { 2, 1, 0 }, feeds.Select(f => f.Comments.Count));
                Assert.Equal(new[] { 2, 0, 0 }, feeds.Select(f => f.Photos.Count));
                Assert.Equal("Old Town Square", feeds[1].LocationName);
                // The post's UTC time is stored converted to local time.
                Assert.Equal(new DateTime(2026, 1, 6, 8, 15, 0, DateTimeKind.Utc).ToLocalTime(), feeds[0].Created);
                Assert.Equal(new[] { "coffee", "latteart", "newroast" }, db.Tags.Select(t => t.TagName).OrderBy(t => t));
                // SyncDate moves from Jan1 by the stream's 30 days, to the end of the window just
                // fetched.
                Assert.Equal(new DateTime(2026, 1, 31), db.FacebookStreams.Single().SyncDate);
            }
        }

        [Fact]
        public void FetchDropsPostsWithoutTextOrMediaAndFailsOnAMissingProfile()
        {
            // Extends a copy of the server's data with two posts. One has empty text and no media,
            // which the client drops. The other is by actor 1, which has no profile, and is dated
            // after the first window so that only the second call meets it.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(StandInServer.RepositoryRoot, "stubs/graph-api/data.json")));
            var posts = (JArray)data["pages"][0]["posts"];
            var empty = (JObject)posts[1].DeepClone();
            empty["post_id"] = PageId + "_1";
            empty["message"] = "";
            empty["attachment"]["media"] = new JArray();
            var stranger = (JObject)empty.DeepClone();
            stranger["actor_id"] = 1;
            stranger["updated_time"] = 1770000000; // 2 February 2026
            posts.Add(empty);
            posts.Add(stranger);
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());

            using (var graph = new StandInServer("stubs/graph-api/server.py", "--data", file))
            {
                Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", graph.Url);
                var client = new FacebookFetchClient(new FacebookSettings { AppId = AppId, AppSecret = AppSecret });

                // The empty post falls in this window and is filtered out, leaving the original
                // three.
                var feeds = client.GetFeeds(PageId, Jan1, new DateTime(2026, 1, 31));
                Assert.Equal(3, feeds.Count);
                Assert.DoesNotContain(feeds, f => f.PostId == PageId + "_1");

                var e = Assert.Throws<Exception>(() => client.GetFeeds(PageId, new DateTime(2026, 2, 1), new DateTime(2026, 3, 1)));
                // The failure arrives wrapped twice, so the profile message sits on the inner
                // exception's inner exception.
                Assert.Contains("User profile missing for userid 1", e.InnerException.InnerException.Message);
            }
            File.Delete(file);
        }

        [Fact]
        public void StoreAddsNewSkipsUnchangedAndRewritesChanged()
        {
            var factory = TestDatabase.Fresh("fb_store");
            using (var container = Container(factory))
            {
                // Each store runs in a new lifetime scope, so it gets its own database context and
                // sees only what earlier stores saved.
                Core.Services.StoreResult Store(FacebookStoreFeed feed)
                {
                    using (var scope = container.BeginLifetimeScope())
                    {
                        // FacebookService loads the stream into the scope's database before storing.
                        scope.Resolve<ILikeableWebDatabase>().FacebookStreams.Single();
                        return scope.Resolve<FacebookStoreFeedService>().StoreFeeds("S1", new[] { feed });
                    }
                }
                FacebookStoreFeed Feed() => new FacebookStoreFeed
                {
                    FacebookPageStreamId = "S1", FeedId = "P_1", UserId = 7, UserName = "u", UserPresentationName = "U",
                    Caption = "Hello #coffee", Likes = 1, Created = Jan1, Updated = Jan1,
                    Comments = { new FacebookStoreComment { CommentId = "c1", Text = "Nice", Created = Jan1 } },
                    Photos = { new FacebookStorePhoto { PhotoId = "p1", LinkUrl = "http://img/p1.jpg", Width = 9, Height = 9 } }
                };

                var added = Store(Feed());
                Assert.Single(added.NewLikeableWebFeedIds);
                var unchanged = Store(Feed());
                // Storing an identical feed again reports it as neither new nor updated.
                Assert.Empty(unchanged.NewLikeableWebFeedIds.Concat(unchanged.UpdatedLikeableWebFeedIds));

                var changed = Feed();
                changed.Likes = 2;
                changed.Comments[0].Text = "Very nice";
                changed.Photos.Add(new FacebookStorePhoto { PhotoId = "p2", LinkUrl = "http://img/p2.jpg" });
                // Likes, a comment's text and a new photo count as a change, which is reported
                // under the same LikeableWeb id that the first store returned.
                Assert.Equal(added.NewLikeableWebFeedIds, Store(changed).UpdatedLikeableWebFeedIds);
            }
            using (var db = new LikeableWebDatabase(factory()))
            {
                var feed = db.FacebookFeeds.Single();
                Assert.Equal(2, feed.Likes);
                // Comment c1 is rewritten in place, not added as a second row.
                Assert.Equal("Very nice", feed.Comments.Single().Text);
                Assert.Equal(new[] { "p1", "p2" }, feed.Photos.Select(p => p.PhotoId).OrderBy(p => p));
                // Three stores of the same caption leave a single coffee tag.
                Assert.Equal("coffee", db.Tags.Single().TagName);
            }
        }
    }
}
