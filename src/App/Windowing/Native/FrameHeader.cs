/*
 * Groups five unsigned 32-bit fields; a default instance is all zeros.
 */
namespace App.Windowing.Native
{
    internal struct FrameHeader
    {
        public uint Left;
        public uint Top;
        public uint Right;
        public uint Bottom;
        public uint Flags;
    }
}
