/*
 * Checks DisplayStringGroup against table files written to temporary paths: finding a table by
 * locale, falling back to the first table loaded, keeping the load order, and skipping a table of
 * another group.
 */
using System.IO;
using pelretix.Libs.Language;
using Xunit;

namespace pelretix.Tests
{
    public class LanguageTests
    {
        private const string GroupId = "2E995669-C7C8-454F-B8C3-F9489024DE0D";

        /// <summary>
        /// Writes a table with one menu_Start item and the given group, locale, name and text, and
        /// returns the path of the temporary file.
        /// </summary>
        private static string WriteTable(string group, string locale, string name, string start)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, string.Format(
                "<DisplayString group=\"{0}\" locale=\"{1}\" name=\"{2}\"><Item key=\"menu_Start\">{3}</Item></DisplayString>",
                group, locale, name, start));
            return path;
        }

        [Fact]
        public void TablesAreFoundByLocaleAndAnUnknownLocaleGetsTheFirst()
        {
            var group = new DisplayStringGroup(GroupId);
            group.LoadDisplayStringFromFile(WriteTable(GroupId, "ja-JP", "日本語", "開始"));
            group.LoadDisplayStringFromFile(WriteTable(GroupId, "en-US", "English", "Start"));

            Assert.Equal("Start", group.GetDisplayString("en-US").Items["menu_Start"]);
            Assert.Equal("English", group.GetDisplayString("en-US").Name);
            // "default" matches no loaded locale, so GetDisplayString falls back to ja-JP, the
            // first table loaded.
            Assert.Equal("ja-JP", group.GetDisplayString("default").Locale);
            Assert.Equal(new[] { "ja-JP", "en-US" }, group.DisplayStringList.ConvertAll(ds => ds.Locale));
        }

        [Fact]
        public void ATableOfAnotherGroupIsNotLoaded()
        {
            var group = new DisplayStringGroup(GroupId);
            // The group attribute here is not GroupId, so Load returns before adding a table.
            group.LoadDisplayStringFromFile(WriteTable("00000000-0000-0000-0000-000000000000", "fr-FR", "Français", "Démarrer"));

            Assert.Empty(group.DisplayStringList);
        }
    }
}
