// Stand-in for the InstaSharp client library (not served on NuGet): only the members this project calls.
namespace InstaSharp
{
    public class InstagramConfig
    {
        public InstagramConfig(string apiUri, string oauthUri, string clientId, string clientSecret, string redirectUri)
        {
            ApiUri = apiUri;
            OAuthUri = oauthUri;
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUri = redirectUri;
        }

        public string ApiUri { get; }
        public string OAuthUri { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }
        public string RedirectUri { get; }
    }
}
