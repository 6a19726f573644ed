/*
 * Hands out increasing numbers per named counter stored in the database. Next finds or creates the
 * counter row, adds one to it, saves, and returns the new value. NextWithFormatString formats that
 * value with a caller-given pattern.
 */
using System.Linq;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    public class CounterService : ICounterService
    {
        private static readonly object Synch = new object();

        private readonly ILikeableWebDatabase _likeableWebDatabase;

        public CounterService(ILikeableWebDatabase likeableWebDatabase)
        {
            _likeableWebDatabase = likeableWebDatabase;
        }

        public long Next(string counterId)
        {
            // The lock is static, so it serializes the read-increment-save across all instances in
            // this process.
            lock (Synch)
            {
                var counter = _likeableWebDatabase.Counters.FirstOrDefault(c => c.CounterId == counterId);
                if (counter == null)
                {
                    // An unknown counter id starts at 0, so its first call returns 1.
                    counter = new Counter() { CounterId = counterId, Count = 0 };
                    _likeableWebDatabase.Add(counter);
                }

                var resultValue = counter.Count += 1;
                _likeableWebDatabase.SaveChanges();
                return resultValue;
            }
        }

        public string NextWithFormatString(string counterId, string formatString)
        {
            // With format "FB-{0:D5}" and a next value of 42 this returns "FB-00042".
            return string.Format(formatString, Next(counterId));
        }
    }
}
