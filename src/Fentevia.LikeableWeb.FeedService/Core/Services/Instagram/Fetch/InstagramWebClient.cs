/*
 * Reads Instagram media through InstaSharp. GetAllTagMedia pages through a tag's recent media
 * without a user login. GetUserMedia first gets a user access token from GetAuthInfo, then pages
 * through that user's recent media. GetAuthInfo gets the token by replaying the browser login: it
 * loads the authorize page, posts the login form and then the authorize form over one cookie
 * session, and exchanges the code from the redirect for a token. Both paging loops stop when no
 * next page id comes back or the running count reaches limit.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using InstaSharp;
using InstaSharp.Endpoints.Tags;
using InstaSharp.Model;
using InstaSharp.Model.Responses;
using log4net;
using Fentevia.LikeableWeb.FeedService.Configurations;
using Authenticated = InstaSharp.Endpoints.Users.Authenticated;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Instagram.Fetch
{
    public class InstagramWebClient
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Supplies the API, auth and web base addresses, the app id and secret, and the redirect
        /// URI used by every request.
        /// </summary>
        private readonly InstagramSettings _instagramSettings;

        public InstagramWebClient(InstagramSettings instagramSettings)
        {
            _instagramSettings = instagramSettings;
      }

        /// <summary>
        /// Returns an AuthInfo for the username and password, or null if any step throws. The steps
        /// must run in this order: the cookies and CSRF token from the first page are needed by
        /// both later posts, and the code exists only after the authorize post.
        /// </summary>
        private static AuthInfo GetAuthInfo(string authUri, string webUri, string clientId, string redirectUri,
        InstagramConfig config, string username, string password)
        {
            try
            {
                var scope = new List<Auth.Scope> { Auth.Scope.basic };
                // The login page is reached through the OAuth authorize link for the basic scope.
                var url = Auth.AuthLink(authUri, clientId, redirectUri, scope);

                // One cookie-aware client carries the session cookies from the page load into the
                // login post, and then into the authorize request below.
                var client = new CookieAwareWebClient();
               
                var loginpage = client.DownloadData(url);
                var loginpagehtml = Encoding.Default.GetString(loginpage);

                //Extract cross-site request forgery token used in next requests
                var token = "";
                var tokenRe = @"csrfmiddlewaretoken""\svalue=""(.+)""";
                var tokenRegex = new System.Text.RegularExpressions.Regex(tokenRe);
                var tokenMatch = tokenRegex.Match(loginpagehtml);
                // Group 1 is the token value. If the pattern does not match, token is the empty
                // string and both later posts send an empty token.
                token = tokenMatch.Groups[1].Value;
                
                // Post to the login form
                string referer =
                    string.Format(
                        "{2}/accounts/login/?next=/oauth/authorize/%3Fclient_id%3D{0}%26redirect_uri%3D{1}%26response_type%3Dcode%26scope%3Dbasic",
                        clientId, HttpUtility.UrlEncode(redirectUri), webUri);

                // The login form carries the token with the credentials. It is posted to the
                // referer URL, whose next parameter holds the encoded authorize path for this
                // client id and redirect URI.
                var postData = new NameValueCollection
                                   {
                                       {"csrfmiddlewaretoken", token},
                                       {"username", username},
                                       {"password", password},
                                   };

                //Fake instagram that we are not a robot

                client.Headers[HttpRequestHeader.Referer] = referer;
                client.Headers[HttpRequestHeader.Host] = "instagram.com";
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
                client.Headers[HttpRequestHeader.AcceptLanguage] = "sv-SE";
                client.Headers[HttpRequestHeader.Accept] = "text/html, application/xhtml+xml, */*";
                client.Headers[HttpRequestHeader.CacheControl] = "no-cache";
                // The response body is ignored; later steps use only the cookies this exchange
                // leaves in the shared container.
                client.UploadValues(referer, "POST", postData);

                // Post to the authorize the login-authorize
                 referer =
                    string.Format(
                        "{2}/oauth/authorize/?client_id={0}&redirect_uri={1}&response_type=code&scope=basic",
                        clientId, redirectUri, webUri);

                // A raw HttpWebRequest is used so that redirects can be turned off and the
                // Location header read directly.
                var request = (HttpWebRequest)WebRequest.Create(referer);
                // If the redirect were followed, the code carried in the Location URL would be
                // lost.
                request.AllowAutoRedirect = false;
                // Reuses the cookies collected by the web client, so the authorize post runs in
                // the logged-in session.
                request.CookieContainer = client.CookieContainer;
                request.Referer = referer;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent =
                    "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
              
                // The form body confirms the authorization and repeats the same CSRF token.
                var postString =
                    string.Format("csrfmiddlewaretoken={0}&allow=Authorize", token);
                request.ContentLength = postString.Length;

                var encoding = new ASCIIEncoding();
                var encodedBytes = encoding.GetBytes(postString);

                // The final length is the byte count of the ASCII-encoded body, which replaces the
                // value set from the string length.
                request.ContentLength = encodedBytes.Length;

                using (var newStream = request.GetRequestStream())
                {
                    newStream.Write(encodedBytes, 0, encodedBytes.Length);
                }
                string redirectUrl;
                using (var response = request.GetResponse())
                {
                    // The redirect's Location header holds the redirect URI with the authorization
                    // code appended.
                    redirectUrl = response.Headers["Location"];
                }

                // get the code from the response-url
                tokenRe = redirectUri.Replace("http://", "") + @"\?code=(.+)";
                tokenRegex = new System.Text.RegularExpressions.Regex(tokenRe);
                tokenMatch = tokenRegex.Match(redirectUrl);
                var code = tokenMatch.Groups[1].Value;

                // Exchanges the code for an access token through InstaSharp's Auth, using the app
                // config.
                var oauth = new Auth(config);
                var info = oauth.RequestToken(code);
                return info;
            }
            catch (Exception ex)
            {
                // Every failure ends here and returns null, from network errors to a missing
                // Location header (Regex.Match on null throws).
                Log.Error("InstagramClient.GetAuthInfo throwed exception", ex);
                return null;
            }
        }
        
        /// <summary>
        /// A WebClient that gives every request it creates the same CookieContainer, so cookies
        /// received by one call are sent on the next. The container is public so that a separate
        /// HttpWebRequest can share it.
        /// </summary>
        public class CookieAwareWebClient : WebClient
            {
                public CookieAwareWebClient() : this(new CookieContainer()) { }
                public CookieAwareWebClient(CookieContainer c)
                {
                    this.CookieContainer = c;
                }
                public CookieContainer CookieContainer { get; set; }
        
                protected override WebRequest GetWebRequest(Uri address)
                {
                    WebRequest request = base.GetWebRequest(address);
                    // Only HTTP requests carry a cookie container; other request types are
                    // returned unchanged.
                    var webRequest = request as HttpWebRequest;
                    if (webRequest != null)
                    {
                        webRequest.CookieContainer = this.CookieContainer;
                    }
                    return request;
                }
            }

        /// <summary>
        /// Collects recent media for tagName without user authentication, following pagination. The
        /// limit is checked only after each whole page, so the result can go past it. With limit
        /// 500 and pages of 33 items, 15 pages give 495, so a 16th page is fetched and 528 items
        /// are returned.
        /// </summary>
        public List<Media> GetAllTagMedia(string tagName, int limit)
        {
            var config = new InstagramConfig(_instagramSettings.ApiUri, _instagramSettings.AuthUri, _instagramSettings.AppId, _instagramSettings.AppSecret, _instagramSettings.RedirectUri);
            var subscription = new Unauthenticated(config);

            var mediaList = new List<Media>();
            int fetchedCount = 0;
            string nextMaxId = "";

            //Loop until paging has stopped
            do
            {
                // The first request has no max id; each later one passes the NextMaxId from the
                // previous page.
                MediasResponse mediasResponse = String.IsNullOrEmpty(nextMaxId) ? subscription.Recent(tagName) : subscription.Recent(tagName, "", nextMaxId);
                // Cleared before each response is read, so a null response or missing pagination
                // ends the loop.
                nextMaxId = "";
                if (mediasResponse != null)
                {
                    mediaList.AddRange(mediasResponse.Data);
                    if (mediasResponse.Pagination != null)
                    {
                        nextMaxId = mediasResponse.Pagination.NextMaxId;
                    }
                    fetchedCount = fetchedCount + mediasResponse.Data.Count;
                }
            }
            while (!String.IsNullOrEmpty(nextMaxId) && fetchedCount < limit);
            return mediaList;
        }

        /// <summary>
        /// Logs in as the user and collects their recent media between startTime and toTime,
        /// following pagination. If authentication fails, it returns an empty list.
        /// </summary>
        public List<Media> GetUserMedia(string login, string password, DateTime startTime, DateTime toTime, int limit)
        {
            var config = new InstagramConfig(_instagramSettings.ApiUri, _instagramSettings.AuthUri, _instagramSettings.AppId, _instagramSettings.AppSecret, _instagramSettings.RedirectUri);

            var userAuthInfo = GetAuthInfo(_instagramSettings.AuthUri, _instagramSettings.WebUri, _instagramSettings.AppId, _instagramSettings.RedirectUri, config, login, password);

            // GetAuthInfo returns null on any failure; the empty list lets callers go on as if no
            // media were found.
            if (userAuthInfo == null)
            {
                Log.Info("No userAuthInfo established for login: "+login);
                return new List<Media>();
            }
            
            var user = new Authenticated(config, userAuthInfo);

            int fetchedCount = 0;
            string nextMaxId = "";

            var mediaList = new List<Media>();

            //Loop until paging has stopped
            do
            {
                // Only the first request passes limit and the time window. Later pages are
                // requested by the previous page's NextMaxId alone.
                MediasResponse mediasResponse = string.IsNullOrEmpty(nextMaxId) ? user.Recent("", "", limit, startTime, toTime) : user.Recent(nextMaxId);
                nextMaxId = "";

                if (mediasResponse != null)
                {
                    mediaList.AddRange(mediasResponse.Data);

                    if (mediasResponse.Pagination != null)
                    {
                        nextMaxId = mediasResponse.Pagination.NextMaxId;
                    }

                    // As in GetAllTagMedia, the count is checked after whole pages, so the result
                    // can go past limit.
                    fetchedCount = fetchedCount + mediasResponse.Data.Count;
                }
            
            } while (!String.IsNullOrEmpty(nextMaxId) && fetchedCount < limit);

            return mediaList;
        }
    }
}
