namespace Layouts
{
	/// <summary>
	/// Field order is the binary layout: five uints, 20 bytes.
	/// </summary>
	internal struct PackedHeader
	{
		public uint Width;
		public uint Height;
		public uint Depth;
		public uint Stride;
		public uint Offset;
	}
}
