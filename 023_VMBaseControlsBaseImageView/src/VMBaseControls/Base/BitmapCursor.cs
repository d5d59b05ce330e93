/*
 * Wraps the icon handle that GDI+ makes from a bitmap in a SafeHandle and hands it to WPF as a
 * Cursor, so the handle is freed with DestroyIcon when the cursor's handle is released.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace VMBaseControls.Base
{
    class BitmapCursor : SafeHandle
    {
        [DllImport("user32", EntryPoint = "DestroyIcon")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// -1 marks no icon, and ReleaseHandle resets the handle to it after destroying the icon.
        /// </summary>
        public override bool IsInvalid => handle == new IntPtr(-1);

        public static Cursor CreateBmpCursor(Bitmap cursorBitmap)
        {
            var bmpCursor = new BitmapCursor(cursorBitmap);
            return CursorInteropHelper.Create(bmpCursor);
        }

        protected BitmapCursor(Bitmap cursorBitmap) : base(new IntPtr(-1), true)
        {
            handle = cursorBitmap.GetHicon();
        }

        protected override bool ReleaseHandle()
        {
            var result = DestroyIcon(handle);
            handle = new IntPtr(-1);
            return result;
        }
    }
}
