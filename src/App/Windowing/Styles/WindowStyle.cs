namespace App.Windowing.Styles
{
    /// <summary>
    /// Style of a window in the native layout WindowInfo.
    /// </summary>
    internal struct WindowStyle
    {
    }
}
