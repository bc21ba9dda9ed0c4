/*
 * Drives the internal oscilloscope against a fake drive that logs each command as a short string,
 * then checks that log. Two tests check how single settings are converted or filtered before they
 * reach the drive. Two more start a run while the test thread holds the scope's named mutex. They
 * show that the run waits for the mutex and that a second run started meanwhile sends nothing.
 */
using MotionStudio.OscilloScope;
using MotionStudio.OscilloScope.Common;
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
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

            // With SingleSamplingRate at 62.5, an interval of 1 is expected to reach the drive as
            // 16, which is 1000 / 62.5.
            scope.SetSampleInterval(1);

            Assert.Equal(new[] { "interval 16" }, drive.Calls);
        }

        [Fact]
        public void ChannelPastTheSupportedCountIsNotSent()
        {
            var drive = new RecordingFunction();
            var scope = new OscilloScopeInternal(new DriverInfo { SupportAnalogChannelCount = 2 }, drive);

            // With two supported analog channels, index 1 is sent and index 2 is dropped, so valid
            // indexes lie below the count; the code 0x41 shows up as 65 in the log.
            scope.SetChannle(1, 0x41, true, 0);
            scope.SetChannle(2, 0x41, true, 0);

            Assert.Equal(new[] { "analog 1 65 True 0" }, drive.Calls);
        }

        [Fact]
        public void RunWaitsWhileAnotherHolderHasTheDriveMutex()
        {
            var drive = new RecordingFunction();
            var host = new RecordingHost();
            var scope = NewScope(drive);

            // The test thread takes the named mutex first. A mutex belongs to the thread that took
            // it, so it is released on this same thread, inside the using, before disposal.
            using (var other = new Mutex(true, scope.MutexName))
            {
                Sample(scope, host);
                scope.Wait(200);
                // After a 200 wait the run must still be blocked, so the start operation has not
                // reached the drive yet.
                Assert.DoesNotContain("operation 1", drive.Calls);
                other.ReleaseMutex();
            }

            scope.Wait(5000);
            Assert.Contains("operation 1", drive.Calls);
            // Once the mutex is released, the run sends operation 1 and the host receives no
            // warning.
            Assert.Empty(host.Warnings);
        }

        [Fact]
        public void SecondSampleSendsNothingWhileTheFirstRuns()
        {
            var drive = new RecordingFunction();
            var scope = NewScope(drive);

            using (var other = new Mutex(true, scope.MutexName))
            {
                Sample(scope, new RecordingHost());
                Sample(scope, new RecordingHost());
                other.ReleaseMutex();
            }

            scope.Wait(5000);
            // Exactly one trigger command is logged, so only the first run configured the drive.
            Assert.Single(drive.Calls, "trigger");
        }

        private static OscilloScopeInternal NewScope(RecordingFunction drive)
        {
            // Named mutexes are visible across the whole machine, so each scope gets a unique name
            // to keep tests and running applications from blocking one another.
            return new OscilloScopeInternal(new DriverInfo { SingleSamplingRate = 62.5 }, drive) { MutexName = "MotionStudio.Tests." + Guid.NewGuid().ToString("N") };
        }

        /// <summary>
        /// A single-frame run with no channel, on axis 1's trigger.
        /// </summary>
        private static void Sample(OscilloScopeInternal scope, IOscilloScopeHost host)
        {
            // The parent has one axis and empty analog and digital collections, which are also
            // passed as the channels to sample; progress goes to a Progress nobody listens to, and
            // the run cannot be cancelled.
            var parent = new MainViewModel { Info = new DriverInfo { AxisCount = 1 }, AnalogChannels = new ObservableCollection<AnalogChannelViewModel>(), DigitalChannels = new ObservableCollection<DigitalChannelViewModel>() };
            var trigger = new TriggerViewModel(parent, 1, new[] { new TriggerSource(1, "Source") }, new[] { new TriggerMode(0, "None") }, false, false);
            scope.Sample(host, parent.AnalogChannels, parent.DigitalChannels, trigger, new SampleViewModel(), new Progress<double>(), CancellationToken.None);
        }

        private class RecordingHost : IOscilloScopeHost
        {
            /// <summary>
            /// Keeps every message passed to ShowWarning so a test can assert that none came.
            /// </summary>
            public List<string> Warnings { get; } = new List<string>();

            public IntPtr ParentWindow { get; set; }

            public DriverInfo DriverInfo { get; set; }

            public void AddPoint(int index, int value, bool isAnalog) { }

            public void AddPoints(Dictionary<int, List<int>> analogDatas, Dictionary<int, List<int>> digitalDatas) { }

            public void ShowWarning(string message) => this.Warnings.Add(message);

            public void StartSample() { }

            public void StopSample() { }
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

            /// <summary>
            /// Trigger, threshold and position calls are logged without their arguments, so tests
            /// can only count them.
            /// </summary>
            public void SetTriggerSource(int source, int type, int mode, int axis) => this.Calls.Add("trigger");

            public void SetTriggerThreshold(int value) => this.Calls.Add("threshold");

            public void SetTriggerPosition(int value) => this.Calls.Add("position");

            /// <summary>
            /// Every getter and read returns 0, so the fake never supplies status, buffer sizes or
            /// sample data.
            /// </summary>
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
