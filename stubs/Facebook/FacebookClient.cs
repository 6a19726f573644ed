// Stand-in for the Facebook C# SDK (not served on NuGet): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Facebook
{
    public class FacebookClient
    {
        private static readonly HttpClient Http = new HttpClient();

        public string AccessToken { get; set; }

        /// <summary>
        /// GETs path under the Graph address (env FACEBOOK_GRAPH_URL) with the members of
        /// parameters as query values (objects as JSON) and answers the JSON as a dynamic.
        /// </summary>
        public object Get(string path, object parameters)
        {
            var baseUrl = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? "https://graph.facebook.com/";
            var query = parameters.GetType().GetProperties()
                .Select(p => (p.Name, Value: p.GetValue(parameters)))
                .Select(p => (p.Name, Value: p.Value is string s ? s : JsonConvert.SerializeObject(p.Value)));
            if (AccessToken != null) query = query.Append(("access_token", AccessToken));
            var url = baseUrl.TrimEnd('/') + "/" + path.TrimStart('/') + "?" +
                      string.Join("&", query.Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value)));

            using (var response = Http.GetAsync(url).Result)
            {
                var body = response.Content.ReadAsStringAsync().Result;
                dynamic result = JsonConvert.DeserializeObject<ExpandoObject>(body, new ExpandoObjectConverter());
                if (((IDictionary<string, object>)result)?.ContainsKey("error") == true)
                    throw new Exception("Facebook Graph error: " + (string)result.error.message);
                if (!response.IsSuccessStatusCode)
                    throw new Exception("Facebook Graph error: " + (int)response.StatusCode);
                return result;
            }
        }
    }
}
