using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace Spaces
{
    /// <summary>
    /// Text filters applied to what members write, and the site's date formats. The banned words
    /// are the site's disallowed-word lists (SiteTools); each word is a regular expression,
    /// matched without regard to case.
    /// </summary>
    public static class Formatter
    {
        private static readonly Regex urls = new Regex(@"(https?|ftp)://[\w\-.,/?%&;=#:~+@!]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex blanks = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// Each banned word found is replaced by as many "*" as it has characters.
        /// </summary>
        public static string FilterBadWords(string text)
        {
            return ReplaceWords(text, SiteTools.GetBadwords());
        }

        public static bool CheckBadWords(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (string word in SiteTools.GetBadwords())
            {
                if (Regex.IsMatch(text, word, RegexOptions.IgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Space titles lose the words of the title list as well as the banned words.
        /// </summary>
        public static string FilterSpacesTitle(string title)
        {
            return FilterBadWords(ReplaceWords(title, SiteTools.GetDisallowedWords(CheckType.Title)));
        }

        /// <summary>
        /// Removes the tags, then cuts the text to at most len characters.
        /// </summary>
        public static string StripHTML(string text, int len)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            text = blanks.Replace(FilterHandler.Process(FilterType.Html, text), " ").Trim();
            if (text.Length > len)
                text = text.Substring(0, len);
            return text;
        }

        /// <summary>
        /// Removes script blocks, event handler attributes and script addresses; other HTML stays.
        /// </summary>
        public static string FilterScript(string text)
        {
            text = FilterHandler.Process(FilterType.Script, text);
            text = FilterHandler.Process(FilterType.AHrefScript, text);
            return FilterHandler.Process(FilterType.Src, text);
        }

        public static string FilterHtml(string text)
        {
            return FilterHandler.Process(FilterType.Html, text);
        }

        /// <summary>
        /// For plain text that a visitor typed: encodes it, makes links of the addresses in it and
        /// keeps its line breaks.
        /// </summary>
        public static string SafeFormatWithUrl(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            text = HttpUtility.HtmlEncode(text);
            text = urls.Replace(text, "<a href=\"$0\" target=\"_blank\">$0</a>");
            return text.Replace("\r\n", "<br />").Replace("\n", "<br />");
        }

        public static string FormatDate(DateTime date)
        {
            return date.ToString(Config.GetConfig().DateFormat);
        }

        public static string FormatDateTime(DateTime date)
        {
            Config config = Config.GetConfig();
            return date.ToString(config.DateFormat + " " + config.TimeFormat);
        }

        private static string ReplaceWords(string text, List<string> words)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (string word in words)
                text = Regex.Replace(text, word, delegate(Match m) { return new string('*', m.Length); }, RegexOptions.IgnoreCase);
            return text;
        }
    }
}
