/*
 * Turns a node's Extension string into a BitmapImage from the DirectoryBrowser assembly's Img
 * resources. It tests fixed extension lists and single values in order and falls back to
 * default.png.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DirectoryBrowser
{
    public class ExtensionImageConvert : IValueConverter
    {
        #region IValueConverter 成员
        /// <summary>
        /// Matching is exact and case-sensitive: ".JPG" is listed, but ".PNG" or ".Txt" fall
        /// through to the default icon.
        /// </summary>
        private static string[] ImageArray = new string[] { ".jpg", ".bmp", ".png", ".bmp", ".JPG", ".jpeg" };
        private static string[] TxtArray = new string[] { ".txt", ".xml", ".log",".emxml" };

        private static string[] RarArray = new string[] { ".zip", ".rar", ".7z" };

        public object Convert(object value, Type targetType,
         object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is cast to string, so a non-string value throws InvalidCastException,
            // while null matches nothing and gets the default icon. Each call creates a new
            // BitmapImage.
            if ("root"==(string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/mycomputer.png",UriKind.Relative));
            if (ImageArray.Contains((string)value))
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/picture.png", UriKind.Relative));
            if (TxtArray.Contains((string)value))
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/txt.png", UriKind.Relative));
            if (RarArray.Contains((string)value))
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/rar.png", UriKind.Relative));
            if ("dir" == (string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/folder.png", UriKind.Relative));
            if (".doc" == (string)value || ".docx" == (string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/word.png", UriKind.Relative));
            if (".xlsx" == (string)value )
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/excel.png", UriKind.Relative));
            if (".dll" == (string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/dll.png", UriKind.Relative));
            if (".dump" == (string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/dump.png", UriKind.Relative));
            if (".chm" == (string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/chm.png", UriKind.Relative));
            if (".sol" == (string)value)
                return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/VM.png", UriKind.Relative));

            return new BitmapImage(new Uri("/DirectoryBrowser;component/Img/default.png", UriKind.Relative));
        }

        #endregion 

        #region ConvertBack 成员

        /// <summary>
        /// Conversion works one way only; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
