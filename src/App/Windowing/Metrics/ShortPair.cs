/*
 * Holds two unsigned 16-bit values; a default instance has both zero.
 */
namespace App.Windowing.Metrics
{
    internal struct ShortPair
    {
        public ushort Major;
        public ushort Minor;
    }
}
