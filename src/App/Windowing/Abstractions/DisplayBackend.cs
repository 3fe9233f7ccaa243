/*
 * Declares an abstract display and window service whose shared object comes from GetInstance.
 * Callers use it to query display modes, size, scale and color depth, to place, size and style
 * windows, to control the cursor and capture, and to process messages. Subclasses supply every
 * operation; the base class holds only the cached instance and two small enums.
 */
namespace App.Windowing.Abstractions
{
    using Engine.MathEx;
    using Engine.Utils;
    using App.Windowing.Geometry;
    using App.Windowing.Win32;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    internal abstract class DisplayBackend
    {
        /// <summary>
        /// Cached result of GetInstance; it stays null until the first call and is never reset by
        /// this class.
        /// </summary>
        private static DisplayBackend instance;

        /// <summary>
        /// Protected, so only subclasses can construct a backend.
        /// </summary>
        protected DisplayBackend()
        {
        }

        static DisplayBackend()
        {
        }

        public abstract void Initialize();
        public abstract List<VideoMode> GetVideoModes();
        public abstract void ClipCursor(Recti p0);
        public abstract bool TrySetVideoMode(VideoMode p0, bool p1);
        public abstract double GetScale();
        public abstract string[] GetDisplayNames();
        public abstract ShowMode GetShowMode(nint p0);
        /// <summary>
        /// Creates a Win32DisplayBackend on the first call and returns that same object on every
        /// later call; it does not call Initialize.
        /// </summary>
        public static DisplayBackend GetInstance()
        {
            if (instance == null)
            {
                instance = new Win32DisplayBackend();
            }
            return instance;
        }

        public abstract bool IsVisible(nint p0);
        public abstract void SetWindowSize(nint p0, Vec2i p1);
        public abstract void ReleaseCapture();
        public abstract void SetWindowIcon(nint p0, Icon p1, Icon p2);
        public abstract void SetShowMode(nint p0, ShowMode p1);
        public abstract int GetColorDepth();
        public abstract bool IsMaximized(nint p0);
        public abstract void Restore();
        public abstract void SetWindowTitle(nint p0, string p1);
        public abstract void SetTopMost(nint p0, bool p1);
        public abstract Vec2i GetWindowOrigin(nint p0);
        public abstract void SetBorderState(nint p0, BorderState p1);
        public abstract void SetCursorPosition(nint p0, Vec2i p1);
        public abstract Vec2i GetDisplaySize();
        public abstract Vec2i GetCursorPosition();
        public abstract void SetActiveWindow(nint p0);
        public abstract void Maximize();
        public abstract Recti GetWindowBounds(nint p0);
        public abstract nint GetParentWindow();
        public abstract void SetCaptureEnabled(bool p0);
        public abstract Recti GetClientBounds(nint p0);
        public abstract void Show();
        public abstract void SetOpacity(float p0);
        public abstract void SetWindowPosition(nint p0, Vec2i p1);
        public abstract void Hide();
        public abstract void ProcessMessages();

        /// <summary>
        /// Off is 0 and On is 1, so a default BorderState value is Off.
        /// </summary>
        public enum BorderState
        {
            Off,
            On
        }

        /// <summary>
        /// Hidden is 0, so a default ShowMode value is Hidden.
        /// </summary>
        public enum ShowMode
        {
            Hidden,
            Normal,
            Maximized
        }
    }
}
