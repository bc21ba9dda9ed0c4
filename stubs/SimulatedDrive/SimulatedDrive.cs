// Stand-in for the servo drive that the host program reaches through IOscilloScopeFunction. No
// drive is attached here: every point is computed from the channel setup and a sample count that
// runs with the clock at the set interval (a waveform per analog function number, a bit pattern
// per digital one).
using MotionStudio.OscilloScope;
using MotionStudio.OscilloScope.Common;
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SimulatedDrive
{
    /// <summary>
    /// A simulated two-axis drive with four analog and four digital scope channels. It serves the
    /// trigger buffer with its status bit, slow-roll reads and fast-roll frames.
    /// </summary>
    public class SimulatedDrive : IOscilloScopeFunction
    {
        /// <summary>
        /// Base sampling period in µs.
        /// </summary>
        public const double BasePeriod = 62.5;

        private const int AnalogCount = 4;
        private const int DigitalCount = 4;
        private const int TriggerBufferBytes = 0x2000;

        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly ushort[] analogFunctions = new ushort[AnalogCount];
        private readonly bool[] analogIs32Bit = new bool[AnalogCount];
        private readonly int[] analogAxes = new int[AnalogCount];
        private readonly ushort[] digitalFunctions = new ushort[DigitalCount];
        private int interval = 16;
        private byte[] triggerBuffer = new byte[0];
        private double triggerReadyAt;
        private long fastRollStart;
        private int fastRollFrameLength;

        /// <summary>
        /// Points a fast-roll run delivers before it ends.
        /// </summary>
        public int FastRollPoints { get; set; } = 5000;

        public bool IsReady
        {
            get { return true; }
        }

        /// <summary>
        /// The description of this drive, as the host program hands it to the scope.
        /// </summary>
        public static DriverInfo CreateDriverInfo()
        {
            var info = new DriverInfo
            {
                DriverName = "Simulated drive",
                Time = DateTime.Now,
                MainVersion = "1.0",
                FirmwareVersion = 10203,
                HardwareVersion = 2,
                CoprocessorVersion = 12,
                CpldFpgaVersion = 123,
                SerialPort = "SIM",
                AxisCount = 2,
                SupportAnalogChannelCount = AnalogCount,
                SupportDigitalChannelCount = DigitalCount,
                SingleSamplingRate = BasePeriod,
                MaxFrameLength = 0x40,
                SupportContinueSample = true,
                SupportChannelTrigger = true,
                SupportPositionTrigger = true,
                AxisGroups = { Tuple.Create(0, 0), Tuple.Create(0, 1) },
                TriggerModes = { new TriggerMode(0, MotionStudio.Resource.StringResource.EmptyText) }
            };
            var sources = MotionStudio.Resource.StringResource.TriggerSources;
            info.TriggerSources.AddRange(sources.Select((name, i) => new TriggerSource(i, name)));
            var edges = MotionStudio.Resource.StringResource.TriggerEdges;
            info.TriggerModes.AddRange(edges.Select((name, i) => new TriggerMode(i + 1, name)));
            info.AnalogChannelFuntions.AddRange(new[]
            {
                new AnalogChannelFunction(0, "无", "无", FunctionType.Standard, 0),
                new AnalogChannelFunction(0x03, "速度反馈", "速度反馈", FunctionType.Standard, 0) { RotUnit = "rpm", LinUnit = "mm/s" },
                new AnalogChannelFunction(0x05, "位置反馈", "位置反馈", FunctionType.Standard, 0) { RotUnit = "p", LinUnit = "p" },
                new AnalogChannelFunction(0x41, "电流反馈", "电流反馈", FunctionType.Standard, 0) { RotUnit = "A", LinUnit = "A", Scale = 2 },
                new AnalogChannelFunction(0x49, "速度指令", "速度指令", FunctionType.Standard, 0) { RotUnit = "rpm", LinUnit = "mm/s" },
                new AnalogChannelFunction(0x80, "母线电压", "母线电压", FunctionType.Standard, 0) { RotUnit = "V", LinUnit = "V", Scale = 1 },
                new AnalogChannelFunction(0x81, "转矩指令", "转矩指令", FunctionType.Standard, 0) { RotUnit = "%", LinUnit = "%" },
                new AnalogChannelFunction(0x90, "状态字", "状态字", FunctionType.Standard, 0) { IsHex = true }
            });
            info.DigitalChannelFuntions.AddRange(new[]
            {
                new DigitalChannelFunction(0, "无"),
                new DigitalChannelFunction(1, "使能"),
                new DigitalChannelFunction(2, "报警"),
                new DigitalChannelFunction(3, "到位"),
                new DigitalChannelFunction(4, "零速")
            });
            return info;
        }

        public void SetAnalogChannle(int channelIndex, ushort functionCode, bool is32Bit, int axisIndex)
        {
            this.analogFunctions[channelIndex] = functionCode;
            this.analogIs32Bit[channelIndex] = is32Bit;
            this.analogAxes[channelIndex] = axisIndex;
        }

        public void SetDigitalChannle(int channelIndex, ushort functionCode, int axisIndex)
        {
            this.digitalFunctions[channelIndex] = functionCode;
        }

        /// <summary>
        /// Interval in base periods.
        /// </summary>
        public void SetSampleInterval(int interval)
        {
            this.interval = Math.Max(interval, 1);
        }

        /// <summary>
        /// Sample fills the trigger buffer, which is ready once its points have been sampled;
        /// FastRoll starts a run of FastRollPoints points.
        /// </summary>
        public void SetSampleOperation(ushort op)
        {
            if (op == ScopeCmd.Sample)
            {
                long start = this.SampleCount;
                int points = TriggerBufferBytes / Math.Max(this.PointBytes, 1);
                this.triggerBuffer = Enumerable.Range(0, points).SelectMany(p => this.GetPoint(start + p)).ToArray();
                this.triggerReadyAt = this.clock.Elapsed.TotalMilliseconds + (points * this.IntervalMs);
            }
            else if (op == ScopeCmd.FastRoll)
            {
                this.fastRollStart = this.SampleCount;
            }
        }

        public void SetTriggerSource(int source, int type, int mode, int axis)
        {
        }

        public void SetTriggerThreshold(int value)
        {
        }

        public void SetTriggerPosition(int value)
        {
        }

        public int GetTriggerSampleBufferSize()
        {
            return TriggerBufferBytes;
        }

        public int GetSampleInterval()
        {
            return this.interval;
        }

        /// <summary>
        /// Bit 0: the trigger buffer is full.
        /// </summary>
        public ushort GetDriverStatus(int axis = 0)
        {
            return (ushort)(this.clock.Elapsed.TotalMilliseconds >= this.triggerReadyAt ? 1 : 0);
        }

        /// <summary>
        /// Copies size words from word index of the trigger buffer; returns the bytes copied.
        /// </summary>
        public int ReadTriggerSampleData(int index, int size, byte[] buffer)
        {
            int bytes = Math.Max(Math.Min(size * 2, this.triggerBuffer.Length - (index * 2)), 0);
            Array.Copy(this.triggerBuffer, index * 2, buffer, 0, bytes);
            return bytes;
        }

        /// <summary>
        /// The newest value of every analog channel, each in a 4-byte slot (a 16-bit value in its
        /// low two bytes); returns the bytes written.
        /// </summary>
        public int ReadSlowRollSampleAnalogData(int size, byte[] buffer)
        {
            long n = this.SampleCount;
            for (int i = 0; i < AnalogCount; i++)
            {
                int value = this.GetAnalogValue(i, n);
                var bytes = BigEndian(this.analogIs32Bit[i] ? value : (short)value, 4);
                Array.Copy(bytes, 0, buffer, i * 4, 4);
            }

            return AnalogCount * 4;
        }

        /// <summary>
        /// The newest bits of the digital channels, bit i for channel i.
        /// </summary>
        public int ReadSlowRollSampleDigitalData()
        {
            return this.GetDigitalWord(this.SampleCount);
        }

        /// <summary>
        /// Registers of one fast-roll frame.
        /// </summary>
        public void SetFastRollSamlpeLength(int length)
        {
            this.fastRollFrameLength = length;
        }

        public void SetFastRollSamlpeIndex(int index)
        {
        }

        /// <summary>
        /// Registers sampled from the register index on. The run ends after FastRollPoints points,
        /// cut to whole frames, since the scope reads whole frames only.
        /// </summary>
        public int GetFastRollSampleLength(int index)
        {
            int pointWords = Math.Max(this.PointBytes / 2, 1);
            int framePoints = Math.Max(this.fastRollFrameLength / pointWords, 1);
            long points = Math.Min(this.SampleCount - this.fastRollStart, this.FastRollPoints / framePoints * framePoints);
            return (int)Math.Max((points * pointWords) - index, 0);
        }

        /// <summary>
        /// Copies size registers from the register index on; returns the registers copied.
        /// </summary>
        public int ReadFastRollSampleData(int index, int size, byte[] buffer)
        {
            int pointWords = Math.Max(this.PointBytes / 2, 1);
            if (size > this.GetFastRollSampleLength(index) || index % pointWords != 0)
            {
                return 0;
            }

            long first = this.fastRollStart + (index / pointWords);
            var bytes = Enumerable.Range(0, size / pointWords).SelectMany(p => this.GetPoint(first + p)).ToArray();
            Array.Copy(bytes, buffer, bytes.Length);
            return bytes.Length / 2;
        }

        private double IntervalMs
        {
            get { return this.interval * BasePeriod / 1000; }
        }

        /// <summary>
        /// Samples taken since the drive started, at the current interval.
        /// </summary>
        private long SampleCount
        {
            get { return (long)(this.clock.Elapsed.TotalMilliseconds / this.IntervalMs); }
        }

        /// <summary>
        /// Bytes of one point: each sampled analog channel, then one word for the digital ones.
        /// </summary>
        private int PointBytes
        {
            get
            {
                int bytes = Enumerable.Range(0, AnalogCount).Where(i => this.analogFunctions[i] > 0).Sum(i => this.analogIs32Bit[i] ? 4 : 2);
                return bytes + (this.digitalFunctions.Any(f => f > 0) ? 2 : 0);
            }
        }

        /// <summary>
        /// Point n as the drive packs it: big-endian values of the sampled analog channels, then
        /// the digital word.
        /// </summary>
        private IEnumerable<byte> GetPoint(long n)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < AnalogCount; i++)
            {
                if (this.analogFunctions[i] > 0)
                {
                    bytes.AddRange(BigEndian(this.GetAnalogValue(i, n), this.analogIs32Bit[i] ? 4 : 2));
                }
            }

            if (this.digitalFunctions.Any(f => f > 0))
            {
                bytes.AddRange(BigEndian(this.GetDigitalWord(n), 2));
            }

            return bytes;
        }

        /// <summary>
        /// Sample n of an analog channel: a sine, triangle or square wave whose shape, amplitude
        /// and period follow the function number, shifted by a quarter period per axis.
        /// </summary>
        private int GetAnalogValue(int channel, long n)
        {
            int function = this.analogFunctions[channel];
            if (function == 0)
            {
                return 0;
            }

            int amplitude = 1000 * (1 + (function % 5));
            int period = 100 + (20 * (function % 7));
            double phase = (((n + (this.analogAxes[channel] * period / 4)) % period) + period) % period / (double)period;
            switch (function % 3)
            {
                case 0:
                    return (int)(amplitude * Math.Sin(2 * Math.PI * phase));
                case 1:
                    return (int)(amplitude * (phase < 0.5 ? (4 * phase) - 1 : 3 - (4 * phase)));
                default:
                    return phase < 0.5 ? amplitude : -amplitude;
            }
        }

        /// <summary>
        /// Sample n of the digital channels: channel i shows bit i, which toggles every
        /// 20 + 5 x function samples.
        /// </summary>
        private int GetDigitalWord(long n)
        {
            int word = 0;
            for (int i = 0; i < DigitalCount; i++)
            {
                int function = this.digitalFunctions[i];
                if (function > 0 && (n / (20 + (5 * function))) % 2 == 1)
                {
                    word |= 1 << i;
                }
            }

            return word;
        }

        private static byte[] BigEndian(int value, int length)
        {
            return BitConverter.GetBytes(value).Take(length).Reverse().ToArray();
        }
    }
}
