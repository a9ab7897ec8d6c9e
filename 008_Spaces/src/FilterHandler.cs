/*
 * Strips or defuses parts of markup with one compiled regular expression per FilterType, and masks
 * banned words through Formatter. Process handles one type per call; All chains every filter,
 * removing whole script, object, iframe and frameset blocks before Html drops the remaining tags,
 * then masking banned words.
 */
using System;
using System.Text.RegularExpressions;

namespace Spaces
{
    /// <summary>
    /// Applies one FilterType to a string; FilterRealProxy runs it on the string results of
    /// methods marked with StringFilter. All applies every filter in turn, so the result is plain
    /// text.
    /// </summary>
    public static class FilterHandler
    {
        /// <summary>
        /// Singleline lets .*? run across line breaks, so a block split over several lines is
        /// removed as one match; IgnoreCase catches &lt;SCRIPT&gt; as well.
        /// </summary>
        private const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled;

        private static readonly Regex script = new Regex(@"<script[^>]*>.*?</script\s*>|</?script[^>]*>", options);
        private static readonly Regex html = new Regex(@"<[^>]*>", options);
        private static readonly Regex objects = new Regex(@"<(object|applet)[^>]*>.*?</\1\s*>|</?(object|applet|embed|param)[^>]*>", options);
        // Event handler attributes (onclick=...) and script addresses in href.
        private static readonly Regex events = new Regex(@"\son\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]*)", options);
        private static readonly Regex hrefScript = new Regex(@"(href\s*=\s*[""']?)\s*(java|vb)script:", options);
        private static readonly Regex iframe = new Regex(@"<iframe[^>]*>.*?</iframe\s*>|</?iframe[^>]*>", options);
        private static readonly Regex frameset = new Regex(@"<frameset[^>]*>.*?</frameset\s*>|</?(frameset|frame)[^>]*>", options);
        private static readonly Regex srcScript = new Regex(@"(src\s*=\s*[""']?)\s*(java|vb)script:", options);

        public static string Process(FilterType type, string value)
        {
            // Null or empty input comes back unchanged, so callers may pass either.
            if (string.IsNullOrEmpty(value))
                return value;

            switch (type)
            {
                case FilterType.Script:
                    return script.Replace(value, string.Empty);
                case FilterType.Html:
                    return html.Replace(value, string.Empty);
                case FilterType.Object:
                    return objects.Replace(value, string.Empty);
                case FilterType.AHrefScript:
                    // Event attributes are removed before the address check; "$1#" keeps the
                    // captured href= and quote and puts "#" in place of the scheme, so
                    // href="javascript:go()" becomes href="#go()".
                    return hrefScript.Replace(events.Replace(value, string.Empty), "$1#");
                case FilterType.Iframe:
                    return iframe.Replace(value, string.Empty);
                case FilterType.Frameset:
                    return frameset.Replace(value, string.Empty);
                case FilterType.Src:
                    return srcScript.Replace(value, "$1#");
                case FilterType.BadWords:
                    return Formatter.FilterBadWords(value);
                case FilterType.All:
                    // Block filters run before Html because Html removes only tags, so the text
                    // inside a script block would otherwise stay as visible text.
                    FilterType[] all = { FilterType.Script, FilterType.Object, FilterType.Iframe, FilterType.Frameset,
                        FilterType.AHrefScript, FilterType.Src, FilterType.Html, FilterType.BadWords };
                    foreach (FilterType t in all)
                        value = Process(t, value);
                    return value;
                // Types with no case here leave the text unchanged.
                default:
                    return value;
            }
        }
    }
}
