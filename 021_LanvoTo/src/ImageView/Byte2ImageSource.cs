/*
 * Turns raw pixel data into a WPF WriteableBitmap for display, keeping one cached bitmap that is
 * reused while width, height and pixel format stay the same. Pixels come either from a managed
 * byte array on an ImageData, or from a named file mapping whose first 4 bytes hold the data
 * length and whose pixels start after a 16-byte header. Gray8 label images can be recolored
 * through a static color table built from HSV values. Scaled output is produced by a
 * nearest-neighbor Resize written straight into the bitmap's locked back buffer. Most methods hand
 * back the shared cached bitmap, so a later call overwrites what an earlier caller holds, and most
 * failures are turned into a null result.
 */
using Apps.Data;
using DaltaNor.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VM.Utility;
using Color = System.Drawing.Color;

namespace LanvoTo.ImageView
{
    public class Byte2ImageSource
    {
        /// <summary>
        /// The single bitmap most Built methods return; together with m_nWidth, m_nHeight and
        /// m_nPixelFormat it decides whether the next call can reuse it or must rebuild it.
        /// </summary>
        private WriteableBitmap m_wbBitmap;

        /// <summary>
        /// Dropping the bitmap forces the next Init or Built call to allocate a new one, because a
        /// null bitmap triggers a rebuild even when the cached size and format match.
        /// </summary>
        public void Clear()
        {
            m_wbBitmap = null;
        }

        /// <summary>
        /// 初始化图片源
        /// </summary>
        public void InitImageSource(int nWidth, int nHeight, PixelFormat npixelFormat, bool needThrow = false)
        {
            try
            {
                // Zero width or height returns early, leaving both the old bitmap and the cached
                // size untouched; negative values are not caught here but make the WriteableBitmap
                // constructor throw into the catch below.
                if (nWidth == 0 || nHeight == 0)
                {
                    return;
                }                    
                // The cached size and format are stored before the allocation, so after a failed
                // allocation they describe a bitmap that is null; callers still rebuild next time
                // because they also test m_wbBitmap for null.
                m_nWidth = nWidth;
                m_nHeight = nHeight;
                m_nPixelFormat = npixelFormat;
                m_wbBitmap = new WriteableBitmap(nWidth, nHeight, 96, 96, npixelFormat, null);
            }
            catch (Exception ex)
            {
                m_wbBitmap = null;
                GC.Collect();
                // Only when needThrow is set does the allocation error reach the caller; otherwise
                // the failure shows up as a null bitmap.
                if (needThrow)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Returns the cached bitmap, rebuilding it only when size or format differ or none exists.
        /// Negative sizes return null without touching the cache, while a zero size leaves whatever
        /// bitmap was cached, possibly of another size, and returns it.
        /// </summary>
        public WriteableBitmap Init(int nWidth, int nHeight, PixelFormat npixelFormat)
        {
            try
            {
                if (nWidth != m_nWidth || nHeight != m_nHeight || npixelFormat != m_nPixelFormat || m_wbBitmap == null)
                {
                    if (nWidth < 0 || nHeight < 0)
                    {
                        return null;
                    }
                    InitImageSource(nWidth, nHeight, npixelFormat);
                }
                return m_wbBitmap;
            }
            catch (Exception ex)
            {
                m_wbBitmap = null;
                return null;
            }
        }

        /// <summary>
        /// 构造图片源
        /// </summary>
        public ImageSource BuiltImageSource(byte[] rawValues, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if (nWidth != m_nWidth || nHeight != m_nHeight || npixelFormats != m_nPixelFormat || m_wbBitmap == null)
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                InitImageSource(nWidth, nHeight, npixelFormats);
            }
            try
            {
                if (m_wbBitmap == null) return null;
                // The expected byte count is width × height × bits per pixel / 8, computed in
                // double; for 640 × 480 Gray8 that is 307200 and for Bgr24 921600, and any other
                // array length returns null. The stride passed below assumes rows without padding.
                if (Math.Abs(rawValues.Length - nWidth * 1.0 * nHeight * m_wbBitmap.Format.BitsPerPixel / 8) > 0.1) return null;
                m_wbBitmap.WritePixels(
                    new Int32Rect(0, 0, nWidth, nHeight),
                    rawValues,
                    m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8,
                    0);
            }
            catch (Exception e)
            { 
                return null; 
            }
            return m_wbBitmap;
        }

        public ImageSource BuiltImageSourceRgb(byte[] rawValues, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if (nWidth != m_nWidth || nHeight != m_nHeight || npixelFormats != m_nPixelFormat || m_wbBitmap == null)
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                InitImageSource(nWidth, nHeight, npixelFormats);
            }
            try
            {
                if (m_wbBitmap == null) return null;
                // 3.0 × bpp / 24 equals bpp / 8, so this is the same length check as the plain
                // overload; for Rgb24 the stride 3 × width × 24 / 24 comes out as 3 × width bytes.
                if (Math.Abs(rawValues.Length - nWidth * 3.0 * nHeight * m_wbBitmap.Format.BitsPerPixel / 24) > 0.1) return null;
                m_wbBitmap.WritePixels(
                    new Int32Rect(0, 0, nWidth, nHeight),
                    rawValues,
                    3 * m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 24,
                    0);
            }
            catch (Exception e)
            {
                return null;
            }
            return m_wbBitmap;
        }



        /// <summary>
        /// Chooses a path by source: recoloring when NeedConvertColor is set, the named mapping
        /// when there is no managed buffer, otherwise the managed buffer, all at the image's own
        /// size.
        /// </summary>
        public ImageSource BuiltImageSourceA(Apps.Data.ImageData image)
        {
            if (image == null) return null;

            if (image.NeedConvertColor)
            {
                return BuiltRgbImageSource(image);
            }
            if (image.ImageBuffer == null && !string.IsNullOrEmpty(image.MemoryAddress))
            {
                return BuiltImageSource(image.MemoryAddress, image.Width, image.Height, image.PixelFormat);
            }
            return image.ImageBuffer != null ? BuiltImageSource(image.ImageBuffer, image.Width, image.Height, image.PixelFormat) : null;
        }
        /// <summary>
        /// Same dispatch as above, but the result is width × height and the source image.Width ×
        /// image.Height pixels are scaled into it by nearest neighbor.
        /// </summary>
        public unsafe ImageSource BuiltImageSourceA(Apps.Data.ImageData image, int width, int height)
        {
            if (image == null) return null;

            if (image.NeedConvertColor)
            {
                return BuiltRgbImageSource(image, width, height);
            }

            var bmp = Init(width, height, image.PixelFormat);
            if (bmp == null) return null;

            if (image.ImageBuffer == null)
            {
                byte[] r = null;
                if (!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    // With isDirect false the mapped pixels are resized into bmp; a non-null
                    // return is only the one-byte success marker, not pixel data.
                    r = GetImageBufferByFileNameT(bmp, width, height, image.MemoryAddress, image.Width, image.Height, image.PixelFormat, false);
                }
                else
                {
                    return null;
                }
                if (r == null) return null;
            }
            else
            {
                // Anything other than Gray8 is taken as 3 bytes per pixel, and the buffer must
                // match that exactly; Resize then takes its bytes per pixel from
                // image.PixelFormat.
                var depth = image.PixelFormat == PixelFormats.Gray8 ? 1 : 3;
                if (image.ImageBuffer.Length != image.Width * image.Height * depth) return null;

                fixed (byte* p = image.ImageBuffer)
                {
                    // The back buffer may only be written while locked, and the dirty rectangle
                    // tells WPF which area to redraw after Unlock.
                    bmp.Lock();
                    Resize(p, (byte*)bmp.BackBuffer, image.Width, image.Height, width, height, Interpolation.NearestNeighbor, image.PixelFormat);
                    bmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
                    bmp.Unlock();
                }
            }
            return bmp;
        }
        /// <summary>
        /// Reads a mapping laid out as a 4-byte length, then pixels from offset 16. It maps just 4
        /// bytes to learn the length, unmaps, checks the length against width × height × 1 or 3,
        /// then maps header plus data. With isDirect it writes into m_wbBitmap at source size and
        /// returns null; otherwise it resizes into bmp and returns a one-byte marker. The
        /// byte-per-pixel check uses m_wbBitmap, not bmp.
        /// </summary>
        public unsafe byte[] GetImageBufferByFileNameT(WriteableBitmap bmp, int width, int height, string fileName, int nWidth, int nHeight, PixelFormat npixelFormats, bool isDirect = true)
        {
            //此处16字节用于存放数据头
            int nimageHeaderSize = 16;
            try
            {
                byte[] lengthBuffer = new byte[4];
                uint nSize = (uint)lengthBuffer.Length;

                IntPtr IntPtrMapHandle = MemoryHelper.OpenFileMapping((uint)MemoryHelper.FileAccessRight.ReadAndWrite, false, fileName);

                if (IntPtrMapHandle == IntPtr.Zero)
                {
                    return null;
                }

                IntPtr pFileMapBuf = MemoryHelper.MapViewOfFile(IntPtrMapHandle, (uint)MemoryHelper.FileAccessRight.ReadAndWrite, 0, 0, new IntPtr(nSize));
                if (pFileMapBuf == IntPtr.Zero)
                {
                    // Early exits go through ReleaseMapping so the view and handle opened so far
                    // are released before returning null.
                    return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }

                Marshal.Copy(pFileMapBuf, lengthBuffer, 0, lengthBuffer.Length);//读图像字节

                //指针使用完毕，在结束的是时候释放指针
                if (pFileMapBuf != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(pFileMapBuf);
                }

                // The length is read as an Int32 in the machine's byte order; a negative value or
                // one that does not fit the given size and format ends the read.
                int imageDataLen = BitConverter.ToInt32(lengthBuffer, 0);
                if (imageDataLen < 0) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                if (npixelFormats == PixelFormats.Gray8)
                {
                    if (imageDataLen != nWidth * nHeight) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }
                else
                {
                    if (imageDataLen != nWidth * nHeight * 3) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }
                // For 640 × 480 Gray8 the length is 307200, so 307216 bytes are mapped to cover
                // the 16-byte header as well.
                nSize = (uint)(imageDataLen + nimageHeaderSize);
                pFileMapBuf = MemoryHelper.MapViewOfFile(IntPtrMapHandle, (uint)MemoryHelper.FileAccessRight.ReadAndWrite, 0, 0, new IntPtr(nSize));
                if (pFileMapBuf == IntPtr.Zero)
                {
                    return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }

                byte[] result = null;
                if (m_wbBitmap == null) return ReleaseMapping(pFileMapBuf, IntPtrMapHandle);
                // The stored length must equal width × height × the cached bitmap's bytes per
                // pixel, so a mapping whose format differs from the bitmap's is refused here.
                if (imageDataLen != nWidth * nHeight * (m_wbBitmap.Format.BitsPerPixel / 8)) return ReleaseMapping(pFileMapBuf, IntPtrMapHandle);
                if (isDirect)
                {
                    // This overload takes a pointer, a buffer size and then the stride; the source
                    // begins 16 bytes past the view so the header is skipped.
                    m_wbBitmap.WritePixels(
                         new Int32Rect(0, 0, nWidth, nHeight),
                         pFileMapBuf + nimageHeaderSize,
                         imageDataLen,
                         m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8);
                }
                else
                {
                    byte* p = (byte*)(pFileMapBuf + nimageHeaderSize).ToPointer();
                    bmp.Lock();
                    Resize(p, (byte*)bmp.BackBuffer, nWidth, nHeight, width, height, Interpolation.NearestNeighbor, npixelFormats);
                    bmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
                    bmp.Unlock();
                    // The one-byte array signals success to BuiltImageSourceA, which only tests
                    // the result for null.
                    result = new byte[1];
                }

                //指针使用完毕，在结束的是时候释放指针
                if (pFileMapBuf != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(pFileMapBuf);
                }

                if (IntPtrMapHandle != IntPtr.Zero)
                {
                    MemoryHelper.CloseHandle(IntPtrMapHandle);
                }
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Size and format the cached bitmap was last built for; every Built method compares its
        /// request with these to decide on a rebuild.
        /// </summary>
        int m_nWidth = 0;
        int m_nHeight = 0;
        PixelFormat m_nPixelFormat = PixelFormats.Default;
        /// <summary>
        /// Builds a Bgra32 overlay at width × height with the given alpha. In Gray8 input a value
        /// of 0 stays all-zero, so fully transparent, while other values become a table color when
        /// NeedConvertColor is set, else an equal-gray pixel. Three-byte input has its first and
        /// third bytes swapped into B, G, R order.
        /// </summary>
        public unsafe ImageSource BuiltBgraImageSource(Apps.Data.ImageData image, int width, int height, byte transparency)
        {
            if (image == null) return null;

            var bmp = Init(width, height, PixelFormats.Bgra32);
            if (bmp == null) return null;

            if (image.ImageBuffer == null)
            {
                if (!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    // The bytes read from the mapping are stored on the image, so later calls on
                    // the same ImageData skip the mapping.
                    image.ImageBuffer = GetImageBufferByFileName(image.MemoryAddress, image.Width, image.Height, image.PixelFormat);
                }
                else
                {
                    return null;
                }
            }

            if (image.ImageBuffer == null) return null;

            var depth = image.PixelFormat == PixelFormats.Gray8 ? 1 : 3;
            if (image.ImageBuffer.Length != image.Width * image.Height * depth) return null;
            int count = image.Width * image.Height;
            // Four output bytes per pixel; a 100 × 50 image gives 5000 pixels and a 20000-byte
            // buffer, zero-filled by allocation.
            int count4 = count * 4;
            byte[] newBuffer = new byte[count4];

            if (image.PixelFormat == PixelFormats.Gray8)
            {
                for (int i = 0; i < count; i++)
                {
                    if (image.ImageBuffer[i] != 0)
                    {
                        if (image.NeedConvertColor)
                        {
                            Color cc = GetCategoryColor(image.ImageBuffer[i]);
                            newBuffer[4 * i] = cc.B;
                            newBuffer[4 * i + 1] = cc.G;
                            newBuffer[4 * i + 2] = cc.R;
                            newBuffer[4 * i + 3] = transparency;
                        }
                        else
                        {
                            newBuffer[4 * i] = image.ImageBuffer[i];
                            newBuffer[4 * i + 1] = image.ImageBuffer[i];
                            newBuffer[4 * i + 2] = image.ImageBuffer[i];
                            newBuffer[4 * i + 3] = transparency;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    newBuffer[4 * i] = image.ImageBuffer[3 * i + 2];
                    newBuffer[4 * i + 1] = image.ImageBuffer[3 * i + 1];
                    newBuffer[4 * i + 2] = image.ImageBuffer[3 * i];
                    newBuffer[4 * i + 3] = transparency;
                }
            }

            fixed (byte* q = newBuffer)
            {
                bmp.Lock();
                // Resize reads this buffer with a Bgra32 layout, 4 bytes per pixel and an unpadded
                // source stride of image.Width × 4.
                Resize(q, (byte*)bmp.BackBuffer, image.Width, image.Height, width, height, Interpolation.NearestNeighbor, PixelFormats.Bgra32);
                bmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
                bmp.Unlock();
            }

            return bmp;
        }

        /// <summary>
        /// 构造图片源
        /// </summary>
        public unsafe ImageSource BuiltRgbImageSource(Apps.Data.ImageData image, int width = 0, int height = 0)
        {
            if (image == null) return null;

            if (image.ImageBuffer == null)
            {
                if (!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    image.ImageBuffer = GetImageBufferByFileName(image.MemoryAddress, image.Width, image.Height, image.PixelFormat);
                }
                else
                {
                    return null;
                }
            }

            if (image.ImageBuffer == null) return null;

            var depth = image.PixelFormat == PixelFormats.Gray8 ? 1 : 3;
            if (image.ImageBuffer.Length != image.Width * image.Height * depth) return null;
            int count = image.Width * image.Height;
            int count3 = count * 3;
            byte[] newBuffer = null;

            if (image.PixelFormat == PixelFormats.Gray8)
            {
                newBuffer = new byte[count3];
                try
                {
                    // Each iteration writes only its own 3 output bytes, so iterations do not
                    // overlap; an exception is swallowed and leaves a partly filled buffer.
                    Parallel.For(0, count, (i) =>
                    {
                        byte valueGray = image.ImageBuffer[i];
                        if (valueGray != 0)
                        {
                            Color cc = GetCategoryColor(valueGray);
                            int t = 3 * i;
                            newBuffer[t] = cc.R;
                            newBuffer[t + 1] = cc.G;
                            newBuffer[t + 2] = cc.B;
                        }
                    });
                }
                catch { }
            }
            else
            {
                newBuffer = image.ImageBuffer;
            }

            // The native-size path checks the length again inside BuiltImageSource, which returns
            // null on a mismatch.
            if (height == 0 || width == 0)
            {
                return BuiltImageSource(newBuffer, image.Width, image.Height, PixelFormats.Rgb24);
            }

            var bmp = Init(width, height, PixelFormats.Rgb24);
            if (bmp == null) return null;
            fixed (byte* q = newBuffer)
            {
                bmp.Lock();
                Resize(q, (byte*)bmp.BackBuffer, image.Width, image.Height, width, height, Interpolation.NearestNeighbor, PixelFormats.Rgb24);
                bmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
                bmp.Unlock();
            }

            return bmp;
        }

        /// <summary>
        /// ColorTable holds keys 1 to 32; any other value, 0 included, maps to an opaque gray with
        /// R = G = B = mono.
        /// </summary>
        private Color GetCategoryColor(byte mono)
        {
            if (ColorTable.ContainsKey(mono))
            {
                return ColorTable[mono];
            }
            else
            {
                return Color.FromArgb(255, mono, mono, mono);
            }
        }

        private static byte[] ReleaseMapping(IntPtr view, IntPtr handle)
        {
            if (view != IntPtr.Zero) MemoryHelper.UnmapViewOfFile(view);
            if (handle != IntPtr.Zero) MemoryHelper.CloseHandle(handle);
            return null;
        }
        /// <summary>
        /// Filled once by the static constructor; it is public and static, so changes to it affect
        /// every instance.
        /// </summary>
        public static Dictionary<byte, Color> ColorTable = new Dictionary<byte, Color>();
        /// <summary>
        /// For each of 8 entries: a hue offset in degrees, a saturation and a value, all used by
        /// the static constructor.
        /// </summary>
        public static Dictionary<int, Tuple<int, double, double>> OffsetTable = new Dictionary<int, Tuple<int, double, double>>()
        { 
            {0, new Tuple<int, double, double>(0, 1, 1)},
            {1, new Tuple<int, double, double>(0, 1, 0.5)},
            {2, new Tuple<int, double, double>(35, 0.5, 1)},
            {3, new Tuple<int, double, double>(35, 0.5, 1)},
            {4, new Tuple<int, double, double>(17, 0.5,0.5)},
            {5, new Tuple<int, double, double>(17, 0.5,0.5)},
            {6, new Tuple<int, double, double>(53, 0.5,0.5)},
            {7, new Tuple<int, double, double>(53, 0.5, 0.5)},
        };

        /// <summary>
        /// Key i × 4 + j + 1 over j in 0..3 and i in 0..7 gives each key 1 to 32 exactly once. Hue
        /// is j × 70 + offset + 60, which stays between 60 and 323. For key 1 (i 0, j 0) hue is 60
        /// with full saturation and value, giving (255, 255, 0); key 6 (i 1, j 1) gets hue 130,
        /// saturation 1, value 0.5.
        /// </summary>
        static Byte2ImageSource()
        {
            for (byte j = 0; j < 4; j++)
            {
                for (byte i = 0; i < 8; i++)
                {
                    ColorTable.Add((byte)(i * 4 + j + 1), ColorFromHSV(j * 70 + OffsetTable[i].Item1 + 60, OffsetTable[i].Item2, OffsetTable[i].Item3));
                }
            }
        }

        /// <summary>
        /// HSV to RGB by 60-degree sector: hue in degrees, saturation and value in 0..1. hi picks
        /// the sector and f the fraction within it. For hue 130, s 1, v 0.5: hi is 2, f is about
        /// 0.167, value becomes 127.5; Convert.ToInt32 rounds half to even, so v is 128, p 0, t 21,
        /// and the result is (0, 128, 21).
        /// </summary>
        public static Color ColorFromHSV(double hue, double saturation, double value)
        {
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            value = value * 255;
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1 - saturation));
            int q = Convert.ToInt32(value * (1 - f * saturation));
            int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

            if (hi == 0)
                return Color.FromArgb(255, v, t, p);
            else if (hi == 1)
                return Color.FromArgb(255, q, v, p);
            else if (hi == 2)
                return Color.FromArgb(255, p, v, t);
            else if (hi == 3)
                return Color.FromArgb(255, p, q, v);
            else if (hi == 4)
                return Color.FromArgb(255, t, p, v);
            else
                return Color.FromArgb(255, v, p, q);
        }

        public enum Interpolation { NearestNeighbor, Bilinear }
        /// <summary>
        /// Source rows are read with an unpadded stride of widthSource × bytes per pixel, while
        /// destination rows use a stride rounded up to 4 bytes: 101 Rgb24 pixels take 303 bytes but
        /// a 304-byte stride.
        /// </summary>
        public static unsafe void Resize(byte* pixels, byte* bufferptr, int widthSource, int heightSource, int width, int height, Interpolation interpolation, PixelFormat pixelFormat)
        {
            var channel = pixelFormat.BitsPerPixel / 8;
            var strideSource = widthSource * pixelFormat.BitsPerPixel / 8;
            int stride = (int)Math.Ceiling(width * (double)pixelFormat.BitsPerPixel / 32) * 4;
            float xs = (float)widthSource / width;
            float ys = (float)heightSource / height;
            var nearestNeighbor = interpolation == Interpolation.NearestNeighbor;
            // Each destination row y copies from source row floor(ys × y), and columns step
            // through the source by xs; shrinking 200 columns to 100 gives xs 2, so columns 0, 2,
            // 4 and so on are used.
            if (nearestNeighbor)
            {
                var dlen = width * channel;
                // Rows run in parallel; each iteration writes only its own destination row.
                Parallel.For(0, height, y =>
                {
                    byte* q = pixels + (int)(ys * y) * strideSource;
                    byte* pixel_row = bufferptr + y * stride;
                    double sourceXIndex = 0;
                    byte* rowEnd = pixel_row + dlen;
                    for (byte* pointer = pixel_row; pointer < rowEnd; pointer += channel)
                    {
                        var p = q + (int)sourceXIndex * channel;
                        sourceXIndex += xs;
                        for (int ki = 0; ki < channel; ki++) *(pointer + ki) = *(p + ki);
                    }
                });
            }
        }

        /// <summary>
        /// Writes from a caller-owned unmanaged buffer of dataLenth bytes; a WritePixels exception
        /// is swallowed and the bitmap is returned anyway.
        /// </summary>
        public ImageSource BuiltImageSource(IntPtr imageData, int dataLenth, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if (nWidth != m_nWidth || nHeight != m_nHeight || npixelFormats != m_nPixelFormat || m_wbBitmap == null)
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                InitImageSource(nWidth, nHeight, npixelFormats);
            }

            try
            {
                if (m_wbBitmap != null)
                    m_wbBitmap.WritePixels(new Int32Rect(0, 0, nWidth, nHeight),
                    imageData,
                    dataLenth,
                    m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8);
            }
            catch
            {
            }
            return m_wbBitmap;
        }

        /// <summary>
        /// The read result is ignored, so the bitmap is returned even when the mapping could not be
        /// read, still holding whatever pixels it had.
        /// </summary>
        public ImageSource BuiltImageSource(string fileName, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if (nWidth != m_nWidth || nHeight != m_nHeight || npixelFormats != m_nPixelFormat || m_wbBitmap == null)
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                InitImageSource(nWidth, nHeight, npixelFormats);
            }
            GetImageBufferByFileName(fileName, nWidth, nHeight, npixelFormats, true);

            return m_wbBitmap;
        }

        /// <summary>
        /// Same mapping layout and checks as the resizing variant. With isDirect it writes into
        /// m_wbBitmap and returns null; otherwise it returns the pixels after the header taken
        /// through IntPtr2Bytes. It needs a cached bitmap of matching bytes per pixel even when
        /// only copying.
        /// </summary>
        public unsafe byte[] GetImageBufferByFileName(string fileName, int nWidth, int nHeight, PixelFormat npixelFormats, bool isDirect = true)
        {
            //此处16字节用于存放数据头
            int nimageHeaderSize = 16;
            try
            {
                byte[] lengthBuffer = new byte[4];
                uint nSize = (uint)lengthBuffer.Length;

                IntPtr IntPtrMapHandle = MemoryHelper.OpenFileMapping((uint)MemoryHelper.FileAccessRight.ReadAndWrite, false, fileName);

                if (IntPtrMapHandle == IntPtr.Zero)
                {
                    return null;
                }

                IntPtr pFileMapBuf = MemoryHelper.MapViewOfFile(IntPtrMapHandle, (uint)MemoryHelper.FileAccessRight.ReadAndWrite, 0, 0, new IntPtr(nSize));
                if (pFileMapBuf == IntPtr.Zero)
                {
                    return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }

                Marshal.Copy(pFileMapBuf, lengthBuffer, 0, lengthBuffer.Length);//读图像字节

                //指针使用完毕，在结束的是时候释放指针
                if (pFileMapBuf != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(pFileMapBuf);
                }

                int imageDataLen = BitConverter.ToInt32(lengthBuffer, 0);
                if (imageDataLen < 0) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                if (npixelFormats == PixelFormats.Gray8)
                {
                    if (imageDataLen != nWidth * nHeight) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }
                else
                {
                    if (imageDataLen != nWidth * nHeight * 3) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }
                nSize = (uint)(imageDataLen + nimageHeaderSize);
                pFileMapBuf = MemoryHelper.MapViewOfFile(IntPtrMapHandle, (uint)MemoryHelper.FileAccessRight.ReadAndWrite, 0, 0, new IntPtr(nSize));
                if (pFileMapBuf == IntPtr.Zero)
                {
                    return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }

                byte[] result = null;
                if (m_wbBitmap == null) return ReleaseMapping(pFileMapBuf, IntPtrMapHandle);
                if (imageDataLen != nWidth * nHeight * (m_wbBitmap.Format.BitsPerPixel / 8)) return ReleaseMapping(pFileMapBuf, IntPtrMapHandle);
                if (isDirect)
                {
                    m_wbBitmap.WritePixels(
                         new Int32Rect(0, 0, nWidth, nHeight),
                         pFileMapBuf + nimageHeaderSize,
                         imageDataLen,
                         m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8);
                }
                else
                {
                    result = DaltaNor.Common.ExternalCallHelper.IntPtr2Bytes(pFileMapBuf + nimageHeaderSize, imageDataLen);
                }

                //指针使用完毕，在结束的是时候释放指针
                if (pFileMapBuf != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(pFileMapBuf);
                }

                if (IntPtrMapHandle != IntPtr.Zero)
                {
                    MemoryHelper.CloseHandle(IntPtrMapHandle);
                }

                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Reads the same layout with no bitmap involved and returns the pixel bytes after the
        /// header. Four-argument calls resolve to this overload rather than the instance one, which
        /// would need its default parameter.
        /// </summary>
        public static byte[] GetImageBufferByFileName(string fileName, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            //此处16字节用于存放数据头
            int nimageHeaderSize = 16;
            try
            {
                byte[] lengthBuffer = new byte[4];
                uint nSize = (uint)lengthBuffer.Length;

                IntPtr IntPtrMapHandle = MemoryHelper.OpenFileMapping((uint)MemoryHelper.FileAccessRight.ReadAndWrite, false, fileName);

                if (IntPtrMapHandle == IntPtr.Zero)
                {
                    return null;
                }

                IntPtr pFileMapBuf = MemoryHelper.MapViewOfFile(IntPtrMapHandle, (uint)MemoryHelper.FileAccessRight.ReadAndWrite, 0, 0, new IntPtr(nSize));
                if (pFileMapBuf == IntPtr.Zero)
                {
                    return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }

                Marshal.Copy(pFileMapBuf, lengthBuffer, 0, lengthBuffer.Length);//读图像字节

                //指针使用完毕，在结束的是时候释放指针
                if (pFileMapBuf != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(pFileMapBuf);
                }

                int imageDataLen = BitConverter.ToInt32(lengthBuffer, 0);
                if (imageDataLen < 0) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                if (npixelFormats == PixelFormats.Gray8)
                {
                    if (imageDataLen != nWidth * nHeight) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }
                else
                {
                    if (imageDataLen != nWidth * nHeight * 3) return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }
                nSize = (uint)(imageDataLen + nimageHeaderSize);
                pFileMapBuf = MemoryHelper.MapViewOfFile(IntPtrMapHandle, (uint)MemoryHelper.FileAccessRight.ReadAndWrite, 0, 0, new IntPtr(nSize));
                if (pFileMapBuf == IntPtr.Zero)
                {
                    return ReleaseMapping(IntPtr.Zero, IntPtrMapHandle);
                }

                byte[] result = null;
                result = DaltaNor.Common.ExternalCallHelper.IntPtr2Bytes(pFileMapBuf + nimageHeaderSize, imageDataLen);

                //指针使用完毕，在结束的是时候释放指针
                if (pFileMapBuf != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(pFileMapBuf);
                }

                if (IntPtrMapHandle != IntPtr.Zero)
                {
                    MemoryHelper.CloseHandle(IntPtrMapHandle);
                }
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// The length check runs before the try, so its exceptions, such as from a null image or
        /// buffer, reach the caller whatever needThrow is; needThrow is also passed to
        /// InitImageSource so allocation errors can be rethrown.
        /// </summary>
        public ImageSource BuiltImageSource(Apps.Data.ImageData image, bool needThrow = false)
        {
            var depth = image.PixelFormat == PixelFormats.Gray8 ? 1 : 3;
            if (image.ImageBuffer.Length != image.Width * image.Height * depth) return null;
            try
            {
                if (image.Width != m_nWidth || image.Height != m_nHeight || image.PixelFormat != m_nPixelFormat || m_wbBitmap == null)
                {
                    if (image.Width < 0 || image.Height < 0)
                    {
                        return null;
                    }
                    InitImageSource(image.Width, image.Height, image.PixelFormat, needThrow);
                }
                if (m_wbBitmap != null)
                    m_wbBitmap.WritePixels(
                        new Int32Rect(0, 0, image.Width, image.Height),
                        image.ImageBuffer,
                        m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8,
                        0);
            }
            catch (Exception e)
            {
                if (needThrow)
                {
                    throw e;
                }
                return null;
            }
            return m_wbBitmap;
        }
    }
}
