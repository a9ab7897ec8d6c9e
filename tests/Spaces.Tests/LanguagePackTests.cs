/*
 * Loads the site's zh-CN language files and checks that Text returns real text for a known key,
 * and text containing "is missing" for an unknown one. It also checks that message number 3 has a
 * title and that zh-CN is listed as supported.
 */
using System;
using System.IO;
using LanguagePack;
using Xunit;

namespace Spaces.Tests
{
    public class LanguagePackTests
    {
        [Fact]
        public void TextAndMessageComeFromTheSitesLanguageFiles()
        {
            string languages = Path.Combine(TestSite.Root, "Languages");
            Text text = Resources.GetText("zh-CN", languages);
            Assert.Equal("zh-CN", text.Language);
            Assert.False(string.IsNullOrEmpty(text["Edit"]));
            Assert.DoesNotContain("is missing", text["Edit"]);
            Assert.Contains("is missing", text["NoSuchKey"]);

            Messages messages = Resources.GetMessages("zh-CN", languages);
            Assert.False(string.IsNullOrEmpty(messages[3].Title));
            Assert.True(Resources.SupportLanguages.ContainsKey("zh-CN"));
        }
    }
}
