/*
 * Builds and sends an HTML notification mail: a table with an embedded logo, an optional bold
 * heading and an optional Field/Value table built from MailOutput.TableRows. SendMail checks the
 * sender settings, builds the message while the embedded logo stream is open, and passes it to
 * Send, which delivers it over SMTP using MailSetup. Missing sender settings log a warning and
 * send nothing. A missing SMTP host sends nothing and logs nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using log4net;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Mail
{
    public class MailService
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly MailSetup _mailSetup;

        public MailService(MailSetup mailSetup)
        {
            _mailSetup = mailSetup;
        }

        public void SendMail(MailOutput mailOutput)
        {
            if (string.IsNullOrEmpty(_mailSetup.FromEmail) || string.IsNullOrEmpty(_mailSetup.FromName))
            {
                                 
                Log.Warn("MailSetup is missing FromEmail or FromName! Skipping sending mail.");
                return;

            }

            // The stream stays open until Send returns because the logo LinkedResource reads its
            // content from it when the message is written out.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Fentevia.LikeableWeb.FeedService.Core.Services.Mail.Resources.white_bg_logo_125.png"))
            {
                using var message = new MailMessage();
                var linkedResources = new List<LinkedResource>();

                message.From = new MailAddress(_mailSetup.FromEmail, _mailSetup.FromName);

                // Recipients are split on commas and semicolons with empty entries dropped, and
                // each recipient is added to To.
                var recieverAdressesList = GetMailAddressesFromString(mailOutput.ToMailAddresses);

                foreach (var recieverAdress in recieverAdressesList)
                {
                    message.To.Add(recieverAdress);
                }

                message.Subject = mailOutput.Subject;
                
                var sb = new StringBuilder();

                sb.AppendLine(@"<table width=""100%"" border=""0"" cellpadding=""0"" cellspacing=""0"" style=""max-width:600px;"">");
                // The image source cid:companylogo must match the ContentId given to the logo
                // resource below, or mail clients can't link the embedded image.
                sb.AppendFormat(@"
                            <tr>
                                <td valign=""bottom"" align=""left"" width=""116""><img src=cid:companylogo alt=""LikeableWeb""></td>
                                <td valign=""bottom"" align=""left"" style=""font-family: Arial, Helvetica; font-size: 16px; font-weight:bold; color:black;"">&nbsp;</td>
                                <td valign=""bottom"" align=""left""  style=""font-family: Arial, Helvetica; font-size: 16px; font-weight:bold; color:black;"" width=""100%"">&nbsp;</td>
                            <tr>
                            <tr>
                                <td colspan=""3"" style=""height: 10px; font-family: Arial, Helvetica; font-size: 7px;"">&nbsp;</td>
                            <tr>
                    ");

                // The heading is inserted into the markup as given, so any HTML in it is rendered.
                if (!string.IsNullOrEmpty(mailOutput.Heading))
                {
                    sb.AppendFormat(@"
                            <tr>
                                <td colspan=""3"" style=""font-family: Arial, Helvetica; font-size: 11px; line-height: 15px; font-weight:bold; color:black;"">
                                    {0}
                                </td>
                            <tr>
                            <tr>
                                <td colspan=""3"" style=""height: 10px; font-family: Arial, Helvetica; font-size: 7px;"">&nbsp;</td>
                            <tr>
                    ", mailOutput.Heading);
                }

                // Left out when there are no rows, so a mail can hold only the logo and the
                // heading.
                if (mailOutput.TableRows.Count > 0)
                {
                    sb.AppendFormat(@"
                            <tr>
                                <td colspan=""3"" style=""font-family: Arial, Helvetica; font-size: 11px; line-height: 15px; font-weight:normal; color:black;"">
                                    {0}
                                </td>
                            <tr>
                            <tr>
                                <td colspan=""3"" style=""height: 10px; font-family: Arial, Helvetica; font-size: 7px;"">&nbsp;</td>
                            <tr>
                    ", GetContentTable(mailOutput.TableRows));
                }

                sb.AppendLine(@"</table>");

                var logo = new LinkedResource(stream, new System.Net.Mime.ContentType("image/png"))
                {
                    ContentId = "companylogo"
                };

                linkedResources.Add(logo);

                // The message carries only this HTML view, with no plain-text alternative.
                var htmlView = AlternateView.CreateAlternateViewFromString(sb.ToString(), null, "text/html");

                message.AlternateViews.Add(htmlView);

                // The list holds only the logo, and it must belong to the HTML view for the cid
                // reference to resolve.
                foreach (var lnkResource in linkedResources)
                {
                    htmlView.LinkedResources.Add(lnkResource);
                }

                Send(message);
            }

        }

        private void Send(MailMessage message)
        {
            // Without a host the built message is dropped without any log entry.
            if (string.IsNullOrEmpty(_mailSetup.SmtpClient))
            {
                return;
            }

            using var smtpClient = new SmtpClient(_mailSetup.SmtpClient);

            // A port of 0 keeps SmtpClient's default port.
            if (_mailSetup.SmtpClientPort != 0)
            {
                smtpClient.Port = _mailSetup.SmtpClientPort;
            }

            // Credentials are set only when a user name is configured; the password is used as
            // given, even if empty.
            if (!string.IsNullOrEmpty(_mailSetup.CredentialUserName))
            {
                smtpClient.Credentials = new System.Net.NetworkCredential(_mailSetup.CredentialUserName, _mailSetup.CredentialPassword);    
            }
            
            smtpClient.EnableSsl = _mailSetup.EnableSsl; 
            smtpClient.Send(message);
        }

        private static IEnumerable<MailAddress> GetMailAddressesFromString(string recieverAdresses)
        {
            // For example, A,B;;C gives three entries, because the empty entry between the two
            // semicolons is removed.
            var list = recieverAdresses.Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries);

            return list.Select(adress => new MailAddress(adress)).ToList();
        }

        /// <summary>
        /// Renders rows in enumeration order under a dark Field/Value header; keys and values go
        /// into the cells unescaped.
        /// </summary>
        private static string GetContentTable(IEnumerable<KeyValuePair<string, string>> tableRows)
        {
            if (tableRows.Any())
            {
                var table = new StringBuilder();

                table.Append(@"
                        <table cellpadding=""5"" cellspacing=""0"" style=""border-width: 1px; border-style: solid; border-color: #383838; border-collapse: collapse; max-width:600px;"">
                        <tr>
                            <td style=""font-family: Arial, Helvetica; font-size: 11px; line-height: 15px; font-weight:bold; color:white; background-color: #383838;"">Field</td>
                            <td style=""font-family: Arial, Helvetica; font-size: 11px; line-height: 15px; font-weight:bold; color:white; background-color: #383838;"">Value</td>
                        </tr>
                    ");

                var counter = 0;
                foreach (var row in tableRows)
                {
                    // An even counter gives white, so data rows alternate white, grey, white
                    // starting with the first.
                    var bgcolor = ((counter % 2) == 0) ? "#FFFFFF" : "#E8E8E8";
                
                    table.AppendFormat(@"
                            <tr>
                                <td style=""font-family: Arial, Helvetica; font-size: 11px; line-height: 15px; font-weight:normal; color:black; background-color: {2};"">{0}</td>
                                <td style=""font-family: Arial, Helvetica; font-size: 11px; line-height: 15px; font-weight:normal; color:black; background-color: {2};"">{1}</td>
                            </tr>
                        ", row.Key, row.Value, bgcolor);
                    counter++;
                }

                table.Append(@"
                    </table>
                ");
                return table.ToString();
            }

            // SendMail already checks for rows before calling, so this branch only guards the
            // empty case.
            return string.Empty;
        }

    }

}
