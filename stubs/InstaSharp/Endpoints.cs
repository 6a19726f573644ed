// Stand-in for the InstaSharp client library (not served on NuGet): only the members this project calls.
using System;
using InstaSharp.Model.Responses;

namespace InstaSharp.Endpoints.Tags
{
    public class Unauthenticated
    {
        private readonly InstagramConfig _config;

        public Unauthenticated(InstagramConfig config)
        {
            _config = config;
        }

        /// <summary>Recent media carrying the tag; empty ids are left out of the request.</summary>
        public MediasResponse Recent(string tagName, string minTagId = null, string maxTagId = null)
        {
            return Http.Get<MediasResponse>(_config.ApiUri + "/tags/" + Uri.EscapeDataString(tagName) + "/media/recent",
                                            "client_id", _config.ClientId, "min_tag_id", minTagId, "max_tag_id", maxTagId);
        }
    }

    public class Authenticated
    {
    }
}

namespace InstaSharp.Endpoints.Users
{
    public class Authenticated
    {
        private readonly InstagramConfig _config;
        private readonly AuthInfo _authInfo;

        public Authenticated(InstagramConfig config, AuthInfo authInfo)
        {
            _config = config;
            _authInfo = authInfo;
        }

        /// <summary>Recent media of the token's user; empty or missing arguments are left out of the request.</summary>
        public MediasResponse Recent(string maxId, string minId = null, int? count = null, DateTime? minTimestamp = null, DateTime? maxTimestamp = null)
        {
            return Http.Get<MediasResponse>(_config.ApiUri + "/users/self/media/recent", "access_token", _authInfo.AccessToken,
                                            "max_id", maxId, "min_id", minId, "count", count?.ToString(),
                                            "min_timestamp", Unix(minTimestamp), "max_timestamp", Unix(maxTimestamp));
        }

        private static string Unix(DateTime? time)
        {
            return time == null ? null : new DateTimeOffset(time.Value.ToUniversalTime()).ToUnixTimeSeconds().ToString();
        }
    }
}
