// Stand-in for the InstaSharp client library (not served on NuGet): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace InstaSharp
{
    /// <summary>Sends requests and reads the snake_case JSON answers; pairs are given as name, value, name, value...</summary>
    internal static class Http
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() }
        };

        public static T Get<T>(string url, params string[] query)
        {
            var pairs = Pairs(query).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value));
            return Read<T>(Client.GetAsync(url + "?" + string.Join("&", pairs)));
        }

        public static T Post<T>(string url, params string[] form)
        {
            return Read<T>(Client.PostAsync(url, new FormUrlEncodedContent(Pairs(form))));
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(string[] values)
        {
            for (var i = 0; i < values.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(values[i + 1]))
                {
                    yield return new KeyValuePair<string, string>(values[i], values[i + 1]);
                }
            }
        }

        private static T Read<T>(Task<HttpResponseMessage> send)
        {
            // Each call blocks until it completes, unlike InstaSharp, whose endpoint methods are
            // async and return tasks.
            var response = send.GetAwaiter().GetResult().EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult(), Settings);
        }
    }
}
