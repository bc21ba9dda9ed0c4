/*
 * Stores a scope file as an SQLite database and reads it back. Save deletes any file at Path,
 * creates seven tables and inserts the drive description, the sample configuration and the points
 * of every channel, all in one transaction. Load reads the same tables in the same order, partly
 * by column position, to rebuild a DbModel. Both build their SQL through Execute, Insert and Query
 * on a connection from Open, so the CREATE TABLE column order in Save is what the positional reads
 * in Load depend on.
 */
using Microsoft.Data.Sqlite;
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MotionStudio.OscilloScope.DataBase
{
    /// <summary>
    /// The .lscsf scope file: an SQLite database holding the drive description, the sample
    /// configuration and one capture. Text columns end with LanguagePostfix.
    /// </summary>
    public class LscsfDbAdapter : IDbAdapter
    {
        // Kind column values: analog or digital in Function, ChannelConfig and Point; trigger
        // source or mode in TriggerItem.
        private const int Analog = 0;
        /// <summary>
        /// Reads treat these unevenly: in Function any Kind but Digital is taken as analog, in
        /// ChannelConfig and Point any Kind but Analog is taken as digital, and in TriggerItem any
        /// Kind but Source is taken as a mode.
        /// </summary>
        private const int Digital = 1;
        private const int Source = 0;
        private const int Mode = 1;

        /// <summary>
        /// Save deletes the file at this path before writing, and Open puts it in place of {0} in
        /// the connection string.
        /// </summary>
        public string Path { get; set; }

        public string Description
        {
            get { return "示波器数据文件"; }
        }

        public string Extension
        {
            // DbAdapterFactory matches this against a requested extension, ignoring case.
            get { return "lscsf"; }
        }

        /// <summary>
        /// Connection string with {0} standing for Path; "Data Source={0}" when empty.
        /// </summary>
        public string ConnectString { get; set; }

        /// <summary>
        /// Appended to the Name column of Function and TriggerItem; Save and Load build that column
        /// name the same way.
        /// </summary>
        public string LanguagePostfix { get; set; }

        private string NameColumn
        {
            // A postfix "En" gives the quoted identifier "NameEn"; a null or empty postfix gives
            // "Name".
            get { return "\"Name" + this.LanguagePostfix + "\""; }
        }

        /// <summary>
        /// Reads every table of the file at Path into a new DbModel; the connection is closed when
        /// done.
        /// </summary>
        public DbModel Load()
        {
            var model = new DbModel();
            using (var connection = this.Open())
            {
                var info = new DriverInfo();
                // Single throws unless Driver has exactly one row; the indexes below follow the
                // column order of CREATE TABLE Driver in Save.
                var row = Query(connection, "SELECT * FROM Driver").Single();
                info.DriverName = (string)row[0];
                // Save writes Time with the "o" format, and RoundtripKind keeps the UTC, local or
                // unspecified kind it was written with.
                info.Time = DateTime.Parse((string)row[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                info.MainVersion = (string)row[2];
                // Integer columns come back as Int64 and are narrowed here; a NULL column reads as
                // null from Query, which Convert turns into 0.
                info.FirmwareVersion = Convert.ToInt32(row[3]);
                info.HardwareVersion = Convert.ToInt32(row[4]);
                info.CoprocessorVersion = Convert.ToInt32(row[5]);
                info.CpldFpgaVersion = Convert.ToInt32(row[6]);
                info.SerialPort = (string)row[7];
                info.DriverSeries = Convert.ToInt32(row[8]);
                info.BusType = Convert.ToInt32(row[9]);
                info.DriverCode = Convert.ToInt32(row[10]);
                info.AxisCount = Convert.ToInt32(row[11]);
                info.SupportAnalogChannelCount = Convert.ToInt32(row[12]);
                info.SupportDigitalChannelCount = Convert.ToInt32(row[13]);
                info.SingleSamplingRate = Convert.ToDouble(row[14]);
                info.MaxFrameLength = Convert.ToInt32(row[15]);
                // Booleans are stored as integers, so any nonzero value reads as true and NULL as
                // false.
                info.SupportContinueSample = Convert.ToBoolean(row[16]);
                info.SupportChannelTrigger = Convert.ToBoolean(row[17]);
                info.SupportPositionTrigger = Convert.ToBoolean(row[18]);

                // Ordering by rowid returns the rows in the order Save inserted them.
                foreach (var group in Query(connection, "SELECT GroupIndex, Axis FROM AxisGroup ORDER BY rowid"))
                {
                    info.AxisGroups.Add(Tuple.Create(Convert.ToInt32(group[0]), Convert.ToInt32(group[1])));
                }

                foreach (var function in Query(connection, "SELECT Kind, Number, " + this.NameColumn + ", Type, GroupIndex, IsHex, Scale, RotUnit, LinUnit FROM Function ORDER BY rowid"))
                {
                    // Throws OverflowException when the stored number is outside 0 to 65535.
                    var number = Convert.ToUInt16(function[1]);
                    var name = (string)function[2];
                    // Digital functions keep only number and name; the other columns hold the
                    // fixed values Save writes for them.
                    if (Convert.ToInt32(function[0]) == Digital)
                    {
                        info.DigitalChannelFuntions.Add(new DigitalChannelFunction(number, name));
                        continue;
                    }

                    // A NULL unit column gives a null unit through "as string".
                    info.AnalogChannelFuntions.Add(new AnalogChannelFunction(number, name, name, (FunctionType)Convert.ToInt32(function[3]), Convert.ToInt32(function[4]))
                    {
                        IsHex = Convert.ToBoolean(function[5]),
                        Scale = Convert.ToInt32(function[6]),
                        RotUnit = function[7] as string,
                        LinUnit = function[8] as string
                    });
                }

                foreach (var item in Query(connection, "SELECT Kind, Value, " + this.NameColumn + " FROM TriggerItem ORDER BY rowid"))
                {
                    if (Convert.ToInt32(item[0]) == Source)
                    {
                        info.TriggerSources.Add(new TriggerSource(Convert.ToInt32(item[1]), (string)item[2]));
                    }
                    else
                    {
                        info.TriggerModes.Add(new TriggerMode(Convert.ToInt32(item[1]), (string)item[2]));
                    }
                }

                model.DriverInfo = info;

                var config = new SampleConfig();
                // Single throws unless SampleConfig has exactly one row; indexes follow CREATE
                // TABLE SampleConfig.
                row = Query(connection, "SELECT * FROM SampleConfig").Single();
                config.Name = (string)row[0];
                config.Description = (string)row[1];
                config.Remark = (string)row[2];
                config.DriverSeries = Convert.ToInt32(row[3]);
                config.BusType = Convert.ToInt32(row[4]);
                config.SampleMode = Convert.ToInt32(row[5]);
                config.SampleInteval = Convert.ToDouble(row[6]);
                config.TriggerSource = Convert.ToInt32(row[7]);
                config.TriggerCondition = Convert.ToInt32(row[8]);
                config.TriggerMode = Convert.ToInt32(row[9]);
                config.TriggerThreshold = Convert.ToInt32(row[10]);
                config.TriggerPostion = Convert.ToInt32(row[11]);

                foreach (var channel in Query(connection, "SELECT Kind, Axis, Is32Bit, Function FROM ChannelConfig ORDER BY rowid"))
                {
                    var item = new ChannelConfig { Axis = Convert.ToInt32(channel[1]), Is32Bit = Convert.ToBoolean(channel[2]), Function = Convert.ToInt32(channel[3]) };
                    (Convert.ToInt32(channel[0]) == Analog ? config.AnalogConfig : config.DigitalConfig).Add(item);
                }

                model.SampleConfig = config;

                // Sorting by Position restores each channel's points in the order InsertPoints
                // wrote them, so every list comes back in capture order.
                foreach (var point in Query(connection, "SELECT Kind, Channel, Value FROM Point ORDER BY Kind, Channel, Position"))
                {
                    var datas = Convert.ToInt32(point[0]) == Analog ? model.AnalogDatas : model.DigitalDatas;
                    var channel = Convert.ToInt32(point[1]);
                    // A channel gets a list on its first point, so a channel saved with no points
                    // is absent from the loaded dictionaries.
                    if (!datas.ContainsKey(channel))
                    {
                        datas[channel] = new List<int>();
                    }

                    datas[channel].Add(Convert.ToInt32(point[2]));
                }
            }

            return model;
        }

        /// <summary>
        /// Writes a new file in one transaction, replacing any file at Path.
        /// </summary>
        public void Save(DbModel db)
        {
            // The tables are created without IF NOT EXISTS, so writing into an existing file would
            // fail; deleting first lets Open create a new one. File.Delete does nothing when no
            // file is there.
            File.Delete(this.Path);
            // Disposing the transaction without Commit rolls it back, so a failure partway leaves
            // none of the tables or rows written.
            using (var connection = this.Open())
            using (var transaction = connection.BeginTransaction())
            {
                // The column order of each table here is the order Insert fills by position and
                // Load reads by index.
                Execute(connection, "CREATE TABLE Driver (DriverName TEXT, Time TEXT, MainVersion TEXT, FirmwareVersion INTEGER, HardwareVersion INTEGER, CoprocessorVersion INTEGER, CpldFpgaVersion INTEGER, SerialPort TEXT, DriverSeries INTEGER, BusType INTEGER, DriverCode INTEGER, AxisCount INTEGER, SupportAnalogChannelCount INTEGER, SupportDigitalChannelCount INTEGER, SingleSamplingRate REAL, MaxFrameLength INTEGER, SupportContinueSample INTEGER, SupportChannelTrigger INTEGER, SupportPositionTrigger INTEGER)");
                Execute(connection, "CREATE TABLE AxisGroup (GroupIndex INTEGER, Axis INTEGER)");
                Execute(connection, "CREATE TABLE Function (Kind INTEGER, Number INTEGER, " + this.NameColumn + " TEXT, Type INTEGER, GroupIndex INTEGER, IsHex INTEGER, Scale INTEGER, RotUnit TEXT, LinUnit TEXT)");
                Execute(connection, "CREATE TABLE TriggerItem (Kind INTEGER, Value INTEGER, " + this.NameColumn + " TEXT)");
                Execute(connection, "CREATE TABLE SampleConfig (Name TEXT, Description TEXT, Remark TEXT, DriverSeries INTEGER, BusType INTEGER, SampleMode INTEGER, SampleInteval REAL, TriggerSource INTEGER, TriggerCondition INTEGER, TriggerMode INTEGER, TriggerThreshold INTEGER, TriggerPostion INTEGER)");
                Execute(connection, "CREATE TABLE ChannelConfig (Kind INTEGER, Axis INTEGER, Is32Bit INTEGER, Function INTEGER)");
                Execute(connection, "CREATE TABLE Point (Kind INTEGER, Channel INTEGER, Position INTEGER, Value INTEGER)");

                var info = db.DriverInfo;
                // Values must be passed in the table's column order, one per column.
                Insert(connection, "Driver", info.DriverName, info.Time.ToString("o", CultureInfo.InvariantCulture), info.MainVersion, info.FirmwareVersion, info.HardwareVersion, info.CoprocessorVersion,
                    info.CpldFpgaVersion, info.SerialPort, info.DriverSeries, info.BusType, info.DriverCode, info.AxisCount, info.SupportAnalogChannelCount,
                    info.SupportDigitalChannelCount, info.SingleSamplingRate, info.MaxFrameLength, info.SupportContinueSample, info.SupportChannelTrigger, info.SupportPositionTrigger);
                foreach (var group in info.AxisGroups)
                {
                    Insert(connection, "AxisGroup", group.Item1, group.Item2);
                }

                foreach (var function in info.AnalogChannelFuntions)
                {
                    Insert(connection, "Function", Analog, function.Number, function.Name, (int)function.Type, function.GroupIndex, function.IsHex, function.Scale, function.RotUnit, function.LinUnit);
                }

                foreach (var function in info.DigitalChannelFuntions)
                {
                    // Digital functions have only number and name, so the remaining columns are
                    // filled with the Digital type, group 0, not hex, scale 0 and no units.
                    Insert(connection, "Function", Digital, function.Number, function.Name, (int)FunctionType.Digital, 0, false, 0, null, null);
                }

                foreach (var source in info.TriggerSources)
                {
                    Insert(connection, "TriggerItem", Source, source.Value, source.Name);
                }

                foreach (var mode in info.TriggerModes)
                {
                    Insert(connection, "TriggerItem", Mode, mode.Value, mode.Name);
                }

                var config = db.SampleConfig;
                Insert(connection, "SampleConfig", config.Name, config.Description, config.Remark, config.DriverSeries, config.BusType, config.SampleMode,
                    config.SampleInteval, config.TriggerSource, config.TriggerCondition, config.TriggerMode, config.TriggerThreshold, config.TriggerPostion);
                foreach (var channel in config.AnalogConfig)
                {
                    Insert(connection, "ChannelConfig", Analog, channel.Axis, channel.Is32Bit, channel.Function);
                }

                foreach (var channel in config.DigitalConfig)
                {
                    Insert(connection, "ChannelConfig", Digital, channel.Axis, channel.Is32Bit, channel.Function);
                }

                // Points go last; each point is one row, so a capture of 2 channels with 1000
                // points each writes 2000 rows.
                InsertPoints(connection, Analog, db.AnalogDatas);
                InsertPoints(connection, Digital, db.DigitalDatas);
                // Nothing written above becomes part of the file until this commit.
                transaction.Commit();
            }
        }

        private SqliteConnection Open()
        {
            // A ConnectString such as "Data Source={0};Cache=Shared" gets Path in place of {0};
            // without {0} Path is not used at all.
            var format = string.IsNullOrEmpty(this.ConnectString) ? "Data Source={0}" : this.ConnectString;
            var connection = new SqliteConnection(string.Format(format, this.Path));
            // The caller owns the open connection and must dispose it.
            connection.Open();
            return connection;
        }

        /// <summary>
        /// One command is built once and run per point with its parameters reset, rather than
        /// building SQL per row. Kind is fixed for the call, Channel is the dictionary key, and
        /// Position is the point's index in its list, which Load sorts by.
        /// </summary>
        private static void InsertPoints(SqliteConnection connection, int kind, Dictionary<int, List<int>> datas)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO Point VALUES ($0, $1, $2, $3)";
                var parameters = Enumerable.Range(0, 4).Select(i => command.Parameters.Add("$" + i, SqliteType.Integer)).ToArray();
                parameters[0].Value = kind;
                foreach (var channel in datas)
                {
                    parameters[1].Value = channel.Key;
                    for (int i = 0; i < channel.Value.Count; i++)
                    {
                        parameters[2].Value = i;
                        parameters[3].Value = channel.Value[i];
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one placeholder per value, so the values "a" and 3 give "INSERT INTO table VALUES
        /// ($0, $1)"; only the table name is put into the SQL text, every value is bound as a
        /// parameter.
        /// </summary>
        private static void Insert(SqliteConnection connection, string table, params object[] values)
        {
            Execute(connection, string.Format("INSERT INTO {0} VALUES ({1})", table, string.Join(", ", values.Select((v, i) => "$" + i))), values);
        }

        private static void Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    // A null value is bound as DBNull.Value so the column stores NULL, which Query
                    // turns back into null.
                    command.Parameters.AddWithValue("$" + i, values[i] ?? DBNull.Value);
                }

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads every row into memory as an object array in column order, with NULL turned into
        /// null so that casts give null and Convert gives 0 or false.
        /// </summary>
        private static List<object[]> Query(SqliteConnection connection, string sql)
        {
            var rows = new List<object[]>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                }
            }

            return rows;
        }
    }
}
