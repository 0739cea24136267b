/*
 * Checks PreferenceViewModel built on the tray's language tables. A schedule condition reads back
 * unchanged and sets IsOff only when it is null, and setting Locale switches the labels to that
 * locale's table.
 */
using System.IO;
using pelretix.Apps.TrashKeeperTray;
using pelretix.Libs.Language;
using Xunit;

namespace pelretix.Tests
{
    public class PreferenceViewModelTests
    {
        // The tray's own tables, loaded as App.InitializeLanguage loads them.
        private static PreferenceViewModel CreateViewModel()
        {
            // The id must match the tables' group attribute, or Load skips them.
            var group = new DisplayStringGroup("2E995669-C7C8-454F-B8C3-F9489024DE0D");
            group.LoadDisplayStringFromEmbeddedResource("mu.Apps.TrashKeeperTray.Languages.default.xml");
            // Adds the table files from a Languages folder beside the test assembly. The embedded
            // default is loaded before them, so it is the fall-back table.
            foreach (string path in Directory.EnumerateFiles(Path.Combine(Path.GetDirectoryName(typeof(PreferenceViewModelTests).Assembly.Location), "Languages"), "*.xml"))
            {
                group.LoadDisplayStringFromFile(path);
            }
            return new PreferenceViewModel(group);
        }

        [Theory]
        [InlineData("daily;7;30")]
        [InlineData("weekly;Saturday;23;0")]
        [InlineData("monthly;31;0;30")]
        [InlineData(null)]
        public void ScheduleConditionReadsBackWhatItWasGiven(string condition)
        {
            var vm = CreateViewModel();
            vm.ScheduleCondition = condition;

            Assert.Equal(condition, vm.ScheduleCondition);
            Assert.Equal(condition == null, vm.IsOff);
        }

        [Fact]
        public void LocaleSelectsTheTableWhoseLabelsItGives()
        {
            var vm = CreateViewModel();
            // No locale is set yet, so the labels come from the first table loaded, the Japanese
            // one.
            Assert.Equal("設定", vm.dsTitle);
            Assert.Equal(new[] { "日本語", "English" }, vm.LanguageNameItems);

            vm.Locale = "en-US";

            // en-US is the second table in load order, so its index is 1.
            Assert.Equal(1, vm.LocaleSelectedIndex);
            Assert.Equal("en-US", vm.Locale);
            Assert.Equal("Preferences", vm.dsTitle);
            Assert.Equal("Monday", vm.DayOfWeekItems[1]);
        }
    }
}
