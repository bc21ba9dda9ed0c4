/*
 * Register access to a device with connection and online status: 16-bit and 32-bit single reads
 * and writes at a ushort address, block reads and writes through a byte buffer, and one call that
 * combines a block write and a block read, each aimed at an axis index defaulting to 0.
 */
namespace MotionStudio.OscilloScope.Common
{
    public interface IOscilloScopeClient
    {
        bool IsConnected { get; }
        bool IsOnline { get; }

        uint WriteAddressValue(ushort address, ushort value, int axisIndex = 0);
        ushort ReadAddressValue(ushort address, int axisIndex = 0);

        uint WriteAddressValue32Bit(ushort address, uint value, int axisIndex = 0);
        uint ReadAddressValue32Bit(ushort address, int axisIndex = 0);

        uint WriteDataBlock(ushort address, int addressCount, byte[] buffer, int axisIndex = 0);
        uint ReadDataBlock(ushort address, int addressCount, byte[] buffer, int axisIndex = 0);

        uint WriteAndReadDataBlock(ushort writeAddress, int writeAddressCount, byte[] writeBuffer, ushort readAddress, int readAddressCount, byte[] readBuffer, int axisIndex = 0);
    }
}
