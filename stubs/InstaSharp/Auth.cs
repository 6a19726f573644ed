// Stand-in for the InstaSharp client library (not served on NuGet): only the members this project calls.
using System;
using System.Collections.Generic;
using InstaSharp.Model.Responses;

namespace InstaSharp
{
    public class Auth
    {
        public enum Scope { basic }

        private readonly InstagramConfig _config;

        public Auth(InstagramConfig config)
        {
            _config = config;
        }

        public static string AuthLink(string oauthUri, string clientId, string redirectUri, List<Scope> scopes)
        {
            return oauthUri + "/authorize/?client_id=" + Uri.EscapeDataString(clientId) + "&redirect_uri=" + Uri.EscapeDataString(redirectUri)
                   + "&response_type=code&scope=" + string.Join("+", scopes);
        }

        /// <summary>Swaps an authorization code for an access token.</summary>
        public AuthInfo RequestToken(string code)
        {
            return Http.Post<AuthInfo>(_config.OAuthUri + "/access_token", "client_id", _config.ClientId, "client_secret", _config.ClientSecret,
                                       "grant_type", "authorization_code", "redirect_uri", _config.RedirectUri, "code", code);
        }
    }
}
