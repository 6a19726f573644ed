/*
 * Exercises the read side of the feed service over one seeded application: client checks, the
 * merged news feed with its paging tick, single-item lookup and the notification mail. The static
 * Lazy seeds the database once per test run, and every test instance shares it. Each instance
 * builds its own container and lifetime scope and releases them in Dispose. The seed holds three
 * Facebook posts an hour apart, one Instagram media between the first two, and a YouTube stream
 * without items.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Api
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Autofac;
    using Fentevia.LikeableWeb.FeedService.API.Services;
    using Fentevia.LikeableWeb.FeedService.Configurations;
    using Fentevia.LikeableWeb.FeedService.Core.Services;
    using Fentevia.LikeableWeb.FeedService.Data;
    using Fentevia.LikeableWeb.FeedService.Data.Entities;
    using Fentevia.LikeableWeb.FeedService.Tests.Support;
    using FenteVia.LikeableWeb.Contract.Declarations;
    using Xunit;

    /// <summary>
    /// The news feed API over stored Facebook and Instagram items of one application whose YouTube
    /// stream has no items, and the notification mail built from them.
    /// </summary>
    public class NewsFeedTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2026, 3, 1);
        /// <summary>
        /// Seed runs on the first read of Value, so every test instance gets the same connection
        /// factory and therefore the same database.
        /// </summary>
        private static readonly Lazy<Func<DbConnection>> Database = new Lazy<Func<DbConnection>>(Seed);
        private readonly ConfigurationSettings _settings = new ConfigurationSettings { InternalDatabaseConnectionFactoryMethod = Database.Value };
        private readonly IContainer _container;
        private readonly ILifetimeScope _scope;

        public NewsFeedTests()
        {
            // The notification test sets MailSetup on _settings after this call, and it relies on
            // the container reading those later values from this same object.
            _container = AutofacConfiguration.Configure(_settings);
            _scope = _container.BeginLifetimeScope();
        }

        private static Func<DbConnection> Seed()
        {
            var factory = TestDatabase.Fresh("newsfeedtests");
            using (var db = new LikeableWebDatabase(factory()))
            {
                db.Applications.Add(new Application { ApplicationId = "app", Name = "App", Created = Start });
                db.ApplicationClients.Add(new ApplicationClient { ApplicationClientId = "ac", ApplicationId = "app", AppClientId = "client", AppClientSecret = "secret" });
                db.FacebookStreams.Add(new FacebookPageStream { FacebookPageStreamId = "fs", ApplicationId = "app", Name = "Page", SyncDate = Start, SyncDateStart = Start, IsActive = true });
                db.InstagramPageStreams.Add(new InstagramStream { InstagramStreamId = "is", ApplicationId = "app", Name = "Tag", SyncDate = Start, IsActive = true });
                db.YoutubeStreams.Add(new YoutubeStream { YoutubeStreamId = "ys", ApplicationId = "app", Name = "Channel", SyncDate = Start, IsActive = true });
                foreach (var hour in new[] { 1, 2, 3 })
                {
                    var time = Start.AddHours(hour);
                    db.FacebookFeeds.Add(new FacebookFeed { FacebookFeedId = "f" + hour, FacebookPageStreamId = "fs", Caption = "post " + hour, Created = time, Updated = time, FacebookCreated = time, FacebookUpdated = time });
                }
                // m1 is Created at Start plus 90 minutes, between f1 and f2, but its
                // InstagramCreated is Start plus 30 minutes; the ordering test and the start tick
                // test each rely on one of these two dates.
                var media = Start.AddMinutes(90);
                db.InstagramFeeds.Add(new InstagramMedia { InstagramMediaId = "m1", InstagramStreamId = "is", Caption = "media", Created = media, InstagramCreated = Start.AddMinutes(30), InstagramUpdated = media });
                db.SaveChanges();
            }
            return factory;
        }

        public void Dispose()
        {
            _scope.Dispose();
            _container.Dispose();
        }

        [Fact]
        public void HostChecksTheClientAndReadsAllFeedsOfItsApplication()
        {
            Assert.True(_scope.Resolve<AuthenticationApplicationService>().ApplicationUserIsValid("client", "secret"));
            Assert.False(_scope.Resolve<AuthenticationApplicationService>().ApplicationUserIsValid("client", "other"));
            Assert.Equal("app", _scope.Resolve<ApplicationClientService>().GetApplicationId("client"));
            Assert.Equal(string.Empty, _scope.Resolve<ApplicationClientService>().GetApplicationId("nobody"));

            var result = _scope.Resolve<NewsFeedService>().GetNewsFeeds("app", 0);

            // Merged in time order: f1 at 1 hour, m1 at 90 minutes, f2 at 2 hours and f3 at 3
            // hours after Start.
            Assert.Equal(new[] { "f1", "m1", "f2", "f3" }, result.NewsFeeds.Select(f => f.LikeableWebFeedId));
            // The last item's time, f3 at Start plus 3 hours, plus one microsecond (10 ticks), so
            // the next page starts after f3.
            Assert.Equal(Start.AddHours(3).AddMicroseconds(1).Ticks, result.NextStartTick);
        }

        [Fact]
        public void StartTickIsTheEarliestDateOfTheSourcesThatHaveItems()
        {
            // Expected is m1's InstagramCreated, Start plus 30 minutes. Start, the sync date of
            // every stream, is not returned, and the YouTube stream adds no date because it has no
            // items.
            Assert.Equal(Start.AddMinutes(30).Ticks, _scope.Resolve<NewsFeedService>().GetStartTick("app"));
        }

        [Fact]
        public void FullSourceCutsThePageAtItsLastItemAndTheNextPageGoesOnFromThere()
        {
            var service = new NewsFeedService(_scope.Resolve<IEnumerable<ISocialMediaApiService>>(), 2);

            var first = service.GetNewsFeeds("app", Start.Ticks);
            var second = service.GetNewsFeeds("app", first.NextStartTick);

            // With 2 as the second constructor argument, Facebook gives f1 and f2 from Start and
            // is full, so the page ends at f2, Start plus 2 hours. m1 at 90 minutes lies before
            // that cut and stays, and f3 waits for the next page.
            Assert.Equal(new[] { "f1", "m1", "f2" }, first.NewsFeeds.Select(f => f.LikeableWebFeedId));
            Assert.Equal(Start.AddHours(2).AddMicroseconds(1).Ticks, first.NextStartTick);
            Assert.Equal(new[] { "f3" }, second.NewsFeeds.Select(f => f.LikeableWebFeedId));
        }

        [Fact]
        public void NewsFeedIsFoundBySourceOrInAnySource()
        {
            var service = _scope.Resolve<NewsFeedService>();

            // With a source given, only that source is searched, so m1 under Facebook gives null;
            // without a source, every source is tried.
            Assert.Equal("post 2", service.GetNewsFeed("app", "f2", SourceSystem.Facebook).Caption);
            Assert.Null(service.GetNewsFeed("app", "m1", SourceSystem.Facebook));
            Assert.Equal(SourceSystem.Instagram, service.GetNewsFeed("app", "m1").SourceSystem);
        }

        [Fact]
        public void NotificationMailListsEachNewPostWithTheLogo()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            using (var smtp = new StandInServer("stubs/smtp/server.py", "--dir", folder))
            {
                _settings.MailSetup.FromEmail = "feed@localhost";
                _settings.MailSetup.FromName = "Feed";
                _settings.MailSetup.SmtpClient = "127.0.0.1";
                _settings.MailSetup.SmtpClientPort = smtp.Port;
                var result = new StoreResult("fs");
                result.ApplySettings(SourceSystem.Facebook, "app");
                result.NewLikeableWebFeedIds.AddRange(new[] { "f1", "f3" });

                _scope.Resolve<ApplicationNotificationService>().NotificationStoreResultDelegator(result);
            }

            var mail = File.ReadAllText(Directory.GetFiles(folder).Single());
            // Takes the text after the first base64 header up to the first dash, where the MIME
            // boundary begins because base64 text holds no dash, and decodes it as UTF-8.
            var html = Encoding.UTF8.GetString(Convert.FromBase64String(mail.Split("Content-Transfer-Encoding: base64")[1].Split('-')[0]));
            Assert.Contains("Subject: LikeableWeb Facebook Feed Added! Id: fs", mail);
            Assert.Contains("1 - LikeableWebFeedId</td>", html);
            // post 3 is not in the store result, so the mail reads the caption of f3 from the
            // database.
            Assert.Contains(">post 3</td>", html);
            Assert.Contains("Content-ID: <companylogo>", mail);
        }
    }
}
