/*
 * Drives a device oscilloscope through IOscilloScopeFunction and hands decoded samples to an
 * IOscilloScopeHost. It first pushes channel, sample-interval and trigger settings to the device,
 * then starts a background capture loop picked by the selected sample mode. The single-frame and
 * high-precision runs hold a named system mutex for the whole run, and a Stop command is sent
 * after the capture work. Single-frame capture waits for a status bit, reads the trigger buffer in
 * chunks and delivers each channel's values at once. Slow roll polls one point per interval, and
 * high precision streams fixed-size frames from an indexed device buffer whose sizes and read
 * index InitPackageLength stores in fields beforehand.
 */
using MotionStudio.OscilloScope.Common;
using MotionStudio.OscilloScope.Model;
using MotionStudio.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/*
* Samplemode:
*  Single : Single sample
*  Continues : Continues sample
*  Giant Frame with low precision : the data is read from multiple-frame buffer based on the sampling rate
*  Giant Frame with high precision : The data is read from oldest to newest in multiple-frame buffer without losing data even if the sampling rate is high sometime.
*  
*  Each frame can be indexed. The key issue is to ensue no loss for the data whether there are new ones coming when the older are being read.
* 
*/
namespace MotionStudio.OscilloScope
{
    public class OscilloScopeInternal : IDisposable
    {

        /// <summary>
        /// Capabilities read in the constructor; MaxFrameLength, SupportContinueSample and
        /// SupportPositionTrigger are also read during each run.
        /// </summary>
        private readonly DriverInfo driverInfo;

        private IOscilloScopeFunction func;

        /// <summary>
        /// Series code compared in SingelSample, where series 0x5000 and 0x7000 force 0x10-word
        /// transfers.
        /// </summary>
        private int driverSeriesCode;

        private int supportAnalogChannelCount = 0;

        private int supportDigitalChannelCount = 0;

        /// <summary>
        /// Holds driverInfo.SingleSamplingRate; SingelSample multiplies it by the device interval
        /// count and the point count to size the trigger wait.
        /// </summary>
        private double singleFrameSampleInterval;

        /// <summary>
        /// Task of the current run; Sample starts nothing while it is unfinished, and Wait blocks
        /// on it. In single-frame and slow-roll modes it is the Stop continuation, so it completes
        /// only after Stop has been sent.
        /// </summary>
        private Task sampleTask = null;

        /// <summary>
        /// Name of the system-wide mutex held by single-frame and high-precision runs, so runs that
        /// share the name take turns.
        /// </summary>
        private string mutexName;

        /// <summary>
        /// Registers (two-byte words) per high-precision point: 2 per active 32-bit analog channel,
        /// 1 per active 16-bit one, plus 1 if any digital channel is active.
        /// </summary>
        private int m_iRegLengthPerPoint;

        /// <summary>
        /// Whole points that fit in one giant frame of at most MaxFrameLength registers.
        /// </summary>
        private int m_iPointCountPerGiantFrame;

        /// <summary>
        /// Registers read per giant frame: points times registers per point, so a frame never ends
        /// partway through a point.
        /// </summary>
        private int m_iRegLengthPerGiantFrame;

        /// <summary>
        /// Register index in the device's fast-roll buffer where the next unread frame starts;
        /// InitPackageLength resets it to 0 and the high-precision loop advances it one frame at a
        /// time.
        /// </summary>
        private uint m_uReadRegTotal = 0;

        private int m_iScopeFrameTotal = 0;

        /// <summary>
        /// Whether each decoded point carries a trailing digital word; Sample clears it, and
        /// SingelSample or InitPackageLength set it again when a digital channel has a nonzero
        /// function.
        /// </summary>
        private bool _enableDigitalChannel;

        /// <summary>
        /// Only driverInfo is checked for null; func is stored as given and used unchecked by
        /// IsReady and the sampling methods.
        /// </summary>
        public OscilloScopeInternal(DriverInfo driverInfo,IOscilloScopeFunction func)
        {
            if(driverInfo == null)
            {
                throw new ArgumentNullException("driverInfo");
            }

            this.driverInfo = driverInfo;
            this.func = func;
            supportAnalogChannelCount = driverInfo.SupportAnalogChannelCount;
            supportDigitalChannelCount = driverInfo.SupportDigitalChannelCount;

            singleFrameSampleInterval = driverInfo.SingleSamplingRate;
            driverSeriesCode = driverInfo.DriverCode;
        }

        public bool IsReady
        {
            get
            {
                return func.IsReady;
            }
        }
         
        public string MutexName
        {
            get
            {
                return mutexName;
            }
            set
            {
                mutexName = value;
            }
        }

        /// <summary>
        /// View indexes and axes are 1-based and are shifted to the 0-based values the device call
        /// takes.
        /// </summary>
        public void SetChannel(AnalogChannelViewModel channel)
        {
            SetChannle(channel.Index - 1,channel.SelectedChannelFunction.Number, channel.Is32Bit, channel.CurrentAxis - 1);
        }
        
        /// <summary>
        /// A channel index at or beyond the supported analog count is ignored without error.
        /// </summary>
        public void SetChannle(int channelIndex,ushort functionCode, bool is32Bit,int axisIndex)
        {
            if (channelIndex >= supportAnalogChannelCount)
            {
                return;
            }

            if (axisIndex < 0 && axisIndex >= supportAnalogChannelCount)
            {
                return;
            }


            func.SetAnalogChannle(channelIndex,functionCode, is32Bit, axisIndex);
        }

        public void SetChannel(DigitalChannelViewModel channel)
        {
            func.SetDigitalChannle(channel.Index - 1, channel.SelectedChannelFunction.Number, channel.CurrentAxis-1);
        }

        /// <summary>
        /// Converts the interval into a count of the driver's base sampling unit, e.g. 0.5 with
        /// SingleSamplingRate 62.5 gives 0.5*1000/62.5 = 8; Convert.ToUInt16 rounds to the nearest
        /// integer and throws OverflowException outside 0..65535.
        /// </summary>
        public void SetSampleInterval(double interval)
        {
            func.SetSampleInterval(Convert.ToUInt16(interval * 1000 / driverInfo.SingleSamplingRate));
        }

        /// <summary>
        /// Sends settings in a fixed order: analog and digital channels, sample interval, trigger
        /// source, threshold and, where the driver supports it, trigger position.
        /// </summary>
        public void DownloadSampleConfig(IList<AnalogChannelViewModel> analogChannels, IList<DigitalChannelViewModel> digitalChannels,
            TriggerViewModel trigger, SampleViewModel sample)
        {
            foreach (var item in analogChannels)
            {
                SetChannel(item);
            }

            foreach (var item in digitalChannels)
            {
                SetChannel(item);
            }

            _enableDigitalChannel = digitalChannels.Any(d => d.SelectedChannelFunction != null && d.SelectedChannelFunction.Number > 0);

            SetSampleInterval(sample.SelectedSampleRating);

            byte sourceType, source;
            // A source0 below the channel-trigger value gives source type 0 with source1
            // unchanged; otherwise source1 below 512 gives type 2, and 512 or more gives type 1
            // with 512 subtracted, e.g. 515 becomes type 1, source 3. The byte cast keeps only the
            // low eight bits.
            if (trigger.SelectedTriggerSource0.Value < TriggerViewModel.ChannelTriggerSource.Value)
            {
                sourceType = 0;
                source = (byte)trigger.SelectedTriggerSource1.Value;
            }
            else if(trigger.SelectedTriggerSource1.Value < 512)
            {
                sourceType = 2;
                source = (byte)trigger.SelectedTriggerSource1.Value;
            }
            else
            {
                sourceType = 1;
                source = (byte)(trigger.SelectedTriggerSource1.Value-512);
            }
            // The trigger mode is passed as is and source0 is passed reduced by one.
            func.SetTriggerSource(source, sourceType, trigger.SelectedTriggerMode.Value, trigger.SelectedTriggerSource0.Value - 1);
            func.SetTriggerThreshold(trigger.TriggerThreshold);
            if (driverInfo.SupportPositionTrigger)
            {
                func.SetTriggerPosition(trigger.Position);
            }

        }

        /// <summary>
        /// Sends the configuration on the calling thread, then starts the background work for the
        /// selected mode and returns without waiting for it. Nothing starts when the device is not
        /// ready.
        /// </summary>
        public void Sample(IOscilloScopeHost scopeHost, IList<AnalogChannelViewModel> analogChannels, IList<DigitalChannelViewModel> digitalChannels,
            TriggerViewModel trigger, SampleViewModel sample, IProgress<double> progress, CancellationToken cancellationToken)
        {
            if (!func.IsReady)
            {
                return;
            }

            // A new run is not started while an earlier sampling task has not completed.
            if (sampleTask != null && !sampleTask.IsCompleted)
            {
                return;
            }

            DownloadSampleConfig(analogChannels, digitalChannels, trigger, sample);

            // Cleared so the flag holds only what SingelSample or InitPackageLength recompute from
            // the channels for this run.
            _enableDigitalChannel = false;

            if (sample.SelectedSampleMode == SampleMode.SingleFrameWithHighPrecision)
            {
                // ContinueWith runs once the capture task ends in any state, including
                // cancellation, so Stop follows the last frame.
                sampleTask = Task.Factory.StartNew(() =>
                {
                    // The run waits until no other holder has the named mutex, owns it for the
                    // whole run and releases it however the run ends.
                    using (Mutex mutex = new Mutex(false, MutexName))
                    {
                        try
                        {
                            mutex.WaitOne();
                            // In continuous mode the Sample command and a single-frame capture
                            // repeat until Continuous or IsContinuousEnable turns false or
                            // cancellation is requested.
                            do
                            {
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    return;
                                }

                                //上位机等待20ms给驱动器将数据读到缓存
                                Thread.Sleep(20);
                                func.SetSampleOperation(ScopeCmd.Sample);   //started
                                SingelSample(analogChannels, digitalChannels, sample, trigger, scopeHost, progress, cancellationToken);
                            } while (sample.Continuous && sample.IsContinuousEnable);
                        }
                        catch (Exception e)
                        {
                            // Failures are shown to the host as a warning, so the task itself
                            // completes normally.
                            scopeHost.ShowWarning(e.Message);
                        }
                        finally
                        {
                            mutex.ReleaseMutex();
                        }
                    }
                }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Current).ContinueWith(t =>
                {
                    func.SetSampleOperation(ScopeCmd.Stop);
                });
            }

            if (sample.SelectedSampleMode == SampleMode.MultipleFrameWithLowPrecision)
            {
                // Slow roll runs without the named mutex.
                sampleTask = Task.Factory.StartNew(() =>
                {
                    MutilSample(analogChannels, digitalChannels, sample,  scopeHost, cancellationToken);
                }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Current).ContinueWith(t =>
                {
                    func.SetSampleOperation(ScopeCmd.Stop);
                });
            }

            if (sample.SelectedSampleMode == SampleMode.MultipleFrameWithHighPrecision)
            {
                // InitPackageLength runs before FastRoll so the frame length and a zero read index
                // are on the device when streaming starts; when no channel is active it returns 0
                // and nothing is started.
                if (this.InitPackageLength(analogChannels, digitalChannels) < 1)
                {
                    return;
                }

                //Start sample
                func.SetSampleOperation(ScopeCmd.FastRoll);

                sampleTask = Task.Factory.StartNew(() =>
                {
                    using (Mutex mutex = new Mutex(false, MutexName))
                    {
                        try
                        {
                            mutex.WaitOne();
                            HighPercisionScopeMutilSample(analogChannels, digitalChannels, sample, scopeHost, cancellationToken);
                        }
                        catch (BufferIsFullException e)
                        {
                            // A buffer overflow ends the run with a warning; other errors are
                            // traced as well as shown.
                            scopeHost.ShowWarning(e.Message);
                        }
                        catch(Exception ex)
                        {
                            System.Diagnostics.Trace.TraceError(ex.ToString());
                            scopeHost.ShowWarning(ex.Message);
                        }
                        finally
                        {
                            // Stop is sent here, after the mutex is released, instead of in a
                            // continuation.
                            mutex.ReleaseMutex();
                            func.SetSampleOperation(ScopeCmd.Stop);
                        }
                    }
                }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Current);
            }
        }

        public void Dispose()
        {

        }

        #region Single sample

        /// <summary>
        /// Captures one triggered frame: sizes a point, waits for status bit 0, reads the trigger
        /// buffer in chunks, decodes every point and hands both channel maps to the host in one
        /// AddPoints call. It indexes the view-model lists by the supported channel counts, so they
        /// must hold at least that many entries.
        /// </summary>
        private void SingelSample(IList<AnalogChannelViewModel> analogChannels, IList<DigitalChannelViewModel> digitalChannels,
            SampleViewModel sample, TriggerViewModel trigger, IOscilloScopeHost scopeHost, IProgress<double> progress, CancellationToken cancellationToken)
        {
            int totalChannels = supportAnalogChannelCount + supportDigitalChannelCount;

            // Function numbers of analog channels at 0..A-1 followed by digital channels at
            // A..A+D-1, where A and D are the supported counts.
            var channelFunctionArray = new int[totalChannels];

            var channelBitArray = new bool[supportAnalogChannelCount];

            // Decoded values keyed by each view model's Index, analog and digital kept in separate
            // maps.
            var channelDataArray = new Dictionary<int, List<int>>();
            var channelDigitalDataArray = new Dictionary<int, List<int>>();

            for (int i = 0; i < supportAnalogChannelCount; i++)
            {
                channelFunctionArray[i] = analogChannels[i].SelectedChannelFunction.Number;
                channelBitArray[i] = analogChannels[i].Is32Bit;
                channelDataArray[analogChannels[i].Index] = new List<int>(521);
            }

            for (int i = supportAnalogChannelCount; i < totalChannels; i++)
            {
                channelFunctionArray[i] = digitalChannels[i - supportAnalogChannelCount].SelectedChannelFunction.Number;
                channelDigitalDataArray[digitalChannels[i - supportAnalogChannelCount].Index] = new List<int>(512);
            }


            //回读的模拟数据大小
            int readRegLen = 0;
            // Bytes per point: 4 for each active 32-bit analog channel, 2 for each active 16-bit
            // one, and 2 once for all digital channels together; e.g. one 32-bit and one 16-bit
            // channel plus digital gives 8.
            for (int i = 0; i < supportAnalogChannelCount; i++)
            {
                if (channelFunctionArray[i] > 0)
                {
                    readRegLen += channelBitArray[i] ? 2 * 2 : 1 * 2;
                }
            }

            //回读的数字数据大小
            for (int i = 0; i < supportDigitalChannelCount; i++)
            {
                if (digitalChannels[i].SelectedChannelFunction.Number != 0)
                {
                    readRegLen += 1 * 2;
                    _enableDigitalChannel = true;
                    break;
                }
            }

            // With no active channel there is nothing to read, so the run ends before waiting for
            // a trigger.
            if (readRegLen == 0)
            {
                return;
            }

            
            //每一块字节数(即读采样信息区7100->71BE the size of buffer)
            int dataBlock = func.GetTriggerSampleBufferSize();

            //寄存器数
            int pointCount = dataBlock / readRegLen;
            // Only whole points are read: a 1024-byte buffer with 8-byte points gives pointCount
            // 128 and buffWordsCnt 128*8/2 = 512 words, and a remainder smaller than a point is
            // dropped.
            int buffWordsCnt = pointCount * readRegLen / 2;

            //读每个寄存器之间的时间间隔
            int rate = func.GetSampleInterval();

            //一包数据读完的时间
            int waitTime = (int)(this.singleFrameSampleInterval * rate / 1000 * pointCount + 3000);

            // Trigger source in bits 0-7 and trigger mode in bits 8-15, as a short. QueryState
            // only tests whether it is positive, which picks an unbounded wait over the timed one.
            // The timed waitTime is in milliseconds, e.g. rate 62.5, interval 2 and 128 points
            // give 16 + 3000 = 3016.
            var command = (short)((trigger.SelectedTriggerSource1.Value & 0xFF) | ((trigger.SelectedTriggerMode.Value & 0xFF) << 8));
            //wait
            if (!this.QueryState(1, waitTime, command, cancellationToken))
            {
                // No trigger within the wait, or cancellation, ends this frame without delivering
                // points.
                return;
            }

            int transferLen;
            // Chunk size in words: MaxFrameLength raised to at least 0x40 when continuous sampling
            // is supported, else 0x40, and 0x10 for series 0x5000 and 0x7000 in any case.
            if (driverInfo.SupportContinueSample)
            {
                transferLen = driverInfo.MaxFrameLength;
                transferLen = transferLen < 0x40 ? 0x40 : transferLen;
            }
            else
            {
                transferLen = 0x40;
            }

            if (0x5000 == driverSeriesCode || 0x7000 == driverSeriesCode)
            {
                transferLen = 0x10;
            }
             

            int loopRead = 0;
            // Ceiling division: 500 words in 64-word chunks need 8 reads, the last one for 500 -
            // 7*64 = 52 words.
            if (buffWordsCnt % transferLen > 0)
            {
                loopRead = buffWordsCnt / transferLen + 1;
            }
            else
            {
                loopRead = buffWordsCnt / transferLen;
            }


            var buffer = new byte[dataBlock];
            var readBackBuffer = new byte[0x1000];
            var readBackLen = 0U;
            var toRead = 0;
            int addr = 0;

            //first:read 
            for (int j = 0; j < loopRead; j++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                if (!func.IsReady)
                {
                    return;
                }
                if ((j + 1) * transferLen <= buffWordsCnt)
                {
                    toRead = transferLen;
                }
                else
                {
                    toRead = buffWordsCnt - j * transferLen;
                }

                readBackLen = (uint)func.ReadTriggerSampleData(addr, toRead, readBackBuffer);
                // A chunk is copied only when exactly toRead*2 bytes came back; otherwise its
                // bytes stay zero, while addr still advances so later chunks land at their own
                // offsets.
                if (readBackLen == (toRead * 2))
                {
                    Array.Copy(readBackBuffer, 0, buffer, 2 * addr, readBackLen);
                }

                // Progress rises from 1/loopRead to 1.0, one step per chunk.
                progress.Report((j + 1) / (double)loopRead);

                addr += toRead;
                Thread.Sleep(10);
            }//end for

            // The segment acts as a read cursor: each decoded value moves its offset forward by
            // the bytes it used.
            ArraySegment<byte> seg = new ArraySegment<byte>(buffer);
            for (int nn = 0; nn < pointCount; nn++)
            {
                int value;
                for (int m = 0; m < supportAnalogChannelCount; m++)
                {
                    if (channelFunctionArray[m] <= 0)
                    {
                        continue;
                    }

                    if (channelBitArray[m])
                    {
                        // 32-bit values are big-endian, e.g. bytes 00 00 01 02 give 258.
                        value = seg.Array[seg.Offset + 0] << 24 |
                            seg.Array[seg.Offset + 1] << 16 |
                            seg.Array[seg.Offset + 2] << 8 |
                            seg.Array[seg.Offset + 3];
                        seg = new ArraySegment<byte>(seg.Array, seg.Offset + 4, seg.Array.Length - seg.Offset - 4);
                    }
                    else
                    {
                        // 16-bit values are big-endian and sign-extended by the short cast, e.g.
                        // FF FE gives -2.
                        value = (short)(seg.Array[seg.Offset + 0] << 8 | seg.Array[seg.Offset + 1]);
                        seg = new ArraySegment<byte>(seg.Array, seg.Offset + 2, seg.Array.Length - seg.Offset - 2);
                    }


                    channelDataArray[analogChannels[m].Index].Add(value);
                }

                if (_enableDigitalChannel)
                {
                    // The digital word is unsigned; bit i belongs to the i-th supported digital
                    // channel, counting inactive ones, since i also advances on skipped channels.
                    value = seg.Array[seg.Offset + 0] << 8 | seg.Array[seg.Offset + 1];
                    seg = new ArraySegment<byte>(seg.Array, seg.Offset + 2, seg.Array.Length - seg.Offset - 2);

                    int i = 0;
                    for (int m = supportAnalogChannelCount; m < totalChannels; m++, i++)
                    {
                        if (channelFunctionArray[m] <= 0)
                        {
                            continue;
                        }

                        channelDigitalDataArray[digitalChannels[m - supportAnalogChannelCount].Index].Add((value >> i) & 0x01);
                    }
                }
            }

            // Points reach the host only after the whole frame is decoded; cancellation or an
            // unready device returns earlier and adds nothing.
            scopeHost.AddPoints(channelDataArray, channelDigitalDataArray);
        }

        /// <summary>
        /// Polls status register 0 every 200 ms until all bits of askState are set, returning true,
        /// or until cancellation, returning false. A positive triggerSource keeps polling with no
        /// time limit; otherwise it gives up after waitTime milliseconds measured with
        /// Environment.TickCount.
        /// </summary>
        private bool QueryState(short askState, int waitTime, short triggerSource, CancellationToken cancellationToken)
        {
            var pass = false;
            int startTime = Environment.TickCount;
            while ((Environment.TickCount - startTime) < waitTime || (triggerSource > 0))
            {
                if ((func.GetDriverStatus(0) & askState) == askState)
                {
                    pass = true;
                    break;
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                Thread.Sleep(200);
            }

            return pass;
        }

        #endregion //Single sample

        #region Slow roll mutil sample

        /// <summary>
        /// Slow roll: each pass reads one analog point and one digital word and sends values to the
        /// host one by one, sleeping SelectedSampleRating milliseconds between passes. It stops
        /// when the device is not ready, on cancellation, or when a read returns the wrong length.
        /// </summary>
        private void MutilSample(
            IList<AnalogChannelViewModel> analogChannels, IList<DigitalChannelViewModel> digitalChannels,
            SampleViewModel sample, IOscilloScopeHost scopeHost, CancellationToken cancellationToken)
        {
            int countOfAnalogChannels = supportAnalogChannelCount, countOfDigitalChannels = supportDigitalChannelCount;

            // Each supported analog channel takes a fixed 4-byte slot whatever its width or
            // function, e.g. 4 channels need 16 bytes, requested as 8 words.
            int countOfAnalogBytes = countOfAnalogChannels * 2 * 2;       //sizeof(int)*countOfChannels;

            var analogChannelIs32Bit = new bool[countOfAnalogChannels];
            for (int i = 0; i < countOfAnalogChannels; i++)
            {
                analogChannelIs32Bit[i] = analogChannels[i].Is32Bit;
            }

            // With no supported analog channel there is nothing to read.
            if (countOfAnalogBytes == 0 || countOfAnalogChannels == 0)
            {
                return;
            }

            var analogChannelFunc = new ushort[countOfAnalogChannels];
            for (int i = 0; i < countOfAnalogChannels; i++)
            {
                analogChannelFunc[i] = analogChannels[i].SelectedChannelFunction.Number;
            }

            var digitalChannelFunc = new ushort[countOfDigitalChannels];
            for (int i = 0; i < countOfDigitalChannels; i++)
            {
                digitalChannelFunc[i] = digitalChannels[i].SelectedChannelFunction.Number;
            }

            var buffer = new byte[0xFF];

            int eachBufferWords = countOfAnalogBytes / 2;
            while (func.IsReady)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                int retLen = func.ReadSlowRollSampleAnalogData(eachBufferWords, buffer);
                ArraySegment<byte> seg = new ArraySegment<byte>(buffer);

                if (retLen != countOfAnalogBytes)
                {
                    break;
                }

                int value;
                for (int i = 0; i < countOfAnalogChannels; i++)
                {
                    if (analogChannelIs32Bit[i])
                    {
                        value = seg.Array[seg.Offset + 0] << 24 |
                            seg.Array[seg.Offset + 1] << 16 |
                            seg.Array[seg.Offset + 2] << 8 |
                            seg.Array[seg.Offset + 3];
                    }
                    else
                    {
                        // A 16-bit channel uses the last two bytes of its slot, sign-extended by
                        // the short cast.
                        value = (short)(seg.Array[seg.Offset + 2] << 8 | seg.Array[seg.Offset + 3]);
                    }

                    // Inactive channels are still decoded but not sent to the host.
                    if (analogChannelFunc[i] > 0)
                    {
                        scopeHost.AddPoint(analogChannels[i].Index, value, true);
                    }

                    // The cursor always advances one full slot, keeping later channels aligned.
                    seg = new ArraySegment<byte>(seg.Array, seg.Offset + 4, seg.Array.Length - seg.Offset - 4);
                }

                Thread.Sleep((int)sample.SelectedSampleRating);

                // The digital word comes from a separate call after the sleep; bit i belongs to
                // digital channel i.
                if (countOfDigitalChannels != 0)
                {
                    value = func.ReadSlowRollSampleDigitalData();

                    for (int i = 0; i < countOfDigitalChannels; i++)
                    {
                        if (digitalChannelFunc[i] > 0)
                        {
                            scopeHost.AddPoint(digitalChannels[i].Index, ((value >> i) & 0x01), false);
                        }
                    }
                }
            }

        }

        #endregion //Slow roll mutil sample  

        #region High Precision mutil sample
        /// <summary>
        /// Computes high-precision point and frame sizes, sends the frame length, and resets the
        /// local and device read index to 0. Returns registers per point, or 0 when no channel is
        /// active. Example: MaxFrameLength 64 and 3 registers per point give 21 points and a
        /// 63-register frame.
        /// </summary>
        private int InitPackageLength(IList<AnalogChannelViewModel> analogChannels, IList<DigitalChannelViewModel> digitalChannels)
        {
            m_iRegLengthPerPoint = 0;
            int iLen = 0;
            for (int i = 0; i < supportAnalogChannelCount; i++)
            {
                if (analogChannels[i].SelectedChannelFunction.Number != 0)
                {
                    if (analogChannels[i].Is32Bit)
                    {
                        iLen += 2;
                    }
                    else
                    {
                        iLen += 1;
                    }
                }
            }

            for (int i = 0; i < digitalChannels.Count; i++)
            {
                if (digitalChannels[i].SelectedChannelFunction.Number != 0)
                {
                    iLen += 1;
                    _enableDigitalChannel = true;
                    break;
                }
            }

            m_iRegLengthPerPoint = iLen;
            if (m_iRegLengthPerPoint == 0)
            {
                return 0;
            }

            int transferLen = driverInfo.MaxFrameLength;
            m_iPointCountPerGiantFrame = transferLen / m_iRegLengthPerPoint;
            m_iRegLengthPerGiantFrame = (m_iPointCountPerGiantFrame * m_iRegLengthPerPoint);

            func.SetFastRollSamlpeLength((ushort)m_iRegLengthPerGiantFrame);

            m_uReadRegTotal = 0;
            //更新采样寄存器的索引值为0(刷新数据区索引值)
            func.SetFastRollSamlpeIndex(0);

            return m_iRegLengthPerPoint;
        }

        /// <summary>
        /// The caller treats the result as the count of registers available from the given index.
        /// </summary>
        private int GetValidateDataRegCount(uint uDataPointIndex)
        {
            return func.GetFastRollSampleLength((int)uDataPointIndex);
        }

        /// <summary>
        /// Returns the count of registers placed in buffer; the caller accepts only a full frame.
        /// </summary>
        private int ReadValidateData(uint uDataPointIndex, int iDataRegCount, byte[] buffer)
        {
            return func.ReadFastRollSampleData((int)uDataPointIndex, iDataRegCount, buffer);
        }

        /// <summary>
        /// 采样数据包含多个64字节组成的数据包。为了保证数据的连续性，每次只有读满一个64字节的数据包之后才能去读下一个64字节数据包。
        /// 下位机累积多个数据包，然后一起上传给上位机。
        /// </summary>
        /// <param name="analogChannels"></param>
        /// <param name="digitalChannels"></param>
        /// <param name="sample"></param>
        /// <param name="scopeHost"></param>
        /// <param name="cancellationToken"></param>
        private void HighPercisionScopeMutilSample(
            IList<AnalogChannelViewModel> analogChannels, IList<DigitalChannelViewModel> digitalChannels,
            SampleViewModel sample, IOscilloScopeHost scopeHost, CancellationToken cancellationToken)
        {
            // Alternates between polling and draining. It polls until at least one full frame is
            // ready, then reads frames back-to-back from m_uReadRegTotal until a read comes back
            // short, and returns to polling.
            int totalChannels = supportAnalogChannelCount + supportDigitalChannelCount;

            //一大帧含有的寄存器个数
            int countOfGiantFrameRegs = m_iRegLengthPerGiantFrame;

            int eachGiantFrameBytes = countOfGiantFrameRegs * 2;

            m_iScopeFrameTotal = m_iRegLengthPerGiantFrame / m_iRegLengthPerPoint;

            var channelFunctionArray = new int[totalChannels];
            var analogChannelIs32Bit = new bool[supportAnalogChannelCount];

            for (int i = 0; i < supportAnalogChannelCount; i++)
            {
                channelFunctionArray[i] = analogChannels[i].SelectedChannelFunction.Number;
                analogChannelIs32Bit[i] = analogChannels[i].Is32Bit;
            }

            for (int i = supportAnalogChannelCount; i < totalChannels; i++)
            {
                channelFunctionArray[i] = digitalChannels[i - supportAnalogChannelCount].SelectedChannelFunction.Number;
            }

            int afterWaitTimes = 0;
            var buffer = new byte[eachGiantFrameBytes];
            int dataRegCount;

            // The polling interval is the sample rating in milliseconds, raised to at least 10.
            int readInterval = (int)sample.SelectedSampleRating;
            if (readInterval < 10)
            {
                readInterval = 10;
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                if (!func.IsReady)
                {
                    return;
                }

                // More than 10 empty polls with no drain in between end the capture, about 110 ms
                // of silence at a 10 ms interval. Partial counts between 0 and a frame neither add
                // to nor reset the counter.
                if (afterWaitTimes > 10)
                {
                    //Sample completed
                    scopeHost.StopSample();
                    return;
                }

                dataRegCount = GetValidateDataRegCount(m_uReadRegTotal);

                System.Diagnostics.Trace.TraceInformation("Reg Count:{0}", dataRegCount);

                // A count of 0xFFFF means the driver buffer has overflowed.
                if (dataRegCount == 0xFFFF)
                {   //读取失败
                    System.Diagnostics.Trace.TraceError("Buffer is full : {0}.", dataRegCount);
                    throw new BufferIsFullException("缓冲区已满，请减少采样通道或增加采样间隔");
                }

                if (dataRegCount == 0)
                {
                    afterWaitTimes++;
                }

                // Nothing is read until a whole frame is available, so no frame is split across
                // reads.
                if (dataRegCount < countOfGiantFrameRegs)
                {
                    Thread.Sleep(readInterval);
                    continue;
                }

                while (!cancellationToken.IsCancellationRequested)
                {
                    // Entering the drain loop clears the empty-poll count.
                    afterWaitTimes = 0;
                    Thread.Sleep(1);

                    int readRegCount = ReadValidateData(m_uReadRegTotal, countOfGiantFrameRegs, buffer);
                    System.Diagnostics.Trace.TraceInformation("Reg Index:{0}", m_uReadRegTotal);
                    System.Diagnostics.Trace.TraceInformation("Reg Count Return :{0}", readRegCount);
                    ArraySegment<byte> recvSegment = new ArraySegment<byte>(buffer);

                    // A short read leaves the index unchanged, so the same frame is requested
                    // again after the next poll.
                    if (countOfGiantFrameRegs != readRegCount)
                    {
                        break;
                    }

                    int value;
                    // Each frame holds m_iPointCountPerGiantFrame points in the layout
                    // SingelSample decodes, but values go to the host one at a time.
                    for (int nn = 0; nn < m_iPointCountPerGiantFrame; nn++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            break;

                        for (int m = 0; m < supportAnalogChannelCount; m++)
                        {
                            if (channelFunctionArray[m] <= 0)
                            {
                                continue;
                            }

                            if (analogChannelIs32Bit[m])
                            {
                                value = recvSegment.Array[recvSegment.Offset + 0] << 24 |
                                    recvSegment.Array[recvSegment.Offset + 1] << 16 |
                                    recvSegment.Array[recvSegment.Offset + 2] << 8 |
                                    recvSegment.Array[recvSegment.Offset + 3];
                                recvSegment = new ArraySegment<byte>(recvSegment.Array, recvSegment.Offset + 4, recvSegment.Array.Length - recvSegment.Offset - 4);
                            }
                            else
                            {
                                value = (short)(recvSegment.Array[recvSegment.Offset + 0] << 8 | recvSegment.Array[recvSegment.Offset + 1]);
                                recvSegment = new ArraySegment<byte>(recvSegment.Array, recvSegment.Offset + 2, recvSegment.Array.Length - recvSegment.Offset - 2);
                            }

                            scopeHost.AddPoint(analogChannels[m].Index, value, true);
                        }

                        if (_enableDigitalChannel)
                        {
                            value = recvSegment.Array[recvSegment.Offset + 0] << 8 | recvSegment.Array[recvSegment.Offset + 1];
                            recvSegment = new ArraySegment<byte>(recvSegment.Array, recvSegment.Offset + 2, recvSegment.Array.Length - recvSegment.Offset - 2);

                            int i = 0;
                            for (int m = supportAnalogChannelCount; m < totalChannels; m++, i++)
                            {
                                if (channelFunctionArray[m] <= 0)
                                {
                                    continue;
                                }

                                scopeHost.AddPoint(digitalChannels[m - supportAnalogChannelCount].Index, ((value >> i) & 0x01), false);
                            }
                        }
                    }

                    // The index moves on by one frame only after that frame has been decoded.
                    m_uReadRegTotal += (uint)countOfGiantFrameRegs;
                }
            }

        }

        #endregion //High Precision mutil sample  

        /// <summary>
        /// Blocks up to delay milliseconds for the current run and does nothing when no run was
        /// ever started.
        /// </summary>
        public void Wait(int delay)
        {
            this.sampleTask?.Wait(delay);
        }

    }
}
