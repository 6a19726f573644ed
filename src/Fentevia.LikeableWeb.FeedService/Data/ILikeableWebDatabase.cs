/*
 * Declares the data-access surface that callers query and change. It exposes read-only queryable
 * sets for counters, users, accounts, applications, their clients, tags, and Facebook, Instagram
 * and YouTube streams and content. It also exposes generic Attach, Add and Delete calls, plus
 * SaveChanges, which returns an int.
 */
using System.Data.Entity;
using System.Linq;

using Fentevia.LikeableWeb.FeedService.Data.Entities;


namespace Fentevia.LikeableWeb.FeedService.Data
{
    public interface ILikeableWebDatabase
    {
        /// <summary>
        /// Each set is exposed only as an IQueryable, so callers can compose filters on it but
        /// cannot replace it.
        /// </summary>
        IQueryable<Counter> Counters { get; }

        IQueryable<User> Users { get; }

        IQueryable<Account> Accounts { get; }

        IQueryable<Application> Applications { get; }

        IQueryable<ApplicationClient> ApplicationsClients { get; }

        IQueryable<Tag> Tags { get; }

        IQueryable<FacebookPageStream> FacebookStreams { get; }

        IQueryable<FacebookFeed> FacebookFeeds { get; }

        IQueryable<FacebookComment> FacebookComments { get; }

        IQueryable<FacebookPhoto> FacebookPhotos { get; }
        
        IQueryable<InstagramMedia> InstagramMedias { get;  }

        IQueryable<InstagramComment> InstagramComments { get; }

        IQueryable<InstagramStream> InstagramPageStreams { get; }

        IQueryable<InstagramPhoto> InstagramPhotos { get; }

        IQueryable<InstagramVideo> InstagramVideos { get; }

        IQueryable<YoutubeStream> YoutubeStreams { get; }

        IQueryable<YoutubeVideo> YoutubeVideos { get; }

        int SaveChanges();

        /// <summary>
        /// The class constraint limits these calls to reference types, and each returns an entity
        /// of the same type it takes.
        /// </summary>
        T Attach<T>(T entity) where T : class;
        T Add<T>(T entity) where T : class;
        T Delete<T>(T entity) where T : class;
    }
}
