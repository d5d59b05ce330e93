/*
 * Reads Windows shell icons for file types. The registry under HKEY_CLASSES_ROOT maps an extension
 * to a program ID and that ID's DefaultIcon entry, ExtractIconExW pulls the icon from the named
 * file, and GetIconByExtension turns the result into a WPF BitmapSource. GetDefaultIcon supplies
 * the first icon of shell32.dll when a type has no entry, and CreateFileIcon adds .exe handling
 * and that fallback on top. ImageToByte and ByteToImage convert System.Drawing images to and from
 * BMP bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DirectoryBrowser
{
    #region 文件相关方法

    /// <summary>
    /// 文件相关方法
    /// </summary>
    public class GetSystemIcon
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct HICON__
        {
            //object中获取文件或类型的ICON中用HICON类型，所以反转中要创建一个类型替代
            public int unused;
        }

        /// <summary>
        /// 获得文件,文件夹,硬盘等对象的指定大小图标.
        /// </summary>
        /// <param name="lpszFile">物理路径</param>
        /// <param name="nIconIndex">图标索引</param>
        /// <param name="phiconLarge">大图标句柄</param>
        /// <param name="phiconSmall">小图标句柄</param>  
        /// <param name="nIcons">获取的该物理路径中的图标的个数</param>
        [DllImport("shell32.dll")]
        public static extern uint ExtractIconExW([In, MarshalAs(UnmanagedType.LPWStr)]string lpszFile, int nIconIndex, ref IntPtr phiconLarge, ref IntPtr phiconSmall, uint nIcons);

        /// <summary>
        /// Frees the GDI bitmap that GetHbitmap creates in GetIconByExtension.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Releases icon handles from ExtractIconExW once GetExtsIconAndDescription has cloned
        /// them.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>  
        /// get bitmapSource for epecail extension  
        /// </summary>  
        /// <param name="extension"></param>  
        public static ImageSource GetIconByExtension(string extension)
        {
            System.Drawing.Icon largeIcon = null;
            System.Drawing.Icon smallIcon = null;
            string description = "";
            // Outputs bind in the order the callee declares them, largeIcon first. So the variable
            // named smallIcon here receives the large icon, and that is the one converted below.
            GetExtsIconAndDescription(extension, out smallIcon, out largeIcon, out description);
            System.Drawing.Icon icon = smallIcon;
            // Null when the extension has no registry entry, its program ID key is missing, or no
            // icon could be extracted.
            if (icon == null) { return null; }
            // GetHbitmap allocates a GDI bitmap that the caller must free; it is deleted once the
            // BitmapSource has been created from it.
            IntPtr hBitmap = icon.ToBitmap().GetHbitmap();
            BitmapSource bitmapSrc = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            return bitmapSrc;
        }

        /// <summary>  
        /// 根据扩展名获取图标及文件类型  
        /// </summary>  
        /// <param name="ext">扩展名,如 .doc,.rar等</param>  
        /// <param name="largeIcon">返回的大图标,32*32</param>  
        /// <param name="smallIcon">返回的小图标,16*16</param>  
        /// <param name="description">该扩展名的文件类型</param>  
        public static void GetExtsIconAndDescription(string ext, out System.Drawing.Icon largeIcon, out System.Drawing.Icon smallIcon, out string description)
        {
            // Outputs start as null and empty, so every early return leaves them set.
            largeIcon = smallIcon = null;
            description = "";
            //在HKEY_CLASSES_ROOT下，找到扩展名ext对应的注册表项  
            Microsoft.Win32.RegistryKey rKeyExt = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            if (rKeyExt == null)
            {
                //没有该扩展名的信息  
                return;
            }

            //本地化类型名(如：word文档,excel工作表),有的没有MUIVerb项名称 
            string value = (string)rKeyExt.GetValue(null);
            // An extension key without a default value gets the generic shell32 icon and an empty
            // description.
            if (value == null )
            {
                //此类型没有指定类型名(如rar,7z文件)获取通用资源管理器图标和描述  
                GetDefaultIcon(out largeIcon, out smallIcon);
                return;
            }
            //软件名(类型名),如：word, excel  
            Microsoft.Win32.RegistryKey rKeyMUI = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(value);
            // If the program ID key is missing, both icons stay null and the description stays
            // empty.
            if (rKeyMUI != null)
            {
                //本地化类型(如：Microsoft Word 文档,Microsoft Excel 工作表),有的文件可能没有本地化信息  
                description = (string)rKeyMUI.GetValue(null);

                //文件默认打开方式的图标路径  
                Microsoft.Win32.RegistryKey rkeyIcon = rKeyMUI.OpenSubKey("DefaultIcon");
                if (rkeyIcon != null && rkeyIcon.GetValue(null) != null)
                {
                    //值("R:\softwares\software_normal_files\64-amd-intel\microsoft_office_2010 zh-cn.iso, 1")  
                    string[] Info = ((string)rkeyIcon.GetValue(null)).Split(',');
                    int IconIndex = 0;
                    if (Info.Length > 1) int.TryParse(Info[1], out IconIndex);
                    IntPtr lIcon = new IntPtr(); IntPtr sIcon = new IntPtr();
                    //获取该文件里指定索引的大小图标  
                    uint iVal = GetSystemIcon.ExtractIconExW(Info[0].Trim('\"'), IconIndex, ref lIcon, ref sIcon, 1);
                    // Each handle is cloned into a new Icon before the native handle is destroyed.
                    if (lIcon.ToInt32() > 0) { largeIcon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(lIcon).Clone(); DestroyIcon(lIcon); }
                    if (sIcon.ToInt32() > 0) { smallIcon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(sIcon).Clone(); DestroyIcon(sIcon); }
                }

            }
        }
        /// <summary>  
        /// 获取资源管理器中的图标和类型  
        /// </summary>  
        public static void GetDefaultIcon(out System.Drawing.Icon largeIcon, out System.Drawing.Icon smallIcon)
        {
            largeIcon = smallIcon = null;
            IntPtr lIcon = new IntPtr(); IntPtr sIcon = new IntPtr();
            //获取文件资源管理器里的图标  
            uint iVal = GetSystemIcon.ExtractIconExW(System.IO.Path.Combine(Environment.SystemDirectory, "shell32.dll"), 0, ref lIcon, ref sIcon, 1);
            // This uses icon index 0 of shell32.dll in the system directory. Here the handles are
            // wrapped with FromHandle directly, without the clone and destroy steps of
            // GetExtsIconAndDescription.
            if (lIcon.ToInt32() > 0) largeIcon = System.Drawing.Icon.FromHandle(lIcon);
            if (sIcon.ToInt32() > 0) smallIcon = System.Drawing.Icon.FromHandle(sIcon);
        }

        /// <summary>  
        /// 根据扩展名获取图标,不存在该类型则返回文件资源管理器的图标,返回图标大小为32*32  
        /// </summary>  
        /// <param name="FileType">文件扩展名(如：.txt,.doc,.rar)</param>  
        /// <param name="large">返回的图标</param>  
        /// <param name="small">返回的图标</param>  
        public static void CreateFileIcon(string fileType, out System.Drawing.Icon large, out System.Drawing.Icon small)
        {
            // fileType must not be null; blank or whitespace-only input goes straight to the
            // default icon.
            if (fileType.Trim() == "")
            {
                GetDefaultIcon(out large, out small);
            }
            else if (fileType.ToUpper() == ".EXE")//可执行程序图标  
            {
                // The .exe test ignores case and takes icon index 2 of shell32.dll instead of
                // reading the registry.
                IntPtr max = IntPtr.Zero;
                IntPtr min = IntPtr.Zero;
                uint iVal = GetSystemIcon.ExtractIconExW(System.IO.Path.Combine(Environment.SystemDirectory, "shell32.dll"), 2, ref max, ref min, 1);
                large = System.Drawing.Icon.FromHandle(max);
                small = System.Drawing.Icon.FromHandle(min);
            }
            else
            {
                //获取该类型文件图标及类型描述  
                string fileDescription;
                GetExtsIconAndDescription(fileType, out large, out small, out fileDescription);
            }
            // If either icon is still missing, both are replaced by GetDefaultIcon's pair, so
            // large and small come from the same source.
            if (large != null && small != null)
                return;
            GetDefaultIcon(out large, out small);
            return;
        }

        /// <summary>  
        /// image to byte[]   
        /// </summary>  
        /// <param name="image"> Image </param>  
        public static byte[] ImageToByte(System.Drawing.Image image)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Always encodes as BMP, whatever the image's original format.
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            byte[] bytes = ms.ToArray();
            ms.Close();
            return bytes;
        }

        /// <summary>  
        /// byte[] convert to Image  
        /// </summary>  
        /// <param name="bs">图片类型byte[]</param>  
        public static System.Drawing.Image ByteToImage(byte[] bs)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream(bs);
            System.Drawing.Bitmap bmp;
            // The stream-backed bitmap is copied into a new Bitmap and then disposed, so the
            // returned image no longer needs the stream, which is closed next.
            using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(ms)) bmp = new System.Drawing.Bitmap(src);
            ms.Close();
            return bmp;
        }

    }
    #endregion
}
