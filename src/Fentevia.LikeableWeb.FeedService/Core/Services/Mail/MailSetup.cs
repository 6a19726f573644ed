/*
 * SMTP settings for MailService: an empty host stops sending, port 0 keeps the default, and an
 * empty user name sends without credentials.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Services.Mail
{
    public class MailSetup
    {
        public string FromEmail {  get; set; }
        public string FromName { get; set; }
        public string SmtpClient { get; set; }
        public int SmtpClientPort { get; set; }
        public bool EnableSsl { get; set; }
        public string CredentialUserName { get; set; }
        public string CredentialPassword { get; set; }
    }
}
