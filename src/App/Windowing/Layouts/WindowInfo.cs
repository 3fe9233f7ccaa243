/*
 * Plain window descriptor struct with default sequential layout, so its fields sit in memory in
 * declaration order and reordering them changes the layout.
 */
namespace App.Windowing.Layouts
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    internal struct WindowInfo
    {
        public uint Width;
        public App.Windowing.Styles.WindowStyle Style;
        public uint X;
        public uint Y;
        public uint Handle;
        public NameBuffer Name;
        public uint Height;
        public uint Extent;
        public ushort Depth;
        public ushort Scale;
        public ushort Dpi;
        public ushort Palette;
        public uint Stamp;
        public ushort Index;
        public ushort Reserved;

        /// <summary>
        /// Occupies 520 bytes, room for 260 chars; only Letter is named, so later chars need
        /// pointer access.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size=520), UnsafeValueType]
        public struct NameBuffer
        {
            public char Letter;
        }
    }
}
