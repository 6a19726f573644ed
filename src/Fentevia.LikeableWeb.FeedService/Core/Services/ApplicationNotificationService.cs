/*
 * Mails a notice for each store result that added new feeds. When the result has new ids, it
 * builds one MailOutput whose heading and subject come from the result's source system and stream
 * id. It then looks up each new feed through NewsFeedService and adds that feed's fields as
 * numbered table rows. Finally it hands the mail to MailService. FacebookService calls it after
 * storing fetched posts, once the result has its source system and application id set.
 */
using System.Collections.Generic;
using System.Linq;
using Fentevia.LikeableWeb.FeedService.API.Services;
using Fentevia.LikeableWeb.FeedService.Core.Services.Mail;
using FenteVia.LikeableWeb.Contract.NewsFeed;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    public class ApplicationNotificationService
    {
        private readonly NewsFeedService _newsFeedService;
        private readonly MailService _mailService;

        public ApplicationNotificationService(NewsFeedService newsFeedService, MailService mailService)
        {
            _newsFeedService = newsFeedService;
            _mailService = mailService;
        }

        /// <summary>
        /// Send a mail with new news feed
        /// </summary>
        public void NotificationStoreResultDelegator(StoreResult result)
        {
            // Results that only updated existing feeds, or stored nothing new, send no mail at
            // all.
            if (result.NewLikeableWebFeedIds.Any())
            {
                // Create mail
                var mail = new MailOutput
                                   {
                                       Heading = $"A new {result.SourceSystem.ToString().ToLower()} "+ " feed is added in LikeableWeb",
                                       ToMailAddresses = "feed-notify@example.com",
                                       Subject = "LikeableWeb " + result.SourceSystem + " Feed Added! Id: " + result.StreamId
                                   };


                // The running number starts at 1 and prefixes each row key so the rows of
                // different feeds stay apart in one table, for example "1 - PostId" and then "2 -
                // PostId".
                var count = 1;
                foreach (var likeableWebFeedId in result.NewLikeableWebFeedIds)
                {
                    // The lookup uses the application id and source system that ApplySettings put
                    // on the result, so the result must carry them before this method is called.
                    var newsFeed = _newsFeedService.GetNewsFeed(result.ApplicationId, likeableWebFeedId, result.SourceSystem, true);
                    var tableRows = GetDictionaryFromNewsFeed(count, newsFeed);

                    foreach (var keyValuePair in tableRows)
                    {
                        mail.TableRows.Add(keyValuePair.Key, keyValuePair.Value);
                    }

                    count++;
                }

                // Send mail with result
                _mailService.SendMail(mail);
            }
        }

        /// <summary>
        /// Builds six rows for one feed, each key written as "{count} - Field"; with count 3 the
        /// caption lands under "3 - Caption".
        /// </summary>
        private Dictionary<string, string> GetDictionaryFromNewsFeed(int count, NewsFeed newsFeed)
        {
            var result = new Dictionary<string, string>
                             {
                {count +" - LikeableWebFeedId", newsFeed.LikeableWebFeedId},{count +" - PostId", newsFeed.PostId},{count +" - Caption", newsFeed.Caption}, 
                {count +" - UserId", newsFeed.UserId},{count +" - UserName", newsFeed.UserName},{count +" - UserPresentationName", newsFeed.UserPresentationName}
            };
            return result;
        }
    }
}
