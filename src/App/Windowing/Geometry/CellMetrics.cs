/*
 * Plain data record of an id, two byte fields and four signed 16-bit measurements.
 */
namespace App.Windowing.Geometry
{
    internal struct CellMetrics
    {
        public ushort Id;
        public byte Red;
        public byte Green;
        public short Ascent;
        public short Descent;
        public short Advance;
        public short Bearing;
    }
}
