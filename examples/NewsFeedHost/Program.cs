// Example: does the part of the news feed API's host (not in this repository) for one client:
// authenticates it, finds its application and pages through all its feeds.
// Usage: dotnet run --project examples/NewsFeedHost -- APP_CLIENT_ID APP_CLIENT_SECRET [CONNECTION_STRING]
using System;
using System.Linq;
using Autofac;
using Fentevia.LikeableWeb.FeedService.API.Services;
using Fentevia.LikeableWeb.FeedService.Configurations;
using MySqlConnector;

System.Data.Entity.DbConfiguration.SetConfiguration(new MySql.Data.EntityFramework.MySqlEFConfiguration());
var connectionString = args.Length > 2 ? args[2] : "Server=127.0.0.1;Port=3406;User ID=likeableweb;Password=likeableweb;Database=likeablewebfeeddatabase";
var container = AutofacConfiguration.Configure(new ConfigurationSettings { InternalDatabaseConnectionFactoryMethod = () => new MySqlConnection(connectionString) });

using var scope = container.BeginLifetimeScope();
if (!scope.Resolve<AuthenticationApplicationService>().ApplicationUserIsValid(args[0], args[1]))
{
    Console.WriteLine("Unknown client or wrong secret.");
    return 1;
}

var applicationId = scope.Resolve<ApplicationClientService>().GetApplicationId(args[0]);
Console.WriteLine("Application: " + applicationId);

var newsFeedService = scope.Resolve<NewsFeedService>();
long startTick = 0;
for (var page = 1; ; page++)
{
    var result = newsFeedService.GetNewsFeeds(applicationId, startTick);
    if (!result.NewsFeeds.Any())
    {
        return 0;
    }
    Console.WriteLine($"-- page {page}, next start tick {result.NextStartTick}");
    foreach (var feed in result.NewsFeeds)
    {
        Console.WriteLine($"{feed.SourceSystem,-9} {feed.LikeableWebFeedId} '{feed.Caption}' likes {feed.Likes} updated {feed.ServiceUpdated:s} photos {feed.Photos.Count()} videos {feed.Videos.Count()}");
    }
    startTick = result.NextStartTick;
}
