/*
 * Reads a channel's uploaded videos through the YouTube Data API v3 and maps each one into a
 * YoutubeFetchVideo. GetAllVideosForUser first looks up the channel to find its uploads playlist.
 * It then pages through that playlist 50 items at a time and makes one extra video request per
 * item to add statistics and tags. One YouTubeService is held in a static property shared by all
 * instances, and GetYoutubeService builds it from the settings' API key and base URI whenever it
 * is null. Paging stops when the API returns no next-page token or the limit is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.YouTube.v3;
using Fentevia.LikeableWeb.FeedService.Configurations;
using Fentevia.LikeableWeb.FeedService.Core.Helpers;

namespace Fentevia.LikeableWeb.FeedService.Core.Services.Youtube.Fetch
{
    class YoutubeFetchClient : IYoutubeFetchClient
    {
        #region Properties
        /// <summary>
        /// Supplies the API key and base URI used when the service is built.
        /// </summary>
        private readonly YoutubeSettings _youtubeSetting;
        /// <summary>
        /// Static, so one service object is shared across instances; the constructor clears it and
        /// GetYoutubeService rebuilds it on next use.
        /// </summary>
        private static YouTubeService _service { get; set; }
        #endregion

        #region Constructor
        public YoutubeFetchClient(YoutubeSettings youtubeSetting)
        {
            _service = null;
            _youtubeSetting = youtubeSetting;
        }
        #endregion

        /// <summary>
        /// Get All videos from an youtube channel
        /// </summary>
        /// <param name="ChannelId">Channel Id</param>
        /// <param name="limit">Limit</param>
        /// <returns></returns>
        public List<YoutubeFetchVideo> GetAllVideosForUser(string ChannelId, int limit = 500)
        {
            var videos = new List<YoutubeFetchVideo>();
            _service = GetYoutubeService();
            // Only ContentDetails is read from the channel below, for the uploads playlist id and
            // GooglePlusUserId.
            var channelsListRequest = _service.Channels.List("contentDetails, statistics, topicDetails, invideoPromotion");
            channelsListRequest.Id = ChannelId;
            // FirstOrDefault yields null when the id matches no channel, and that case is turned
            // into an exception rather than an empty list.
            var channel = channelsListRequest.Execute().Items.FirstOrDefault();
            if(channel == null)
            {
                throw new Exception("YoutubeFetchClient.GetAllVideosForUser() Missing channel for user.");
            }
            // Paging this playlist is how the channel's videos are enumerated.
            var uploadPlaylistId = channel.ContentDetails.RelatedPlaylists.Uploads;
            // An empty string lets the first pass run and fetch page one; after the last page the
            // token becomes null and the loop ends.
            var nextPageToken = "";
            // The limit is checked before each page and after each video.
            while (nextPageToken != null && videos.Count < limit)
            {
                var playListItemRequest = _service.PlaylistItems.List("snippet, contentDetails, status");
                playListItemRequest.PlaylistId = uploadPlaylistId;
                playListItemRequest.MaxResults = 50; // 50 is max
                playListItemRequest.PageToken = nextPageToken;
                
                // Each Execute is a blocking HTTP call, and exceptions from it are not caught in
                // this method.
                var playListItemResult = playListItemRequest.Execute();
                foreach (var playlistItem in playListItemResult.Items)
                {
                    var videoSnippet = playlistItem.Snippet;
                    // UserId comes from the channel, not the playlist item, so it is the same for
                    // every video of one call; both name fields get the channel title, and a
                    // missing publish date becomes DateTime.MinValue.
                    var video = new YoutubeFetchVideo
                    {
                        VideoId = videoSnippet.ResourceId.VideoId,
                        UserId = channel.ContentDetails.GooglePlusUserId,
                        UserName = videoSnippet.ChannelTitle,
                        UserPresentationName = videoSnippet.ChannelTitle,
                        Title = videoSnippet.Title,
                        Description = videoSnippet.Description,
                        Created = videoSnippet.PublishedAt ?? DateTime.MinValue,
                        Url = "http://www.youtube.com/embed/" + playlistItem.Snippet.ResourceId.VideoId
                    };

                    // One request per playlist item, so a full page of 50 items adds up to 50 more
                    // calls.
                    var videoRequest = _service.Videos.List("snippet, contentDetails, statistics");
                    videoRequest.Id = playlistItem.Snippet.ResourceId.VideoId;
                    var videoListItem = videoRequest.Execute().Items.FirstOrDefault();
                    if (videoListItem != null)
                    {
                        var videoStatistics = videoListItem.Statistics;
                        // A missing count becomes 0 before the cast to long.
                        video.ViewCount = (long)(videoStatistics.ViewCount ?? 0);
                        video.Likes = (long)(videoStatistics.LikeCount ?? 0);
                        video.Dislikes = (long)(videoStatistics.DislikeCount ?? 0);
                        // When the video has no tags this stays null, and the title and
                        // description tags below are then not added either; for tags [a] and title
                        // tags [b] the result is [a, b] followed by any description tags.
                        video.Tags = (List<string>)videoListItem.Snippet.Tags;
                        var tagFromTitle = TextTagHelper.StringToTags(videoSnippet.Title);
                        if (video.Tags != null && tagFromTitle != null)
                            video.Tags.AddRange(tagFromTitle);

                        var tagFromDescription = TextTagHelper.StringToTags(videoSnippet.Description);
                        if (video.Tags != null && tagFromDescription != null)
                            video.Tags.AddRange(tagFromDescription);
                        
                        // Only videos that returned details are added, so the limit counts kept
                        // videos, not playlist items.
                        videos.Add(video);
                    }
                    else
                    {
                        // A deleted or private video has no data and is skipped.
                        continue;
                    }
                    
 
                    // The page is cut once limit videos are gathered; the loop above then stops.
                    if (videos.Count >= limit)
                    {
                        break;
                    }
                }
                // A null token on the last page ends the while loop.
                nextPageToken = playListItemResult.NextPageToken;
            }

            return videos;
        }

        YouTubeService GetYoutubeService()
        {
            if (_service == null)
            {
                // ApplicationName is the full name of the runtime type; BaseUri comes from
                // settings.
                var servicePara = new BaseClientService.Initializer() { ApiKey = _youtubeSetting.ApiKey, ApplicationName = GetType().ToString(), BaseUri = _youtubeSetting.ApiBaseUri };
                _service = new YouTubeService(servicePara);
            }
            return _service;
        }
    }
}
