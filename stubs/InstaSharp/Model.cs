// Stand-in for the InstaSharp client library (not served on NuGet): only the members this project calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace InstaSharp.Model
{
    /// <summary>
    /// In this stub Caption is a string holding the caption's raw JSON, unlike InstaSharp, whose
    /// Media.Caption is an object with its own text and author.
    /// </summary>
    public class Media
    {
        public string Id { get; set; }
        public string Link { get; set; }
        public string Type { get; set; }
        public Counter Likes { get; set; }
        public Counter Comments { get; set; }
        /// <summary>The caption object kept as its JSON text.</summary>
        [JsonConverter(typeof(RawJsonConverter))]
        public string Caption { get; set; }
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime CreatedTime { get; set; }
        public User User { get; set; }
        public Images Images { get; set; }
        public Location Location { get; set; }
        public List<string> Tags { get; set; }
    }

    public class Counter
    {
        public int Count { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ProfilePicture { get; set; }
        public string Bio { get; set; }
        public string Website { get; set; }
    }

    public class Images
    {
        public Image Thumbnail { get; set; }
        public Image LowResolution { get; set; }
        public Image StandardResolution { get; set; }
    }

    public class Image
    {
        public string Url { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class Location
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
    }

    public class Pagination
    {
        public string NextMaxId { get; set; }
    }

    internal class RawJsonConverter : JsonConverter<string>
    {
        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            return token.Type == JTokenType.Null ? null : token.ToString(Formatting.None);
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
        {
            writer.WriteRawValue(value);
        }
    }
}

namespace InstaSharp.Model.Responses
{
    /// <summary>
    /// No Meta block is read here, unlike InstaSharp's responses, which carry the API's meta data
    /// next to the data and pagination.
    /// </summary>
    public class MediasResponse
    {
        public List<Media> Data { get; set; }
        public Pagination Pagination { get; set; }
    }

    public class AuthInfo
    {
        public string AccessToken { get; set; }
        public User User { get; set; }
    }
}
