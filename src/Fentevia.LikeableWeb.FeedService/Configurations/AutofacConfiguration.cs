/*
 * Builds the Autofac container for the feed service from one ConfigurationSettings object. The
 * database is made by a lambda over the settings' connection factory, and the mail, Facebook,
 * Instagram and YouTube settings objects are registered as fixed instances. Each network's service
 * is registered both as itself and under the shared ISocialMediaService interface, and its API
 * service under ISocialMediaApiService. NewsFeedService is then built from the IEnumerable of all
 * three API services. Resolving a single ISocialMediaService or ISocialMediaApiService gives the
 * last one registered, which is the YouTube one. Configure only runs GetConfiguration and then
 * Build.
 */
namespace Fentevia.LikeableWeb.FeedService.Configurations
{
    using System.Collections.Generic;

    using Autofac;

    using Fentevia.LikeableWeb.FeedService.API.Services;
    using API.Services.Instagram;
    using API.Services.Facebook;
    using API.Services.Youtube;
    using Data;
    using Core.Services;
    using Core.Services.Facebook;
    using Core.Services.Facebook.Fetch;
    using Core.Services.Facebook.Store;
    using Core.Services.Instagram;
    using Core.Services.Instagram.Fetch;
    using Core.Services.Instagram.Store;
    using Core.Services.Mail;
    using Core.Services.Youtube;
    using Core.Services.Youtube.Fetch;
    using Core.Services.Youtube.Store;

    public class AutofacConfiguration
    {
        /// <summary>
        /// Returns the builder before it is built, so a caller can add registrations first; for a
        /// single resolve, Autofac uses the last registration made for a service.
        /// </summary>
        public static ContainerBuilder GetConfiguration(ConfigurationSettings configurationSettings)
        {
            var builder = new ContainerBuilder();

            // The connection factory runs once for each database instance, and
            // InstancePerLifetimeScope gives one instance per scope, shared by everything in that
            // scope that resolves LikeableWebDatabase or ILikeableWebDatabase.
            // ConfigurationSettings leaves the factory null, so resolving the database fails
            // unless a caller has set it.
            builder.Register(c => new LikeableWebDatabase(configurationSettings.InternalDatabaseConnectionFactoryMethod()))
                .As<LikeableWebDatabase>()
                .As<ILikeableWebDatabase>()
                .InstancePerLifetimeScope();

            //CounterService
            builder.RegisterType<CounterService>().As<ICounterService>();

            //TagService
            builder.RegisterType<TagService>().As<TagService>();

            //MailSetup
            builder.RegisterInstance(configurationSettings.MailSetup).As<MailSetup>();

            //MailService
            builder.RegisterType<MailService>().As<MailService>();

            //ApplicationNotificationService
            builder.RegisterType<ApplicationNotificationService>().As<ApplicationNotificationService>();
            
            //FacebookSettings
            builder.RegisterInstance(configurationSettings.FacebookSettings).As<FacebookSettings>();

            //FacebookFetchClient
            builder.RegisterType<FacebookFetchClient>().As<IFacebookFetchClient>();

            //FacebookStoreFeedService
            builder.RegisterType<FacebookStoreFeedService>().As<FacebookStoreFeedService>();
            
            //FacebookService
            builder.RegisterType<FacebookService>()
                .As<FacebookService>()
                .As<ISocialMediaService>();

            //FacebookApiService
            builder.RegisterType<FacebookApiService>()
                .As<ISocialMediaApiService>();

            //InstagramSettings
            builder.RegisterInstance(configurationSettings.InstagramSettings).As<InstagramSettings>();

            //InstagramWebClient
            builder.RegisterType<InstagramWebClient>().As<InstagramWebClient>();

            //InstagramStoreMediaService
            builder.RegisterType<InstagramStoreMediaService>().As<InstagramStoreMediaService>();

            //InstagramFetchClient
            builder.RegisterType<InstagramFetchClient>().As<IInstagramFetchClient>();

            //InstagramService
            builder.RegisterType<InstagramService>()
                .As<InstagramService>()
                .As<ISocialMediaService>();

            //InstagramApiService
            builder.RegisterType<InstagramApiService>()
                .As<ISocialMediaApiService>();

            //YoutubeSettings
            builder.RegisterInstance(configurationSettings.YoutubeSettings).As<YoutubeSettings>();

            //YoutubeFetchClient
            builder.RegisterType<YoutubeFetchClient>().As<IYoutubeFetchClient>();
            
            //YoutubeStoreVideoService
            builder.RegisterType<YoutubeStoreVideoService>().As<YoutubeStoreVideoService>();
            
            //YoutubeService
            builder.RegisterType<YoutubeVideoService>()
                .As<YoutubeVideoService>()
                .As<ISocialMediaService>();

            //YoutubeApiService
            builder.RegisterType<YoutubeApiService>()
                .As<ISocialMediaApiService>();


            //----------------- NEW SERVICES ABOVE -----------------
            builder.Register(c => new NewsFeedService(c.Resolve<IEnumerable<ISocialMediaApiService>>(), 10));
            // These lambda registrations, like the type registrations above that set no lifetime,
            // use Autofac's default of a new instance on each resolve, but the database they
            // receive is the current scope's shared instance.
            builder.Register(c => new ApplicationClientService(c.Resolve<LikeableWebDatabase>()));
            builder.Register(c => new AuthenticationApplicationService(c.Resolve<LikeableWebDatabase>()));


            return builder;
        }

        public static IContainer Configure(ConfigurationSettings configurationSettings)
        {
            var builder = GetConfiguration(configurationSettings);
            // Build creates no services yet, so settings that are missing or wrong only show up
            // when a service is first resolved.
            return builder.Build();
        }
    }
}
