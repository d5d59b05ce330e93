/*
 * Turns a relative image path from a binding into a WPF image. Convert appends the string to the
 * application base directory and passes it to GetSource. GetSource loads the file with
 * System.Drawing, gets a GDI bitmap handle, wraps that handle as a BitmapSource, frees the handle
 * and returns a WriteableBitmap built from the frozen result. Any load failure shows the exception
 * text in a message box and yields null. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrivaVel;

namespace Apps.XmlUI
{
    public class BitmapImageConverter : IValueConverter
    {
        /// <summary>
        /// Releases the GDI bitmap handle that GetHbitmap allocates, which the managed Bitmap does
        /// not own.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);
        public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            // A value that is not a string throws here, outside the catch in GetSource.
            return GetSource(System.AppDomain.CurrentDomain.BaseDirectory + (string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// System.Drawing.Bitmap转BitmapSource
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private ImageSource GetSource(string fileName)
        {
            try
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(fileName);
                var hBitmap = bitmap.GetHbitmap();
                BitmapSource retval;
                try
                {
                    retval = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // This sits in finally so the handle is freed even when the WPF conversion
                    // throws.
                    DeleteObject(hBitmap);
                }
                retval.Freeze();
                var wbp = new WriteableBitmap(retval);
                bitmap.Dispose();
                return wbp;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return null;
            }
        }
    }
}
