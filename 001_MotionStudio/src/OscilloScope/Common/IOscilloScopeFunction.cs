/*
 * Scope control surface: setting analog and digital channels by function code and axis, the sample
 * interval and operation code, and trigger source, threshold and position, then reading triggered
 * and slow-roll sample data into caller buffers, with IsReady and per-axis driver status as
 * checks.
 */
namespace MotionStudio.OscilloScope.Common
{
    public interface IOscilloScopeFunction
    {
        bool IsReady { get; }
        void SetAnalogChannle(int channelIndex, ushort functionCode, bool is32Bit, int axisIndex);
        void SetDigitalChannle(int channelIndex, ushort functionCode, int axisIndex);
        void SetSampleInterval(int interval);
        void SetSampleOperation(ushort op);
        void SetTriggerSource(int source, int type, int mode, int axis);
        void SetTriggerThreshold(int value);
        void SetTriggerPosition(int value);
        int GetTriggerSampleBufferSize();
        int GetSampleInterval();
        ushort GetDriverStatus(int axis = 0);
        int ReadTriggerSampleData(int index, int size, byte[] buffer);
        int ReadSlowRollSampleAnalogData(int size, byte[] buffer);
        int ReadSlowRollSampleDigitalData();

        /// <summary>
        /// Fast-roll sampling pairs length and index setters with per-index length and data reads
        /// into a caller buffer.
        /// </summary>
        void SetFastRollSamlpeLength(int length);
        void SetFastRollSamlpeIndex(int index);
        int GetFastRollSampleLength(int index);
        int ReadFastRollSampleData(int index, int size, byte[] buffer);
    }
}
