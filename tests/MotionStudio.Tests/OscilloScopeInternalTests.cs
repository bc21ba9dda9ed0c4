using MotionStudio.OscilloScope;
using MotionStudio.OscilloScope.Common;
using MotionStudio.OscilloScope.Model;
using System.Collections.Generic;
using Xunit;

namespace MotionStudio.Tests
{
    public class OscilloScopeInternalTests
    {
        [Fact]
        public void IntervalIsSentInBasePeriods()
        {
            var drive = new RecordingFunction();
            var scope = new OscilloScopeInternal(new DriverInfo { SingleSamplingRate = 62.5 }, drive);

            scope.SetSampleInterval(1);

            Assert.Equal(new[] { "interval 16" }, drive.Calls);
        }

        [Fact]
        public void ChannelPastTheSupportedCountIsNotSent()
        {
            var drive = new RecordingFunction();
            var scope = new OscilloScopeInternal(new DriverInfo { SupportAnalogChannelCount = 2 }, drive);

            scope.SetChannle(1, 0x41, true, 0);
            scope.SetChannle(2, 0x41, true, 0);

            Assert.Equal(new[] { "analog 1 65 True 0" }, drive.Calls);
        }

        /// <summary>
        /// Records what the scope sends to the drive.
        /// </summary>
        private class RecordingFunction : IOscilloScopeFunction
        {
            public List<string> Calls { get; } = new List<string>();

            public bool IsReady => true;

            public void SetAnalogChannle(int channelIndex, ushort functionCode, bool is32Bit, int axisIndex) => this.Calls.Add(string.Join(" ", "analog", channelIndex, functionCode, is32Bit, axisIndex));

            public void SetDigitalChannle(int channelIndex, ushort functionCode, int axisIndex) => this.Calls.Add(string.Join(" ", "digital", channelIndex, functionCode, axisIndex));

            public void SetSampleInterval(int interval) => this.Calls.Add("interval " + interval);

            public void SetSampleOperation(ushort op) => this.Calls.Add("operation " + op);

            public void SetTriggerSource(int source, int type, int mode, int axis) => this.Calls.Add("trigger");

            public void SetTriggerThreshold(int value) => this.Calls.Add("threshold");

            public void SetTriggerPosition(int value) => this.Calls.Add("position");

            public int GetTriggerSampleBufferSize() => 0;

            public int GetSampleInterval() => 0;

            public ushort GetDriverStatus(int axis = 0) => 0;

            public int ReadTriggerSampleData(int index, int size, byte[] buffer) => 0;

            public int ReadSlowRollSampleAnalogData(int size, byte[] buffer) => 0;

            public int ReadSlowRollSampleDigitalData() => 0;

            public void SetFastRollSamlpeLength(int length) => this.Calls.Add("length");

            public void SetFastRollSamlpeIndex(int index) => this.Calls.Add("index");

            public int GetFastRollSampleLength(int index) => 0;

            public int ReadFastRollSampleData(int index, int size, byte[] buffer) => 0;
        }
    }
}
