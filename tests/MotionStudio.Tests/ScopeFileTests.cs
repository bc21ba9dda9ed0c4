/*
 * Tests the scope file formats. It unpacks a zipped project into a scope file and a parameter
 * file. It writes a full capture, with its drive description and sample configuration, to an
 * .lscsf file and reads it back. It also checks that unknown extensions and foreign files are
 * refused. Each test works in its own temporary folder, which Dispose removes.
 */
using MotionStudio.OscilloScope;
using MotionStudio.OscilloScope.DataBase;
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace MotionStudio.Tests
{
    public class ScopeFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Each entry holds its own name followed by " contents", so a file's text tells which
        /// entry it came from; the archive name is fixed, so each test builds only one.
        /// </summary>
        private string MakeOpz(params string[] entries)
        {
            var path = Path.Combine(this.folder, "project.opz");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using (var stream = zip.CreateEntry(entry).Open())
                    {
                        var bytes = Encoding.UTF8.GetBytes(entry + " contents");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }

            return path;
        }

        [Fact]
        public void ExtractScopeFileWritesBothEntries()
        {
            string scopePath = null, paramPath = null;
            // Both paths start null and are filled through ref: the osc entry lands in a file
            // ending in .lscsf, and the par entry in the parameter file.
            OscilloScopeManager.ExtractScopeFile(this.MakeOpz("osc", "par"), ref scopePath, ref paramPath);

            Assert.EndsWith(".lscsf", scopePath);
            Assert.Equal("osc contents", File.ReadAllText(scopePath));
            Assert.Equal("par contents", File.ReadAllText(paramPath));
        }

        [Fact]
        public void ExtractScopeFileWithoutParameterEntryThrows()
        {
            string scopePath = null, paramPath = null;
            var error = Assert.Throws<FileNotFoundException>(() => OscilloScopeManager.ExtractScopeFile(this.MakeOpz("osc"), ref scopePath, ref paramPath));
            // The missing entry is named in the exception's FileName, here par.
            Assert.Equal("par", error.FileName);
        }

        [Fact]
        public void LscsfFileKeepsDriveConfigurationAndCapture()
        {
            // Every field gets a distinct value that is not its default, so a field that was not
            // saved, or was read into the wrong place, shows up in the comparisons below.
            var info = new DriverInfo
            {
                DriverName = "Drive",
                Time = new DateTime(2026, 5, 4, 3, 2, 1),
                MainVersion = "V1",
                FirmwareVersion = 10203,
                SerialPort = "COM3",
                DriverSeries = 7,
                AxisCount = 2,
                SupportAnalogChannelCount = 2,
                SupportDigitalChannelCount = 1,
                SingleSamplingRate = 62.5,
                SupportPositionTrigger = true,
                AxisGroups = { Tuple.Create(0, 0), Tuple.Create(0, 1) },
                TriggerSources = { new TriggerSource(1, "Source") },
                TriggerModes = { new TriggerMode(0, "None"), new TriggerMode(1, "Rising") },
                AnalogChannelFuntions = { new AnalogChannelFunction(3, "Speed", "Speed", FunctionType.Standard, 0) { Scale = 1, RotUnit = "rpm", IsHex = true } },
                DigitalChannelFuntions = { new DigitalChannelFunction(2, "Enable") }
            };
            var config = new SampleConfig { Name = "Config", SampleMode = 2, SampleInteval = 4, TriggerPostion = 30 };
            config.AnalogConfig.Add(new ChannelConfig { Axis = 2, Is32Bit = true, Function = 3 });
            // Is32Bit is left false for the digital channel, so the load must give back false
            // there while the analog channel keeps true.
            config.DigitalConfig.Add(new ChannelConfig { Axis = 1, Function = 2 });
            var model = new DbModel { DriverInfo = info, SampleConfig = config };
            // -70000 lies outside the 16-bit range, so the round trip shows that samples keep
            // their full int value and sign.
            model.AnalogDatas[1] = new List<int> { 5, -70000, 12 };
            model.DigitalDatas[1] = new List<int> { 1, 0 };

            var path = Path.Combine(this.folder, "scope.lscsf");
            var writer = DbAdapterFactory.Create("lscsf");
            writer.Path = path;
            writer.LanguagePostfix = "_en";
            writer.Save(model);

            // The reader asks for the extension in capitals, so the factory is expected to match
            // it regardless of case.
            var reader = DbAdapterFactory.Create("LSCSF");
            reader.Path = path;
            // Only the reader gets a connection string, a template with one {0} slot.
            reader.ConnectString = "Data Source={0}";
            reader.LanguagePostfix = "_en";
            var loaded = reader.Load();

            var drive = loaded.DriverInfo;
            // Eleven scalar fields are compared as one array in matching order, so a failure shows
            // which position differs.
            Assert.Equal(new object[] { "Drive", info.Time, "V1", 10203, "COM3", 7, 2, 2, 1, 62.5, true },
                new object[] { drive.DriverName, drive.Time, drive.MainVersion, drive.FirmwareVersion, drive.SerialPort, drive.DriverSeries, drive.AxisCount, drive.SupportAnalogChannelCount, drive.SupportDigitalChannelCount, drive.SingleSamplingRate, drive.SupportPositionTrigger });
            Assert.Equal(info.AxisGroups, drive.AxisGroups);
            Assert.Equal("1 Source", string.Join(";", drive.TriggerSources.Select(s => s.Value + " " + s.Name)));
            Assert.Equal("0 None;1 Rising", string.Join(";", drive.TriggerModes.Select(m => m.Value + " " + m.Name)));
            var function = Assert.Single(drive.AnalogChannelFuntions);
            Assert.Equal("3 Speed 1 rpm True", string.Join(" ", function.Number, function.Name, function.Scale, function.RotUnit, function.IsHex));
            Assert.Equal("2 Enable", string.Join(" ", drive.DigitalChannelFuntions.Select(f => f.Number + " " + f.Name)));

            var loadedConfig = loaded.SampleConfig;
            Assert.Equal("Config 2 4 30", string.Join(" ", loadedConfig.Name, loadedConfig.SampleMode, loadedConfig.SampleInteval, loadedConfig.TriggerPostion));
            Assert.Equal("2 True 3", string.Join(" ", loadedConfig.AnalogConfig.Select(c => c.Axis + " " + c.Is32Bit + " " + c.Function)));
            Assert.Equal("1 False 2", string.Join(" ", loadedConfig.DigitalConfig.Select(c => c.Axis + " " + c.Is32Bit + " " + c.Function)));
            // The capture dictionaries must come back with the same keys and the same values in
            // order.
            Assert.Equal(model.AnalogDatas, loaded.AnalogDatas);
            Assert.Equal(model.DigitalDatas, loaded.DigitalDatas);

            // The names stand in the postfixed column; another language finds none.
            reader.LanguagePostfix = "_de";
            Assert.ThrowsAny<Exception>(() => reader.Load());
        }

        [Fact]
        public void UnknownExtensionOrForeignFileIsRefused()
        {
            // Only known extensions get an adapter; csv is refused with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => DbAdapterFactory.Create("csv"));

            var path = Path.Combine(this.folder, "notes.lscsf");
            // A text file with the right extension is still not a scope file; any exception type
            // is accepted, since the test fixes only that loading fails.
            File.WriteAllText(path, "not a scope file");
            var adapter = DbAdapterFactory.Create("lscsf");
            adapter.Path = path;
            Assert.ThrowsAny<Exception>(() => adapter.Load());
        }
    }
}
