using System.Linq;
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

        /// <summary>
        /// Adds the account when no row has its id yet, otherwise overwrites the whole row, then
        /// saves.
        /// </summary>
        public void Store(Account account)
        {
            if (_likeableWebDatabase.Accounts.Any(x => x.AccountId == account.AccountId))
            {
                _likeableWebDatabase.Attach(account);
            }
            else
            {
                _likeableWebDatabase.Add(account);
            }

            _likeableWebDatabase.SaveChanges();
        }
    }
}
