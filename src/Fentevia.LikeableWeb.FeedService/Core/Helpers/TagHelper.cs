/*
 * Converts between a sequence of tags and '#'-marked caption text. TagsToString writes tags as '#'
 * words separated by single spaces, and CaptionToTags pulls tags back out of free text by
 * splitting on '#'. The two are independent static methods with no shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Fentevia.LikeableWeb.FeedService.Core.Helpers
{
    public class TagHelper
    {
        public static string TagsToString(IEnumerable<string> tags)
        {
            if (tags != null && tags.Any())
            {
                // Each tag gets '#' in front and a space after it, so ["a","b"] builds "#a #b "
                // before the trim.
                var result = tags.Aggregate("", (current, tag) => current + ("#" + tag + " "));

                return result.TrimEnd();
            }

            return null;
        }

        public static IEnumerable<string> CaptionToTags(string caption)
        {
            var result = new List<string>();

            if (!string.IsNullOrEmpty(caption))
            {
                var args = caption.Split('#');

                if (args.Any())
                {
                    // Starts at 1 because text before the first '#' is not a tag; "hi #a b#c"
                    // splits into "a b" and "c", giving tags "a" and "c".
                    for (int i = 1; i < args.Count(); i++)
                    {
                        var arg = args.ElementAt(i);

                        if (!string.IsNullOrEmpty(arg))
                        {
                            var endOfTagIndex = arg.IndexOf(' ');

                            // A segment starting with a space, as after "# x", gives an empty tag
                            // that is skipped.
                            if (endOfTagIndex >= 0)
                            {
                                var tag = arg.Substring(0, endOfTagIndex).TrimEnd();

                                if (!string.IsNullOrEmpty(tag))
                                {
                                    result.Add(tag);
                                }
                            }
                            else
                            {
                                result.Add(arg);
                            }
                        }
                    }
                }
            }

            return result;
        }

    }
}
