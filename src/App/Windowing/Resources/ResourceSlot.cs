/*
 * Pairs a ResourceHandle with an unsigned 32-bit Id, in declaration order.
 */
namespace App.Windowing.Resources
{
    internal struct ResourceSlot
    {
        public App.Windowing.Handles.ResourceHandle Handle;
        public uint Id;
    }
}
