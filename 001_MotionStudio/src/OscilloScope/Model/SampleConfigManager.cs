using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// Keeps the user's sample configurations of every drive series and bus type in one XML file.
    /// </summary>
    public class SampleConfigManager
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(OscilloscopeConfig));

        private readonly string path;

        public SampleConfigManager(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The configurations stored for this drive series and bus type; none when there is no file.
        /// </summary>
        public IEnumerable<SampleConfig> GetSampleConfig(int driverSeries, int busType)
        {
            return this.Load().SampleConfigs.Where(c => c.DriverSeries == driverSeries && c.BusType == busType);
        }

        /// <summary>
        /// Replaces the stored configurations of this drive series and bus type with the given
        /// ones, leaving out SampleConfig.QuickConfig; those of other drives stay.
        /// </summary>
        public void Save(IEnumerable<SampleConfig> configs, int driverSeries, int busType)
        {
            var file = new OscilloscopeConfig();
            file.SampleConfigs.AddRange(this.Load().SampleConfigs.Where(c => c.DriverSeries != driverSeries || c.BusType != busType));
            foreach (var config in configs.Where(c => !object.ReferenceEquals(c, SampleConfig.QuickConfig)))
            {
                config.DriverSeries = driverSeries;
                config.BusType = busType;
                file.SampleConfigs.Add(config);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.path)));
            using (var stream = File.Create(this.path))
            {
                Serializer.Serialize(stream, file);
            }
        }

        private OscilloscopeConfig Load()
        {
            if (!File.Exists(this.path))
            {
                return new OscilloscopeConfig();
            }

            using (var stream = File.OpenRead(this.path))
            {
                return (OscilloscopeConfig)Serializer.Deserialize(stream);
            }
        }
    }
}
