/*
 * Checks that XmlSettings.LoadFromFile of a derived settings type round-trips values through Save,
 * including a nested WindowPositionSettings object. It also checks that a missing or truncated
 * file gives an instance holding the property initializers' defaults, while SettingsFilename still
 * records the requested path.
 */
using System.IO;
using evdaro.Application;
using evdaro.Settings;
using Xunit;

namespace evdaro.Tests.Settings
{
    // Derives from XmlSettings, the body of XMLSettings: XMLSettings' own LoadFromFile names WPF's
    // StartupEventArgs, which Mono cannot load.
    public class TestSettings : XmlSettings
    {
        /// <summary>
        /// The tests write values (7, 800) that differ from these initializers, so an assertion can
        /// tell a loaded value from a default.
        /// </summary>
        public string Name { get; set; } = "default";
        public int Count { get; set; } = 3;
        public WindowPositionSettings WindowPosition { get; set; } = new WindowPositionSettings();
    }

    public class XmlSettingsTests
    {
        [Fact]
        public void SavesAndLoadsBack()
        {
            // Path.GetTempFileName creates an empty file, so the first LoadFromFile call reads a
            // zero-byte file and must not throw.
            string file = Path.GetTempFileName();
            try
            {
                var settings = XmlSettings.LoadFromFile<TestSettings>(file);
                Assert.Equal(file, settings.SettingsFilename);
                settings.Name = "Arena 2";
                settings.Count = 7;
                settings.WindowPosition.Width = 800;
                settings.Save();

                var loaded = XmlSettings.LoadFromFile<TestSettings>(file);
                Assert.Equal("Arena 2", loaded.Name);
                Assert.Equal(7, loaded.Count);
                Assert.Equal(800, loaded.WindowPosition.Width);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingOrBrokenFileGivesDefaults()
        {
            // A random name that is never created, so the first load sees no file at all.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            var missing = XmlSettings.LoadFromFile<TestSettings>(file);
            Assert.Equal("default", missing.Name);
            Assert.Equal(3, missing.Count);
            Assert.Equal(file, missing.SettingsFilename);

            try
            {
                // The XML stops inside an element, so parsing fails and the load must fall back to
                // defaults instead of throwing.
                File.WriteAllText(file, "<TestSettings><Name>half");
                var broken = XmlSettings.LoadFromFile<TestSettings>(file);
                Assert.Equal("default", broken.Name);
                Assert.Equal(3, broken.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
