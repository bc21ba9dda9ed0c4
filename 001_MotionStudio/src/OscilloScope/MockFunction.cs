/*
 * Stands in for the drive link when there is no drive. IsReady is always false, so the host's
 * download and sampling paths stop before they reach any other member here. Every setter is empty,
 * and every read returns 0 without touching the buffer it is given.
 */
using MotionStudio.OscilloScope.Common;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// The offline viewer's drive link: there is no drive, so it is never ready, setters do
    /// nothing and reads return 0.
    /// </summary>
    public class MockFunction : IOscilloScopeFunction
    {
        public bool IsReady
        {
            // OscilloScopeHost checks this before downloading a configuration and in StartSample,
            // so while it is false both of those do nothing.
            get { return false; }
        }

        public void SetAnalogChannle(int channelIndex, ushort functionCode, bool is32Bit, int axisIndex)
        {
        }

        public void SetDigitalChannle(int channelIndex, ushort functionCode, int axisIndex)
        {
        }

        public void SetSampleInterval(int interval)
        {
        }

        public void SetSampleOperation(ushort op)
        {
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

        /// <summary>
        /// A trigger buffer of size 0 leaves a caller with nothing to read.
        /// </summary>
        public int GetTriggerSampleBufferSize()
        {
            return 0;
        }

        public int GetSampleInterval()
        {
            return 0;
        }

        public ushort GetDriverStatus(int axis = 0)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 and writes nothing into buffer, so a caller that loops on the returned count
        /// gets no data.
        /// </summary>
        public int ReadTriggerSampleData(int index, int size, byte[] buffer)
        {
            return 0;
        }

        public int ReadSlowRollSampleAnalogData(int size, byte[] buffer)
        {
            return 0;
        }

        public int ReadSlowRollSampleDigitalData()
        {
            return 0;
        }

        public void SetFastRollSamlpeLength(int length)
        {
        }

        public void SetFastRollSamlpeIndex(int index)
        {
        }

        public int GetFastRollSampleLength(int index)
        {
            return 0;
        }

        /// <summary>
        /// Like the other reads, it reports 0 and leaves buffer as it was.
        /// </summary>
        public int ReadFastRollSampleData(int index, int size, byte[] buffer)
        {
            return 0;
        }
    }
}
