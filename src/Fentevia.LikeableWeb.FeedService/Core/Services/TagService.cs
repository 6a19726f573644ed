using System;
using System.Collections.Generic;
using System.Linq;
using Fentevia.LikeableWeb.FeedService.Data;
using Fentevia.LikeableWeb.FeedService.Data.Entities;

namespace Fentevia.LikeableWeb.FeedService.Core.Services
{
    /// <summary>
    /// Replaces the full tag set of one post: old tags are deleted, then the given ones are added.
    /// </summary>
    public class TagService
    {
        public TagService(ILikeableWebDatabase likeableWebDatabase)
        {
            _likeableWebDatabase = likeableWebDatabase;
        }

        /// <summary>
        /// Old tags are removed even when tags is null, so a null list clears the post's tags.
        /// A name given more than once is stored once, since the name is part of the tag's key.
        /// </summary>
        public void StoreTags(Application application, string streamId, string feedMediaId, IEnumerable<String> tags)
        {
            // First clean out old tags
            DeleteTags(streamId, feedMediaId);

            // Then add new ones..
            if (tags != null)
            {
                var tagEntities = tags.Distinct(StringComparer.OrdinalIgnoreCase).Select(tagName =>
                                              new Tag
                                                  {
                                                      Application = application,
                                                      StreamId = streamId,
                                                      FeedMediaId = feedMediaId,
                                                      TagName = tagName
                                                  }
                                              );

                foreach (var tagEntity in tagEntities)
                {
                    _likeableWebDatabase.Add(tagEntity);
                }

                _likeableWebDatabase.SaveChanges();
            }
        }

        private void DeleteTags(string streamId, string feedMediaId)
        {
            // The list is materialized first, so the deletes run over a fixed list rather than a
            // live query.
            var tags = _likeableWebDatabase.Tags.Where(x => x.StreamId == streamId && x.FeedMediaId == feedMediaId).ToList();

                while (tags.Any())
                {
                    var tag = tags.First();
                    _likeableWebDatabase.Delete(tag);
                    tags.Remove(tag);
                }

                _likeableWebDatabase.SaveChanges();
        }

        private readonly ILikeableWebDatabase _likeableWebDatabase;
    }
}
