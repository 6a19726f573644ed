/*
 * Strips hashtags from a caption and keeps the plain text around them. The caption is split on
 * '#'. The part before the first '#' is trimmed and kept, and from each later segment only the
 * words after the tag's first space are kept, joined with single spaces. Returns null when nothing
 * remains.
 */
using System;
using System.Linq;

namespace Fentevia.LikeableWeb.FeedService.Core.Helpers
{
    public class TextHelper
    {
        public static string CaptionToText(string caption)
        {
            string text = null;

            if (!string.IsNullOrEmpty(caption))
            {
                var args = caption.Split('#');

                if (args.Count() > 1)
                {
                    for (int i = 0; i < args.Count(); i++)
                    {
                        var arg = args.ElementAt(i);

                        if (!string.IsNullOrEmpty(arg))
                        {
                            if (i == 0)
                            {
                                var leadingText = arg.Trim();

                                if (!string.IsNullOrEmpty(leadingText))
                                {
                                    text = leadingText;
                                }

                                continue;
                            }

                            var endOfTagIndex = arg.IndexOf(' ');

                            // The check is greater than zero, so a segment that begins with a
                            // space, as after a lone '#', is dropped whole; "Hello #cat nice #dog"
                            // yields "Hello nice".
                            if (endOfTagIndex > 0)
                            {
                                var text2 = arg.Substring(endOfTagIndex + 1).TrimEnd();

                                if (!string.IsNullOrEmpty(text2))
                                {
                                    if (text != null)
                                    {
                                        text += " ";
                                    }

                                    text += text2;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without any '#', the caption is returned as it is, untrimmed.
                    if(!string.IsNullOrEmpty(args[0]))
                    {
                        text = args[0];
                    }                    
                }
            }

            return text;
        }
    }
}
