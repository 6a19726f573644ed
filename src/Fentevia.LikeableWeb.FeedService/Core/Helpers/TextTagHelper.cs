/*
 * Finds hashtag words in captions and converts between captions and tag names. StringToHashTagList
 * does all the scanning: a tag runs from a '#' to the next space or the end of the text, and each
 * item records its text, start and length. StringToTags strips the '#' characters from those
 * items, RemoveTags deletes the tags from the caption, and TagsToString joins names back into "#a
 * #b" form. Empty input gives null from TagsToString and RemoveTags, but an empty list from the
 * two list methods.
 */
namespace Fentevia.LikeableWeb.FeedService.Core.Helpers
{
    using System.Collections.Generic;
    using System.Linq;

    public static class TextTagHelper
    {
        public static string TagsToString(this IEnumerable<string> tags)
        {
            if (tags == null)
            {
                return null;
            }
            // Converting to an array once stops Any and Aggregate from each enumerating the
            // source.
            var tagsArray = tags as string[] ?? tags.ToArray();
            if (tagsArray.Any())
            {
                // For example, ["a","b"] builds "#a #b ", and TrimEnd makes it "#a #b"; names are
                // not checked for spaces or '#'.
                string tagsString = tagsArray.Aggregate("", (current, tag) => current + ("#" + tag + " "));
                return tagsString.TrimEnd();
            }

            return null;
        }

        public static IEnumerable<string> StringToTags(string caption)
        {
            var result = new List<string>();
            var hashTags = StringToHashTagList(caption);
            foreach (var hashTag in hashTags)
            {
                // Replace removes every '#', not only the first, so the caption "#a#b", scanned as
                // a single tag, yields "ab".
                var tag = hashTag.Name.Replace("#", "");
                result.Add(tag);
            }

            return result;
        }

        public static string RemoveTags(this string caption)
        {
            //replaces a hash tag from a string
            if (!string.IsNullOrEmpty(caption))
            {
                string result = caption;
                // Each pass rescans the shortened text and removes only its first tag, so no
                // positions go stale after the string shifts; every tag holds a '#', so the loop
                // ends.
                while (true)
                {
                    var hashTags = StringToHashTagList(result);
                    var hashTagsArray = hashTags as HashTagStringItem[] ?? hashTags.ToArray();
                    if (!hashTagsArray.Any())
                    {
                        break;
                    }

                    var tag = hashTagsArray.First();

                    int removeLength = tag.Length;
                    int endPos = (tag.StartPos + tag.Length);
                    // For example, in "#a b" the tag ends at 2, and that character is a space, so
                    // three characters go and "b" remains.
                    if (endPos < result.Length)
                    {
                        var lastChar = result.ElementAt(endPos);
                        if (lastChar == ' ')
                        {
                            removeLength++;
                        }
                    }

                    result = result.Remove(tag.StartPos, removeLength);

                }
                result = result.Trim();

                // Trim clears spaces left before removed tags, so a caption made only of tags
                // returns null rather than "".
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Search in string for values e.g. #donut, #single_donut, #soso_test_donut
        /// </summary>
        /// <param name="caption">the text caption</param>
        /// <returns>list of found hastags</returns>
        public static IEnumerable<HashTagStringItem> StringToHashTagList(string caption)
        {
            var result = new List<HashTagStringItem>();

            if (!string.IsNullOrEmpty(caption))
            {
                int searchPosition = 0;
                while (true)
                {
                    int posOfHash = caption.IndexOf('#', searchPosition);

                    //no hash in string
                    if (posOfHash < 0)
                    {
                        break;
                    }

                    // Only a plain space ends a tag, so "#a,#b" or a tag followed by a newline
                    // comes out as one item.
                    int endPos = caption.IndexOf(' ', posOfHash + 1);
                    if (endPos < 0)
                    {
                        endPos = caption.Length;
                    }

                    int length = endPos - posOfHash;
                    string tagName = caption.Substring(posOfHash, length);
                    result.Add(new HashTagStringItem(tagName, posOfHash, length));

                    // Scanning resumes at the space or end; at the end, IndexOf returns -1 and the
                    // loop stops.
                    searchPosition = endPos;
                }

            }

            return result;
        }
    }

    /// <summary>
    /// StartPos and Length index into the string that was scanned, and are only valid until that
    /// string changes.
    /// </summary>
    public class HashTagStringItem
    {
        public HashTagStringItem(string name, int startPos, int length)
        {
            Name = name;
            StartPos = startPos;
            Length = length;
        }

        public string Name { get; set; }
        public int StartPos { get; set; }
        public int Length { get; set; }
    }
}
