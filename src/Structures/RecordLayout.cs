using System.Runtime.InteropServices;

namespace Structures
{
	/// <summary>
	/// Struct fields stay in declared order, so reordering changes the layout.
	/// </summary>
	internal struct RecordLayout
	{
		public uint Width;

		public Registry.Token Owner;

		public uint Depth;
		public uint Flags;
		public uint Offset;

		public FixedBuffer Buffer;

		public uint Checksum;
		public uint Version;
		public ushort Major;
		public ushort Minor;
		public ushort Build;
		public ushort Revision;
		public uint Timestamp;
		public ushort Kind;
		public ushort Status;

		/// <summary>
		/// Size pads this to 520 bytes, room for 260 two-byte chars.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size=520)]
		[System.Runtime.CompilerServices.UnsafeValueType()]
		public struct FixedBuffer
		{
			public char Data;
		}
	}
}
