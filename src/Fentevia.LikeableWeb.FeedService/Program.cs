/*
 * Startup runs in a fixed order: log4net and the Entity Framework MySQL provider are set up first,
 * the settings are bound from App.config before the Autofac container is built from them, and the
 * database is prepared once in its own scope. Then the tick loop starts. Each tick gets a fresh
 * lifetime scope, and the loop runs until Ctrl+C sets the stop event.
 */
namespace Fentevia.LikeableWeb.FeedService
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    using Autofac;
    using ConfigurationManager = System.Configuration.ConfigurationManager;
    using log4net;
    using MySqlConnector;

    using Configurations;
    using Configurations.EntityInjections;
    using Core.Services;
    using Data;

    /// <summary>
    /// Starts the feed service: reads App.config, creates and converts the database, runs the entity
    /// injections, then lets every ISocialMediaService fetch and store its streams on each tick until
    /// Ctrl+C.
    /// </summary>
    public class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Main(string[] args)
        {
            // The log4net XML is read from the executable's own config file, so the log4net
            // section has to live in App.config. This comes first so that every later step can
            // log.
            log4net.Config.XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()),
                new FileInfo(System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath));
            // This has to be registered before the first database context is created, or Entity
            // Framework won't know the MySQL provider name.
            System.Data.Entity.DbConfiguration.SetConfiguration(new MySql.Data.EntityFramework.MySqlEFConfiguration());

            var configurationSettings = new ConfigurationSettings
            {
                InternalDatabaseConnectionFactoryMethod = () => new MySqlConnection(ConfigurationManager.ConnectionStrings["LikeableWebDatabase"].ConnectionString)
            };
            // Binding happens before AutofacConfiguration.Configure so the settings object already
            // holds its values when the container receives it.
            Bind(configurationSettings.FacebookSettings, "Facebook.");
            Bind(configurationSettings.InstagramSettings, "Instagram.");
            Bind(configurationSettings.YoutubeSettings, "Youtube.");
            Bind(configurationSettings.MailSetup, "Mail.");

            var container = AutofacConfiguration.Configure(configurationSettings);

            using (var scope = container.BeginLifetimeScope())
            {
                var database = scope.Resolve<LikeableWebDatabase>();
                // With false, the initializer runs only if it hasn't already run in this app
                // domain.
                database.Database.Initialize(false);
                database.AlterCharSet(ConfigurationManager.AppSettings["CharacterSet"]);
                // Only injections whose IsInjected returns false are run, so a restart doesn't
                // insert the same rows twice.
                foreach (var injection in new IEntityInjection[] { new BasicApplicationRegistries() }.Where(i => !i.IsInjected(database)))
                {
                    injection.Inject(database);
                }
            }

            var stop = new ManualResetEvent(false);
            // Setting Cancel keeps the process alive, so the current tick can finish. Set then
            // makes the pending WaitOne return true, which ends the loop.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            // A missing setting makes Parse throw before the first tick. The text "00:05:00", for
            // example, gives five minutes.
            var interval = TimeSpan.Parse(ConfigurationManager.AppSettings["TickInterval"]);
            // The first tick runs at once. WaitOne returns false after each interval and true as
            // soon as stop is set.
            do
            {
                Log.Info("Tick");
                // A new scope per tick means the services resolved here are released when the tick
                // ends.
                using (var scope = container.BeginLifetimeScope())
                {
                    foreach (var socialMediaService in scope.Resolve<ISocialMediaService[]>())
                    {
                        // A failing service is logged and skipped. The other services still run on
                        // this tick, and it is tried again on the next one.
                        try
                        {
                            socialMediaService.FetchAndStoreTick();
                        }
                        catch (Exception error)
                        {
                            Log.Error(socialMediaService.GetType().Name + " failed on this tick.", error);
                        }
                    }
                }
            }
            while (!stop.WaitOne(interval));
        }

        /// <summary>
        /// Sets each writable property of the settings object from the app setting named prefix +
        /// property name, where there is one.
        /// </summary>
        private static void Bind(object settings, string prefix)
        {
            // GetProperties returns only public properties, so private or read-only ones are never
            // touched.
            foreach (var property in settings.GetType().GetProperties().Where(p => p.CanWrite))
            {
                var value = ConfigurationManager.AppSettings[prefix + property.Name];
                // A key missing from the app settings leaves the property's default value in
                // place.
                if (value != null)
                {
                    // For example, an int property named Port would be read from Mail.Port, and
                    // "25" becomes 25. Text the converter can't parse throws and stops startup.
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
                }
            }
        }
    }
}
