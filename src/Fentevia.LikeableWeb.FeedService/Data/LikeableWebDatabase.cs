/*
 * Acts as the Entity Framework context for the feed service. It declares a DbSet for each entity
 * class it maps, from counters and accounts to Facebook, Instagram and YouTube streams and their
 * items. It also implements ILikeableWebDatabase, so other code can query through IQueryable views
 * and change data through Add, Delete, Attach and SaveChanges. Model building switches off
 * table-name pluralizing, so tables carry singular class names. AlterCharSet is a separate
 * maintenance step that sends MySQL DDL to reset the schema's default character set and re-type
 * chosen text columns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Text.RegularExpressions;

using log4net;

using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Data
{
    public class LikeableWebDatabase : DbContext, ILikeableWebDatabase
    {
        /// <summary>
        /// Declares the initial methods, variables and properties for the log4net object.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passing true makes the context own the connection. Disposing the context also disposes
        /// the DbConnection that was passed in, so callers must not use it afterwards.
        /// </summary>
        public LikeableWebDatabase(DbConnection dbConnection)
            : base(dbConnection, true)
        {
        }

        /// <summary>
        /// Accepts either a connection-string name from configuration or a full connection string;
        /// DbContext decides which it is.
        /// </summary>
        public LikeableWebDatabase(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        #region DbSet<T>

        /// <summary>
        /// The property names do not set table names. Table names follow the entity class names,
        /// because OnModelCreating removes pluralizing.
        /// </summary>
        public DbSet<Counter> Counters { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Account> Accounts { get; set; }
        public DbSet<Application> Applications { get; set; }
        public DbSet<ApplicationClient> ApplicationClients { get; set; }

        public DbSet<Tag> Tags { get; set; }

        public DbSet<FacebookPageStream> FacebookStreams { get; set; }
        public DbSet<FacebookFeed> FacebookFeeds { get; set; }
        public DbSet<FacebookComment> FacebookComments { get; set; }
        public DbSet<FacebookPhoto> FacebookPhotos { get; set; }

        /// <summary>
        /// Instagram media rows are held in a set named InstagramFeeds here, while the interface
        /// calls them InstagramMedias.
        /// </summary>
        public DbSet<InstagramMedia> InstagramFeeds { get; set; }
        public DbSet<InstagramComment> InstagramComments { get; set; }
        public DbSet<InstagramStream> InstagramPageStreams { get; set; }
        public DbSet<InstagramPhoto> InstagramPhotos { get; set; }
        public DbSet<InstagramVideo> InstagramVideos { get; set; }

        public DbSet<YoutubeStream> YoutubeStreams { get; set; }
        public DbSet<YoutubeVideo> YoutubeVideos { get; set; }

        #endregion

        #region ILikeableWebDatabase

        /// <summary>
        /// These explicit members return the same sets typed as IQueryable. Code that holds only
        /// ILikeableWebDatabase can build queries that still run in the database, but it cannot
        /// call DbSet members such as Add directly.
        /// </summary>
        IQueryable<Counter> ILikeableWebDatabase.Counters { get { return Counters; } }
        IQueryable<User> ILikeableWebDatabase.Users { get { return Users; } }
        IQueryable<Account> ILikeableWebDatabase.Accounts { get { return Accounts; } }
        IQueryable<Application> ILikeableWebDatabase.Applications { get { return Applications; } }
        IQueryable<ApplicationClient> ILikeableWebDatabase.ApplicationsClients { get { return ApplicationClients; } }

        IQueryable<Tag> ILikeableWebDatabase.Tags { get { return Tags; } }

        IQueryable<FacebookPageStream> ILikeableWebDatabase.FacebookStreams { get { return FacebookStreams; } }
        IQueryable<FacebookFeed> ILikeableWebDatabase.FacebookFeeds { get { return FacebookFeeds; } }
        IQueryable<FacebookComment> ILikeableWebDatabase.FacebookComments { get { return FacebookComments; } }
        IQueryable<FacebookPhoto> ILikeableWebDatabase.FacebookPhotos { get { return FacebookPhotos; } }

        IQueryable<InstagramMedia> ILikeableWebDatabase.InstagramMedias { get { return InstagramFeeds; } }
        IQueryable<InstagramComment> ILikeableWebDatabase.InstagramComments { get { return InstagramComments; } }
        IQueryable<InstagramStream> ILikeableWebDatabase.InstagramPageStreams { get { return InstagramPageStreams; } }
        IQueryable<InstagramPhoto> ILikeableWebDatabase.InstagramPhotos { get { return InstagramPhotos; } }
        IQueryable<InstagramVideo> ILikeableWebDatabase.InstagramVideos { get { return InstagramVideos; } }

        IQueryable<YoutubeStream> ILikeableWebDatabase.YoutubeStreams { get { return YoutubeStreams; } }
        IQueryable<YoutubeVideo> ILikeableWebDatabase.YoutubeVideos { get { return YoutubeVideos; } }

        /// <summary>
        /// Forwards to the public DbContext.SaveChanges. An explicit interface member cannot be
        /// reached through this, so the call does not recurse. It returns the number of state
        /// entries written.
        /// </summary>
        int ILikeableWebDatabase.SaveChanges()
        {
            return this.SaveChanges();
        }

        /// <summary>
        /// Puts the entity in the Added state in the set for its type and returns the same
        /// instance; nothing reaches the database until SaveChanges.
        /// </summary>
        T ILikeableWebDatabase.Add<T>(T entity)
        {
            return Set<T>().Add(entity);
        }

        /// <summary>
        /// Marks the entity Deleted. DbSet.Remove expects an entity the context already tracks and
        /// throws for one it does not. The row is removed only when SaveChanges runs.
        /// </summary>
        T ILikeableWebDatabase.Delete<T>(T entity)
        {
            return Set<T>().Remove(entity);
        }

        /// <summary>
        /// Entry starts tracking a detached entity, and setting Modified marks every scalar
        /// property as changed. The next SaveChanges therefore writes an UPDATE of all columns even
        /// if none changed, and that save fails if no row has the entity's key.
        /// </summary>
        T ILikeableWebDatabase.Attach<T>(T entity)
        {
            var entry = this.Entry<T>(entity);
            entry.State = EntityState.Modified;
            return entity;
        }

        #endregion

        /// <summary>
        /// Entity Framework builds the model once per context type, not once per instance. Removing
        /// PluralizingTableNameConvention keeps table names equal to class names, for example
        /// FacebookComment rather than FacebookComments, which are the names the ALTER TABLE
        /// statements in AlterCharSet use.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            DataTypePrecision.ConfigureModelBuilder(modelBuilder);
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Sets the schema's default character set, then re-declares a fixed list of Facebook,
        /// Instagram and YouTube text columns as nullable LONGTEXT in that set. The schema name is
        /// written into the SQL rather than taken from the connection. Failures are logged, not
        /// thrown, so the caller cannot tell whether anything changed.
        /// </summary>
        public void AlterCharSet(string charSet)
        {
            // The name is pasted straight into SQL text, so it must be one or more letters, digits
            // or underscores. Null, empty, or anything with spaces, quotes or semicolons is logged
            // and ignored. For example, utf8mb4 passes, while utf8 collate x fails on its spaces.
            if (charSet == null || !Regex.IsMatch(charSet, "^[A-Za-z0-9_]+$"))
            {
                _log.Error("Invalid character set name.");
                return;
            }

            // The statements run one by one, and this method opens no transaction around them. If
            // one throws, the rest are skipped and the ones already run stay applied, which leaves
            // a partly converted schema.
            try
            {
                // In MySQL this changes only the default for tables created later. Existing
                // columns keep their character set, which is why each column is altered below.
                this.Database.ExecuteSqlCommand("ALTER SCHEMA `likeablewebfeeddatabase` DEFAULT CHARACTER SET " + charSet);

                //Facebook Tables and Columns.
                {
                    // CHANGE COLUMN gives the same name as both old and new name, so the name is
                    // kept, and it sets type, character set and nullability in one step. Any
                    // length limit or NOT NULL the column had is replaced by nullable LONGTEXT.
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookcomment` CHANGE COLUMN `CommentId` `CommentId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookcomment` CHANGE COLUMN `Text` `Text` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookfeed` CHANGE COLUMN `FeedId` `FeedId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookfeed` CHANGE COLUMN `LinkUrl` `LinkUrl` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookfeed` CHANGE COLUMN `VideoUrl` `VideoUrl` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookfeed` CHANGE COLUMN `Text` `Text` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookpagestream` CHANGE COLUMN `PageStreamId` `PageStreamId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookpagestream` CHANGE COLUMN `PageId` `PageId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookpagestream` CHANGE COLUMN `Name` `Name` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookphoto` CHANGE COLUMN `PhotoId` `PhotoId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookphoto` CHANGE COLUMN `LinkUrl` `LinkUrl` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Facebookphoto` CHANGE COLUMN `Alt` `Alt` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                }

                //Instagram Tables and Columns.
                {
                    // Table names here are written in mixed case. Whether they match the
                    // class-named tables depends on the MySQL server's table-name case setting.
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`instagrammedia` CHANGE COLUMN `MediaId` `MediaId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`instagrammedia` CHANGE COLUMN `Text` `Text` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`instagrammedia` CHANGE COLUMN `UserId` `UserId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`instagrammedia` CHANGE COLUMN `UserName` `UserName` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`instagrammedia` CHANGE COLUMN `Tags` `Tags` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`instagrammedia` CHANGE COLUMN `LocationName` `LocationName` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramphoto` CHANGE COLUMN `PhotoId` `PhotoId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramphoto` CHANGE COLUMN `Url` `Url` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramstream` CHANGE COLUMN `Name` `Name` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramstream` CHANGE COLUMN `Username` `Username` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramstream` CHANGE COLUMN `Password` `Password` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramstream` CHANGE COLUMN `TagName` `TagName` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramvideo` CHANGE COLUMN `VideoId` `VideoId` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`Instagramvideo` CHANGE COLUMN `Url` `Url` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                }

                //Youtube Tables and Columns.
                {
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`YoutubeStream` CHANGE COLUMN `Name` `Name` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");

                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`YoutubeVideo` CHANGE COLUMN `UserName` `UserName` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`YoutubeVideo` CHANGE COLUMN `Title` `Title` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`YoutubeVideo` CHANGE COLUMN `Description` `Description` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                    this.Database.ExecuteSqlCommand("ALTER TABLE `likeablewebfeeddatabase`.`YoutubeVideo` CHANGE COLUMN `Tags` `Tags` LONGTEXT CHARACTER SET '" + charSet + "' NULL DEFAULT NULL;");
                }
            }
            catch(Exception error)
            {
                // Logs the exception and returns normally, so the failure shows up only in the
                // log.
                _log.Error(error);
            }
        }
    }
}
