/*
 * Reads an image file through a native image library and returns its pixels as a managed byte
 * array, either from a given path or from a file chosen in an open-file dialog. When
 * myLibs/ImgProcLib.dll exists under the current directory, the statically imported entry points
 * are called. Otherwise ImgProcLib.dll is loaded by name, GetEntryPoint binds its exports into
 * static delegate fields, they are used, and the library is freed again. In both paths the native
 * buffer is copied into a new array before the release call. The dialog methods only pick the file
 * and hand it to the path-based readers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using VM.Controls;
using Apps.Localization;

namespace DaltaNor.ImageProcess
{
    /// <summary>
    /// 图像处理类
    /// </summary>
    public class ImageProcessManager
    {
        /// <summary>无错误</summary>
        public const uint IMGPROC_OK = 0x00000000;
        /// <summary>句柄无效</summary>
        public const uint IMGPROC_E_HANDLE = 0x80000000;
        /// <summary>不支持的功能</summary>
        public const uint IMGPROC_E_SUPPORT = 0x80000001;
        /// <summary>内存空间不足</summary>
        public const uint IMGPROC_E_BUFOVER = 0x80000002;
        /// <summary>函数调用顺序错误</summary>
        public const uint IMGPROC_E_CALLORDER = 0x80000003;
        /// <summary>输入参数错误(可能有入参非法、缺参等情况)</summary>
        public const uint IMGPROC_E_PARAMETER = 0x80000004;
        /// <summary>内部资源申请失败(可能是内部内存申请失败或者临界区数量不足导致)</summary>
        public const uint IMGPROC_E_RESOURCE = 0x80000006;
        ///<summary>网络错误</summary>
        public const uint IMGPROC_E_NETER = 0x80000007;
        ///<summary>图像源数据为空</summary>
        public const uint IMGPROC_E_NODATA = 0x80000008;
        ///<summary>前置依赖条件不满足</summary>
        public const uint IMGPROC_E_PRECONDITION = 0x80000009;
        /// <summary>未知错误</summary>
        public const uint IMGPROC_E_UNKNOW = 0x8000FFFF;
        /// <summary>
        /// 读取图像已知最大值
        /// </summary>
        public const int IMAGE_LEN_MAX = 1024 * 512;
        /// <summary>
        /// 地址
        /// </summary>
        [DllImport("myLibs/ImgProcLib.dll", EntryPoint = "Opencv_GetGrayImage")]
        private static extern int Opencv_GetGrayImage(string filePath, ref MVIMAGE image);
        /// <summary>
        /// 地址
        /// </summary>
        [DllImport("myLibs/ImgProcLib.dll", EntryPoint = "Opencv_GetRgbImage")]
        private static extern int Opencv_GetRgbImage(string filePath, ref MVIMAGE image);
        /// <summary>
        /// 地址
        /// </summary>
        [DllImport("myLibs/ImgProcLib.dll", EntryPoint = "Opencv_ReleaseImage")]
        private static extern int Opencv_ReleaseImage(ref MVIMAGE image);
        /// <summary>
        /// 反射依赖
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryA", CharSet = CharSet.Ansi)]
        private static extern IntPtr LoadLibrary(string lpLibFileName);
        /// <summary>
        /// 反射依赖
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", CharSet = CharSet.Ansi)]
        private static extern int FreeLibrary(IntPtr hLibModule);
        /// <summary>
        /// 反射依赖
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
        /// <summary>
        /// 接口
        /// </summary>
        private delegate int OpenCV_GetImage(string filePath, ref MVIMAGE image);
        /// <summary>
        /// 接口
        /// </summary>
        private delegate int OpenCV_ReleaseImage(ref MVIMAGE image);

        /// <summary>
        /// Lock object that makes the null check and creation in GetInstance happen as one step.
        /// </summary>
        private static object syncObj = new object();
        private static ImageProcessManager instance = null;
        /// <summary>
        /// Bound only during a call on the dynamic-load path and cleared in its finally block,
        /// because they point into a library that FreeLibrary unloads right after. They are static,
        /// so every call shares them.
        /// </summary>
        private static OpenCV_GetImage opencv_GetImage = null;
        private static OpenCV_ReleaseImage opencv_ReleaseImage = null;
        /// <summary>
        /// 前置句柄
        /// </summary>
        public IntPtr m_ImageHandle = IntPtr.Zero;

        /// <summary>
        /// 单例模式构造函数
        /// </summary>
        ImageProcessManager()
        { }
        /// <summary>
        /// 单例模式获取
        /// </summary>
        /// <returns></returns>
        public static ImageProcessManager GetInstance()
        {
            // The check and the creation run under one lock, so concurrent first calls create only
            // one instance; the constructor is private, so this is the only way to get one.
            lock (syncObj)
            {
                if (instance == null)
                {
                    instance = new ImageProcessManager();
                }
            }
            return instance;
        }
        /// <summary>
        /// 反射获取动态库对应的方法
        /// </summary>
        /// <param name="libPtr"></param>
        /// <param name="method"></param>
        /// <param name="type"></param>
        protected static bool GetEntryPoint(IntPtr libPtr, string method, Type type)
        {
            // Returns false for a zero library handle or a missing export. When the export exists
            // it returns true, but it assigns a delegate only when type is OpenCV_GetImage or
            // OpenCV_ReleaseImage. Callers test the delegate field for null rather than this
            // result.
            if (!libPtr.Equals(IntPtr.Zero))
            {
                var curMethodPtr = GetProcAddress(libPtr, method);
                if (!curMethodPtr.Equals(IntPtr.Zero))
                {
                    if (type == typeof(OpenCV_GetImage))
                    {
                        // The gray and RGB readers share the OpenCV_GetImage signature, so both
                        // bind into this one field; the export name passed in decides which native
                        // function it calls.
                        opencv_GetImage = (OpenCV_GetImage)Marshal.GetDelegateForFunctionPointer(curMethodPtr, typeof(OpenCV_GetImage));
                    }
                    else if (type == typeof(OpenCV_ReleaseImage))
                    {
                        opencv_ReleaseImage = (OpenCV_ReleaseImage)Marshal.GetDelegateForFunctionPointer(curMethodPtr, typeof(OpenCV_ReleaseImage));
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据文件地址读取图像
        /// </summary>
        /// <param name="path"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="ImageBuffer"></param>
        public static void GetMono8ImageData(string path, ref int Width, ref int Height, ref byte[] ImageBuffer)
        {
            byte[] pTemp = null;
            MVIMAGE stMVImage = new MVIMAGE();
            // The relative path is checked against the current directory. On this static path,
            // exceptions from the native calls are not caught here, unlike on the dynamic path
            // below.
            if (File.Exists("myLibs/ImgProcLib.dll"))
            {
                int nRet = Opencv_GetGrayImage(path, ref stMVImage);
                // On any nonzero return, Width, Height and ImageBuffer keep the values the caller
                // passed in, and no release call is made.
                if (IMGPROC_OK == nRet)
                {
                    Width = (int)stMVImage.nWidth;
                    Height = (int)stMVImage.nHeight;
                    pTemp = new byte[stMVImage.nSize];
                    if (null != pTemp)
                    {
                        // nSize bytes are copied from pData into the managed array first, so the
                        // caller's data no longer depends on the native buffer once
                        // Opencv_ReleaseImage is called.
                        Marshal.Copy(stMVImage.pData, pTemp, 0, pTemp.Length);
                        ImageBuffer = pTemp;
                    }
                    Opencv_ReleaseImage(ref stMVImage);
                }
            }
            else
            {
                IntPtr curDLLPtr = IntPtr.Zero;
                try
                {
                    // LoadLibrary looks up the bare file name on the DLL search path. A zero
                    // handle makes GetEntryPoint return false and leaves the delegate null, so the
                    // read is skipped and the outputs stay unchanged.
                    curDLLPtr = LoadLibrary("ImgProcLib.dll");
                    GetEntryPoint(curDLLPtr, "Opencv_GetGrayImage", typeof(OpenCV_GetImage));

                    if (null != opencv_GetImage)
                    {

                        int nRet = opencv_GetImage(path, ref stMVImage);
                        if (IMGPROC_OK == nRet)
                        {
                            Width = (int)stMVImage.nWidth;
                            Height = (int)stMVImage.nHeight;
                            pTemp = new byte[stMVImage.nSize];
                            if (null != pTemp)
                            {
                                Marshal.Copy(stMVImage.pData, pTemp, 0, pTemp.Length);
                                ImageBuffer = pTemp;
                            }

                            // The release entry point is bound only after a successful read, so a
                            // failed read makes no release call.
                            GetEntryPoint(curDLLPtr, "Opencv_ReleaseImage", typeof(OpenCV_ReleaseImage));
                            if (null != opencv_ReleaseImage)
                            {
                                opencv_ReleaseImage(ref stMVImage);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions on this path are shown in a message box and not rethrown, so the
                    // caller sees them only as unchanged outputs.
                    DorderixMessageBox.Show(ex.Message, MessageIcons.Error, false);
                }
                finally
                {
                    // Clearing the delegates before FreeLibrary keeps later calls from reaching
                    // functions of an unloaded module; the next call binds them again.
                    opencv_GetImage = null;
                    opencv_ReleaseImage = null;
                    FreeLibrary(curDLLPtr);
                }
            }
        }

        /// <summary>
        /// 通过弹窗选择图片文件读取图像
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="ImageBuffer"></param>
        public static void GetMono8ImageDataByFileDialog(ref int Width, ref int Height, ref byte[] ImageBuffer,ref string path)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // A single filter entry whose label comes from the localized resource lookup and whose
            // pattern lists bmp, jpg, jpeg, tif and png in both lower and upper case.
            dlg.Filter = DorderixMessageBox.MsgFindResoure("图像文件") + "|*.bmp;*.jpg;*.jpeg;*.tif;*.png;*.BMP;*.JPG;*.JPEG;*.TIF;*.PNG";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = false;
            // The start folder is applied only when path names an existing directory.
            if (path != null &&  Directory.Exists(path))
            {
                dlg.InitialDirectory = path;
            }

            if (true == dlg.ShowDialog())
            {
                GetMono8ImageData(dlg.FileName, ref Width, ref Height, ref ImageBuffer);
                // A null ImageBuffer is reported as a bad image path. This check depends on the
                // caller passing null in, since a failed read leaves the previous buffer in place.
                if (ImageBuffer == null)
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ImagePathError"), MessageIcons.Error, false);
                }
                // path receives the full file name, not its folder, even when the read failed.
                path = dlg.FileName;
            }
        }

        public static string[] GetMono8ImagePathByFileDialog(ref string path)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = DorderixMessageBox.MsgFindResoure("图像文件") + "|*.bmp;*.jpg;*.jpeg;*.tif;*.png;*.BMP;*.JPG;*.JPEG;*.TIF;*.PNG";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = false;
            dlg.Multiselect = true;
            // Here path is used as the start folder without checking that it exists.
            if (path != null)
            {
                dlg.InitialDirectory = path;
            }

            if (true == dlg.ShowDialog())
            {
                // With Multiselect on, path is set to the first selected file and every selected
                // name is returned; a cancelled dialog returns null and leaves path unchanged.
                path = dlg.FileNames[0];
                return dlg.FileNames;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 根据文件地址读取图像
        /// </summary>
        /// <param name="path"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="ImageBuffer"></param>
        public static void GetRgbC3ImageData(string path, ref int Width, ref int Height,ref int Size, ref byte[] ImageBuffer,ref int PixelFormat)
        {
            byte[] pTemp = null;
            MVIMAGE stMVImage = new MVIMAGE();
            if (File.Exists("myLibs/ImgProcLib.dll"))
            {
                int nRet = Opencv_GetRgbImage(path, ref stMVImage);
                if (IMGPROC_OK == nRet)
                {
                    Width = (int)stMVImage.nWidth;
                    Height = (int)stMVImage.nHeight;
                    // Besides the dimensions, the native pixel format code and the byte count of
                    // ImageBuffer are passed out, each cast from uint to int.
                    PixelFormat = (int)stMVImage.nPixelFormat;
                    Size = (int)stMVImage.nSize;
                    pTemp = new byte[stMVImage.nSize];
                    if (null != pTemp)
                    {
                        Marshal.Copy(stMVImage.pData, pTemp, 0, pTemp.Length);
                        ImageBuffer = pTemp;
                    }
                    Opencv_ReleaseImage(ref stMVImage);
                }
            }
            else
            {
                IntPtr curDLLPtr = IntPtr.Zero;
                try
                {
                    curDLLPtr = LoadLibrary("ImgProcLib.dll");
                    // Binds Opencv_GetRgbImage into the shared OpenCV_GetImage field, then follows
                    // the same read, copy, release and unload steps as the gray reader.
                    GetEntryPoint(curDLLPtr, "Opencv_GetRgbImage", typeof(OpenCV_GetImage));

                    if (null != opencv_GetImage)
                    {

                        int nRet = opencv_GetImage(path, ref stMVImage);
                        if (IMGPROC_OK == nRet)
                        {
                            Width = (int)stMVImage.nWidth;
                            Height = (int)stMVImage.nHeight;
                            PixelFormat = (int)stMVImage.nPixelFormat;
                            Size = (int)stMVImage.nSize;
                            pTemp = new byte[stMVImage.nSize];
                            if (null != pTemp)
                            {
                                Marshal.Copy(stMVImage.pData, pTemp, 0, pTemp.Length);
                                ImageBuffer = pTemp;
                            }

                            GetEntryPoint(curDLLPtr, "Opencv_ReleaseImage", typeof(OpenCV_ReleaseImage));
                            if (null != opencv_ReleaseImage)
                            {
                                opencv_ReleaseImage(ref stMVImage);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DorderixMessageBox.Show(ex.Message, MessageIcons.Error, false);
                }
                finally
                {
                    opencv_GetImage = null;
                    opencv_ReleaseImage = null;
                    FreeLibrary(curDLLPtr);
                }
            }
        }

        /// <summary>
        /// 通过弹窗选择图片文件读取图像
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="ImageBuffer"></param>
        public static void GetRgbC3ImageDataByFileDialog(ref int Width, ref int Height,ref int  Size, ref byte[] ImageBuffer,ref int PixelFormat)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = DorderixMessageBox.MsgFindResoure("图像文件") + "|*.bmp;*.jpg;*.jpeg;*.tif;*.png;*.BMP;*.JPG;*.JPEG;*.TIF;*.PNG";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = false;
            
            // This overload sets no start folder and shows no message on failure; the outputs
            // simply keep their previous values.
            if (true == dlg.ShowDialog())
            {
                GetRgbC3ImageData(dlg.FileName, ref Width, ref Height,ref Size, ref ImageBuffer, ref PixelFormat);
            }
        }

        /// <summary>
        /// 通过弹窗选择图片文件读取图像
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <param name="ImageBuffer"></param>
        public static void GetRgbC3ImageDataByFileDialog(ref int Width, ref int Height, ref int Size, ref byte[] ImageBuffer, ref int PixelFormat,ref string path)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = DorderixMessageBox.MsgFindResoure("图像文件") + "|*.bmp;*.jpg;*.jpeg;*.tif;*.png;*.BMP;*.JPG;*.JPEG;*.TIF;*.PNG";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = false;
            if (path != null && Directory.Exists(path))
            {
                dlg.InitialDirectory = path;
            }

            if (true == dlg.ShowDialog())
            {
                GetRgbC3ImageData(dlg.FileName, ref Width, ref Height, ref Size, ref ImageBuffer, ref PixelFormat);
                // As in the gray dialog method, a failure is detected only if ImageBuffer was null
                // on entry.
                if (ImageBuffer == null)
                {
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ImagePathError"), MessageIcons.Error, false);
                }
                path = dlg.FileName;
            }
        }
    }
}
