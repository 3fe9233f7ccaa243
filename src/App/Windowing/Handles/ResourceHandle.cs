namespace App.Windowing.Handles
{
    /// <summary>
    /// Handle of a resource in the native layout ResourceSlot.
    /// </summary>
    internal struct ResourceHandle
    {
    }
}
