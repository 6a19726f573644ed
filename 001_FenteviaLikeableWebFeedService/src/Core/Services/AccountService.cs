using FenteVia.LikeableWeb.Contract;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    public class AccountService
    {
        private readonly ILikeableWebDatabase _likeableWebDatabase;

        /// <summary>
        /// The database comes from the caller, such as the Autofac container; this service keeps
        /// that instance and never creates its own.
        /// </summary>
        public AccountService(ILikeableWebDatabase likeableWebDatabase)
        {
            _likeableWebDatabase = likeableWebDatabase;
        }

        public void Store(Account account)
        {
            
        }
    }
}
