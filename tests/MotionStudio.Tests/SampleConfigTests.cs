/*
 * Tests how sample configurations are kept per drive series in an XML file, and how a
 * configuration is matched to its clone.
 */
using MotionStudio.OscilloScope.Model;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xunit;

namespace MotionStudio.Tests
{
    public class SampleConfigTests
    {
        [Fact]
        public void ManagerKeepsEachDriveSeriesApartAndLeavesOutTheQuickConfig()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The file sits in a user subfolder that does not exist yet, and the first read of
                // the empty store gives an empty list.
                var manager = new SampleConfigManager(Path.Combine(folder, "user", "OscilloscopeConfig.xml"));
                Assert.Empty(manager.GetSampleConfig(1, 0));

                manager.Save(new[] { new SampleConfig { Name = "A" } }, 1, 0);
                manager.Save(new[] { new SampleConfig { Name = "B" }, new SampleConfig { Name = "C" } }, 2, 0);
                // Saving series 2 again replaces B and C; the quick configuration is left out, and
                // D comes back stamped with series 2.
                manager.Save(new[] { SampleConfig.QuickConfig, new SampleConfig { Name = "D", TriggerThreshold = 30 } }, 2, 0);

                var first = Assert.Single(manager.GetSampleConfig(1, 0));
                Assert.Equal("A", first.Name);
                var second = Assert.Single(manager.GetSampleConfig(2, 0));
                Assert.Equal("D 2 30", string.Join(" ", second.Name, second.DriverSeries, second.TriggerThreshold));
                Assert.Empty(manager.GetSampleConfig(2, 1));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CloneIsFoundAsTheSameConfiguration()
        {
            var config = new SampleConfig { Name = "Mine" };
            var list = new ObservableCollection<SampleConfig> { SampleConfig.QuickConfig, new SampleConfig { Name = "Mine" }, config };
            var clone = (SampleConfig)config.Clone();

            // Index 2, not the equally named entry at index 1, shows that equality does not rest
            // on the name alone, yet renaming the clone breaks it.
            Assert.Equal(2, list.IndexOf(clone));
            Assert.True(clone == config);
            Assert.False(config == null);
            clone.Name = "Other";
            Assert.True(clone != config);
        }
    }
}
