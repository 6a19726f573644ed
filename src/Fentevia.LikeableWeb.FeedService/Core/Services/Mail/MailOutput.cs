/*
 * Content of one notification mail for MailService. TableRows starts as an empty dictionary, so
 * SendMail can check its count without a null check.
 */
using System.Collections.Generic;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Mail
{
    public class MailOutput
    {
        public MailOutput()
        {
            TableRows = new Dictionary<string, string>();
        }

        public string ToMailAddresses { get; set; }
        public string Subject { get; set; }
        public string Heading { get; set; }
        public IDictionary<string, string> TableRows { get; set; }
    }
}
