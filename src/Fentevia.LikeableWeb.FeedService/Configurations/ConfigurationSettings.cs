/*
 * Groups the settings that AutofacConfiguration reads when it builds the container: a database
 * connection factory, plus settings objects for Facebook, Instagram, YouTube and mail. The
 * constructor fills every settings object, so none is null on a fresh instance. It leaves the
 * connection factory null, so a caller must set that before the database is first resolved.
 */
namespace Fentevia.LikeableWeb.FeedService.Configurations
{
    using System;
    using System.Data.Common;
    using Fentevia.LikeableWeb.FeedService.Core.Services.Mail;


    public class ConfigurationSettings
    {
        public ConfigurationSettings()
        {
            InstagramSettings = new InstagramSettings();
            FacebookSettings = new FacebookSettings();
            YoutubeSettings = new YoutubeSettings();
            MailSetup = new MailSetup();
        }

        /// <summary>
        /// Called once for each LikeableWebDatabase that is created, which is once per lifetime
        /// scope, so each call needs to return its own connection.
        /// </summary>
        public Func<DbConnection> InternalDatabaseConnectionFactoryMethod { get; set; }

        public FacebookSettings FacebookSettings { get; set; }

        public InstagramSettings InstagramSettings { get; set; }
        
        public YoutubeSettings YoutubeSettings { get; set; }

        public MailSetup MailSetup { get; set; }
    }

    public class InstagramSettings
    {
        /// <summary>
        /// These are only defaults; every property has a setter and can be overwritten before the
        /// settings are handed to the container.
        /// </summary>
        public InstagramSettings()
        {
            AppId = "YOUR_INSTAGRAM_APP_ID";
            AppSecret = "YOUR_INSTAGRAM_APP_SECRET";
            RedirectUri = "http://feedhost.example";
            FetchLimit = 1000;
            FetchByTagTimeSpan = TimeSpan.FromMinutes(1);
            ApiUri = "https://api.instagram.com/v1";
            AuthUri = "https://api.instagram.com/oauth";
            WebUri = "https://instagram.com";
        }

        public string AppId { get; set; }

        public string AppSecret { get; set; }

        public string RedirectUri { get; set; }

        public int FetchLimit { get; set; }

        public TimeSpan FetchByTagTimeSpan { get; set; }

        public string ApiUri { get; set; }

        public string AuthUri { get; set; }

        /// <summary>
        /// The web site whose login and authorize forms the user login goes through.
        /// </summary>
        public string WebUri { get; set; }
    }

    public class FacebookSettings
    {
        public FacebookSettings()
        {
            AppId = "YOUR_FACEBOOK_APP_ID";
            AppSecret = "YOUR_FACEBOOK_APP_SECRET";
        }

        public string AppId { get; set; }

        public string AppSecret { get; set; }
    }

    /// <summary>
    /// ApiBaseUri has no default in the constructor, so it stays null unless set.
    /// </summary>
    public class YoutubeSettings
    {
        public YoutubeSettings()
        {
            ApiKey = "YOUR_YOUTUBE_API_KEY";
            FetchLimit = 1000;
        }

        public string ApiKey { get; set; }

        public int FetchLimit { get; set; }

        /// <summary>
        /// Base address of the YouTube Data API, ending in '/'; null means the library's own.
        /// </summary>
        public string ApiBaseUri { get; set; }
    }
}
