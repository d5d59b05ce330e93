/*
 * Turns raw image pixels into WPF WriteableBitmap sources. The pixels can come from managed byte
 * arrays, native pointers, or a named shared memory mapping whose header gives the data length.
 * Each instance keeps one cached bitmap together with its width, height and format. Init and
 * InitImageSource reuse that bitmap when a request matches and rebuild it otherwise, so every
 * Built* call on the same instance overwrites and returns the same bitmap. Gray8 label images can
 * be recoloured to Rgb24 through a static 32-entry HSV colour table, and scaled copies are made by
 * nearest-neighbour sampling into the locked back buffer. Most failures come back as a null return
 * rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VM.Utility;
using DaltaNor.Common;
using System.Drawing;
using VMControls.RenderInterface;
using Color = System.Drawing.Color;

namespace Apps.BaseData
{
    public class Byte2ImageSource
    {
        /// <summary>
        /// Binds the C runtime memcpy, with the count given in bytes. Resize uses it to copy a
        /// whole row at once when there is no horizontal scaling.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memcpy")]
        public unsafe static extern void Memcpy(byte* dest, byte* src, int count);

        /// <summary>
        /// Any name other than these two, null included, falls through to Gray8, so such input is
        /// treated as one byte per pixel.
        /// </summary>
        public static PixelFormat StringToPixelFormat(string name)
        {
            switch (name)
            {
                case "Gray8": return PixelFormats.Gray8;
                case "Rgb24": return PixelFormats.Rgb24;
                default: return PixelFormats.Gray8;
            }
        }
        /// <summary>
        /// The cached bitmap shared by all build methods of this instance. When size or format
        /// changes it is replaced by a new object, and a bitmap returned earlier no longer receives
        /// writes.
        /// </summary>
        private WriteableBitmap m_wbBitmap;
        /// <summary>
        /// Width, height and format that the cached bitmap was created with; each request is
        /// compared against them to decide whether the bitmap can be reused.
        /// </summary>
        private int m_nWidth;
        private int m_nHeight;
        private PixelFormat m_nPixelFormat = PixelFormats.Default;
        /// <summary>
        /// After this, the next Init or Built* call builds a new bitmap even if the size and format
        /// are unchanged.
        /// </summary>
        public void Clear()
        {
            m_wbBitmap = null;
        }
        /// <summary>
        /// Creates the bitmap at 96 DPI and records its size and format. A zero width or height
        /// returns early and leaves the previous fields and bitmap as they were. If construction
        /// throws, the bitmap becomes null while the new size stays recorded.
        /// </summary>
        public void InitImageSource(int nWidth, int nHeight, PixelFormat npixelFormat)
        {
            try
            {
                if (nWidth == 0 || nHeight == 0)
                {
                    return;
                }
                m_nWidth = nWidth;
                m_nHeight = nHeight;
                this.m_nPixelFormat = npixelFormat;
                m_wbBitmap = new WriteableBitmap(nWidth, nHeight, 96.0, 96.0, npixelFormat, null);
            }
            catch (Exception)
            {
                m_wbBitmap = null;
            }
            
        }

        /// <summary>
        /// Returns the cached bitmap when width, height and format all match and it exists;
        /// otherwise it rebuilds the bitmap through InitImageSource. Negative sizes return null and
        /// leave the cache untouched.
        /// </summary>
        public WriteableBitmap Init(int nWidth, int nHeight, PixelFormat npixelFormat)
        {
            try
            {
                if ((nWidth == this.m_nWidth) && (nHeight == this.m_nHeight) &&
                (npixelFormat == this.m_nPixelFormat) && (this.m_wbBitmap != null))
                {
                    return m_wbBitmap;
                }

                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                else
                {
                    InitImageSource(nWidth, nHeight, npixelFormat);
                }
                return m_wbBitmap;
            }
            catch (Exception)
            {
                m_wbBitmap = null;
                return null;
            }
        }

        /// <summary>
        /// Copies a tightly packed byte array into the cached bitmap, rebuilding the bitmap first
        /// when the size or format differs.
        /// </summary>
        public ImageSource BuiltImageSource(byte[] rawValues, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if ((nWidth == this.m_nWidth) && (nHeight == this.m_nHeight) &&
                (npixelFormats == this.m_nPixelFormat) && (this.m_wbBitmap != null))
            {
            }
            else
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                else
                {
                    InitImageSource(nWidth, nHeight, npixelFormats);
                }
            }

            try
            {
                // The array must hold exactly width*height*bitsPerPixel/8 bytes. For example,
                // 640x480 needs 307200 bytes in Gray8 and 921600 in Rgb24; any other length
                // returns null. A null array throws here and the catch turns that into null.
                if (m_wbBitmap == null || Math.Abs(rawValues.Length - nWidth * (double)nHeight * m_wbBitmap.Format.BitsPerPixel / 8) > 0.1)
                {
                    return null;
                }
                // The stride is PixelWidth times the bytes per pixel, with no row padding, which
                // matches the packed length checked above.
                m_wbBitmap.WritePixels(new Int32Rect(0, 0, nWidth, nHeight), rawValues, m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8, 0);
            }
            catch (Exception)
            {
                return null;
            }
            return m_wbBitmap;
        }


        /// <summary>
        /// Does not scale. Without a managed buffer, the string overload writes from the named
        /// shared memory straight into the bitmap; with one, the byte-array overload copies the
        /// buffer.
        /// </summary>
        public ImageSource BuiltImageSourceA(IImageData image)
        {
            if (image == null)
            {
                return null;
            }
            PixelFormat nPixelFormats = StringToPixelFormat(image.PixelFormat);
            // MemoryAddress is used as the name of the shared memory mapping.
            if (image.Buffer == null)
            {
                if (!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    return this.BuiltImageSource(image.MemoryAddress, image.Width, image.Height, nPixelFormats);
                }
                else
                {
                    return null;
                }
            }

            return BuiltImageSource(image.Buffer, image.Width, image.Height, nPixelFormats);
        }

        /// <summary>
        /// Selects the sampling branch in Resize and ResizeA.
        /// </summary>
        public enum Interpolation
        {
            NearestNeighbor = 0,
            Bilinear = 1
        }

        /// <summary>
        /// Scales the image to about width x height, then trims left/top by offSetX/YPixel and
        /// right/bottom by clipX/YPixel. The trims are given in source pixels and divided by the
        /// scale ratio to get display pixels.
        /// </summary>
        public ImageSource BuiltImageSourceA(IImageData image, int width, int height, int offSetXPixel=0, int offSetYPixel=0,int clipXPixel=0, int clipYPixel=0)
        {
            if (image == null)
            {
                return null;
            }

            IImageDataExtern imageExtern = image as IImageDataExtern;
            if (imageExtern != null)
            {
                // Conversion runs before the format is read, so the format and buffer checks below
                // see the data as the conversion left it.
                if (imageExtern.NeedConvertColor)
                {
                    this.CovertToClassImageSource(image);
                }
            }

            PixelFormat nPixelFormats = StringToPixelFormat(image.PixelFormat);
            // If the source is smaller than the requested size in either axis, it is shown 1:1 at
            // its own size and both rates become 1.
            if (image.Width < width || image.Height < height)
            {
                width = image.Width;
                height = image.Height;
            }
            // Example: a 2000x1000 image requested at 1000x500 gives rates of 2 and 2.
            // offSetXPixel 200 removes 100 display columns and clipXPixel 100 removes 50 more, so
            // the bitmap is 850 wide.
            double rateX = image.Width / (double)width;
            double rateY = image.Height / (double)height;
            int offSetX = (int)(offSetXPixel / rateX);
            int nWidth = width - offSetX;
            int offSetY = (int)(offSetYPixel / rateY);
            int nHeight = height - offSetY;

            int clipX = (int)(clipXPixel / rateX);
            nWidth = nWidth - clipX;
            int clipY = (int)(clipYPixel / rateY);
            nHeight = nHeight - clipY;


            // This local is the instance's cached bitmap from Init, so it is rebuilt only when the
            // trimmed size or the format changes.
            WriteableBitmap m_wbBitmap = Init(nWidth, nHeight, nPixelFormats);
            if (m_wbBitmap == null)
            {
                return null;
            }

            // StringToPixelFormat can only return Gray8 or Rgb24, so a pixel is 1 or 3 bytes.
            int bytePerChannel = nPixelFormats == PixelFormats.Gray8 ? 1 : 3;

            if (image.Buffer == null)
            {
                if(!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    // Five arguments select the instance overload, which copies the mapped pixels
                    // into a new array. It needs the cached bitmap set up above with the same
                    // bytes per pixel, otherwise it returns null. The result is stored on the
                    // image, so later calls skip the shared memory read.
                    image.Buffer = GetImageBufferByFileName(image.MemoryAddress,image.Width,image.Height, nPixelFormats, false);
                }
                else
                {
                    return null;
                }
            }

            if (image.Buffer == null)
            {
                return null;
            }

            // The buffer must be packed source-sized data, because Resize indexes it as rows of
            // image.Width pixels.
            if (image.Buffer.Length != (image.Width * image.Height * bytePerChannel))
            {
                return null;
            }

            // The back buffer stays locked through all the raw writes and is released only after
            // the dirty rectangle is marked, so WPF picks up the frame as a whole.
            m_wbBitmap.Lock();

            unsafe
            {
                // fixed pins the managed array so the garbage collector cannot move it while
                // Resize reads through the pointer on several threads.
                fixed (byte* pixels = image.Buffer)
                {
                    Resize(pixels, (byte*)m_wbBitmap.BackBuffer, image.Width, image.Height, width, height, Interpolation.NearestNeighbor, nPixelFormats, offSetXPixel, offSetYPixel,  clipXPixel, clipYPixel,nWidth, nHeight);
                }
            }

            // The dirty mark is skipped when trimming has left no area.
            if (nWidth > 0 && nHeight>0)
            {
                m_wbBitmap.AddDirtyRect(new Int32Rect(0, 0, nWidth, nHeight));
            }
            m_wbBitmap.Unlock();
            return m_wbBitmap;
        }


        /// <summary>
        /// Builds a Bgra32 overlay of width x height in which every coloured pixel gets the same
        /// alpha. It uses the same cached bitmap, switched to Bgra32.
        /// </summary>
        public ImageSource BuiltBgraImageSource(IImageData image, int width, int height,byte transparency)
        {
            if (image == null)
            {
                return null;
            }
            PixelFormat nPixelFormats = StringToPixelFormat(image.PixelFormat);
            WriteableBitmap m_wbBitmap = Init(width, height, PixelFormats.Bgra32);
            if (m_wbBitmap == null)
            {
                return null;
            }

            if (image.Buffer == null)
            {
                if (!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    // Four arguments bind to the static overload, because an exact match wins over
                    // the instance overload, which would need its optional isDirect filled in. The
                    // static overload always copies, does not check the header flag byte and does
                    // not need the cached bitmap.
                    image.Buffer = GetImageBufferByFileName(image.MemoryAddress, image.Width, image.Height, nPixelFormats);
                }
                else
                {
                    return null;
                }
            }

            int bytePerChannel = nPixelFormats == PixelFormats.Gray8 ? 1 : 3;

            if (image.Buffer == null)
            {
                return null;
            }


            if (image.Buffer.Length != (image.Width * image.Height * bytePerChannel))
            {
                return null;
            }

            int totalPixel = image.Width * image.Height;
            byte[] bgraBuffer = new byte[totalPixel * 4];
            // Gray8 pixels with value zero stay all-zero BGRA and so are fully transparent. Any
            // non-zero value v becomes (v, v, v, transparency).
            if (nPixelFormats == PixelFormats.Gray8)
            {
                for (int i = 0; i < totalPixel; i++)
                {
                    if (image.Buffer[i] != 0)
                    {
                        bgraBuffer[4 * i] = image.Buffer[i];
                        bgraBuffer[4 * i + 1] = image.Buffer[i];
                        bgraBuffer[4 * i + 2] = image.Buffer[i];
                        bgraBuffer[4 * i + 3] = transparency;
                    }
                    
                }
            }
            else
            {
                // Rgb24 stores R,G,B and Bgra32 stores B,G,R,A, hence the reversed indices; source
                // bytes 10,20,30 become 30,20,10,transparency. Every pixel gets the alpha here,
                // black ones included.
                for (int i = 0; i < totalPixel; i++)
                {
                 bgraBuffer[4 * i] = image.Buffer[3 * i+2];
                 bgraBuffer[4 * i + 1] = image.Buffer[3 * i+1];
                 bgraBuffer[4 * i + 2] = image.Buffer[3 * i];
                 bgraBuffer[4 * i + 3] = transparency;
                }
            }

            m_wbBitmap.Lock();

            unsafe
            {
                fixed (byte* pixels = bgraBuffer)
                {
                    // The converted buffer always has 4 bytes per pixel, so Resize is given Bgra32
                    // and the full width x height with no trimming.
                    Resize(pixels, (byte*)m_wbBitmap.BackBuffer, image.Width, image.Height, width, height, Interpolation.NearestNeighbor, PixelFormats.Bgra32,0,0,0,0,width,height);
                }
            }

            m_wbBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            m_wbBitmap.Unlock();
            return m_wbBitmap;
        }


        /// <summary>
        /// Recolours a Gray8 label image in place. The buffer is replaced by an Rgb24 array where
        /// each non-zero value takes its table colour and zero stays black. Images that are not
        /// Gray8 are left untouched.
        /// </summary>
        public void CovertToClassImageSource(IImageData image)
        {
            if (image == null)
            {
                return;
            }

            PixelFormat nPixelFormat = StringToPixelFormat(image.PixelFormat);
            if (nPixelFormat == PixelFormats.Gray8)
            {
                if (image.Buffer == null)
                {
                    if (!string.IsNullOrEmpty(image.MemoryAddress))
                    {

                        {
                            // Four arguments bind to the static copying overload.
                            image.Buffer = GetImageBufferByFileName(image.MemoryAddress, image.Width, image.Height, nPixelFormat);
                        }

                    }
                    else
                    {
                        return;
                    }
                }
                if (image.Buffer == null)
                {
                    return;
                }
                // The buffer must hold exactly one byte per pixel before it is expanded to three.
                if (image.Buffer.Length != (image.Width * image.Height))
                {
                    return;
                }
                int totalPixels = image.Width * image.Height;
                int threeChannelSize = totalPixels * 3;
                byte[] newBuffer = new byte[threeChannelSize];


                // Work is split into chunks of 5000 pixels, one chunk per parallel iteration. For
                // example, 12000 pixels gives 3 chunks, and the last covers 10000 to 11999 and
                // stops at the break. Each index belongs to exactly one chunk, so the shared
                // output array needs no locking.
                int initStageNum = (int)Math.Ceiling(totalPixels / 5000.0);
                Parallel.For(0, initStageNum, (i) =>
                {
                    int start = i * 5000;
                    for (int j = start, length = start + 5000; j < length; j++)
                    {
                        if (j >= totalPixels)
                        {
                            break;
                        }
                        

                        byte eleOri = image.Buffer[j];
                        if (eleOri != 0)
                        {
                            Color cl = this.GetCategoryColor(eleOri);

                            int threeElementStartIdx = 3 * j;
                            newBuffer[threeElementStartIdx] = cl.R;
                            newBuffer[threeElementStartIdx + 1] = cl.G;
                            newBuffer[threeElementStartIdx + 2] = cl.B;
                        }
                    }
                }
                );
                // Parallel.For returns only after every iteration has finished, so the swapped-in
                // buffer is complete.
                image.Buffer = newBuffer;
                IImageDataExtern imageExtern = image as IImageDataExtern;
                if (imageExtern != null)
                {
                    // The format name is switched to Rgb24 only for images that are
                    // IImageDataExtern.
                    imageExtern.SetPixelFormat("Rgb24");
                }
            }
        }

        /// <summary>
        /// Reverse lookup of the colour table. It scans the entries and returns the key of the
        /// first one equal to the colour, or -1 when there is none, as for the grey fallback
        /// colours given to values outside 1 to 32.
        /// </summary>
        public int GetClassImageGrayVal(Color color)
        {
            foreach (var item in ColorTable)
            {
                if (item.Value == color)
                {
                    return item.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Produces an Rgb24 bitmap: Gray8 label data is recoloured through the table, and Rgb24
        /// data is used as is. A width or height of 0 keeps the source size; otherwise the data is
        /// nearest-neighbour scaled with ResizeA.
        /// </summary>
        public ImageSource BuiltRgbImageSource(IImageData image, int width = 0, int height = 0)
        {
            if (image == null)
            {
                return null;
            }
            PixelFormat nPixelFormats = StringToPixelFormat(image.PixelFormat);


            if (image.Buffer == null)
            {
                if (!string.IsNullOrEmpty(image.MemoryAddress))
                {
                    image.Buffer = GetImageBufferByFileName(image.MemoryAddress, image.Width, image.Height, nPixelFormats);
                }
                else
                {
                    return null;
                }
            }

            if (image.Buffer == null)
            {
                return null;
            }

            int bytePerChannel = nPixelFormats == PixelFormats.Gray8 ? 1 : 3;
            if (image.Buffer.Length != (image.Width * image.Height * bytePerChannel))
            {
                return null;
            }

            int totalPixels = image.Width * image.Height;
            int threeChannelSize = totalPixels * 3;
            byte[] newBuffer = null;
            if (nPixelFormats == PixelFormats.Gray8)
            {
                newBuffer = new byte[threeChannelSize];

                // An exception inside the parallel loop is swallowed. Pixels not yet written stay
                // black and the method goes on with the partial buffer.
                try
                {

                    Parallel.For(0, totalPixels, (i) =>
                    {
                        byte eleOri = image.Buffer[i];
                        if (eleOri != 0)
                        {
                            Color cl = this.GetCategoryColor(eleOri);
                            int threeElementStartIdx = 3 * i;
                            newBuffer[threeElementStartIdx] = cl.R;
                            newBuffer[threeElementStartIdx + 1] = cl.G;
                            newBuffer[threeElementStartIdx + 2] = cl.B;
                        }
                    }
                    );
                }
                catch
                { }
            }

            else
            {
                // No copy is made; newBuffer is the image's own array.
                newBuffer = image.Buffer;
            }


            if (height == 0 || width == 0)
            {
                // This path goes through the byte-array overload, which resizes the cached bitmap
                // to the source size.
                return BuiltImageSource(newBuffer, image.Width, image.Height, PixelFormats.Rgb24);
            }

            WriteableBitmap m_wbBitmap = Init(width, height, PixelFormats.Rgb24);
            if (m_wbBitmap == null)
            {
                return null;
            }

            m_wbBitmap.Lock();

            unsafe
            {
                fixed (byte* pixels = newBuffer)
                {
                    ResizeA(pixels, (byte*)m_wbBitmap.BackBuffer, image.Width, image.Height, width, height, Interpolation.NearestNeighbor, PixelFormats.Rgb24);
                }
            }

            m_wbBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            m_wbBitmap.Unlock();
            return m_wbBitmap;
        }

        /// <summary>
        /// Nearest-neighbour scaling of a packed source into a destination whose rows are padded to
        /// four bytes, without offsets. Destination row y reads source row (int)(y*ys), and columns
        /// step by xs; scaling 1000 to 500 wide gives xs 2, so destination columns read source
        /// columns 0, 2, 4 and so on.
        /// </summary>
        public static unsafe void ResizeA(byte* pixels, byte* bufferptr, int widthSource,
          int heightSource, int width, int height,
          Interpolation interpolation, PixelFormat pixelFormat)
        {
            int channel = pixelFormat.BitsPerPixel / 8;
            int strideSource = widthSource * pixelFormat.BitsPerPixel / 8;
            // Destination rows are rounded up to a multiple of 4 bytes; Rgb24 at width 301 needs
            // 903 bytes and is padded to 904.
            int stride = (int)Math.Ceiling(width * (double)pixelFormat.BitsPerPixel / 32) * 4;
            float xs = (float)widthSource / width, ys = (float)heightSource / height;

            if (interpolation == Interpolation.NearestNeighbor)
            {
                int dlen = width * channel;
                // Rows do not depend on each other, so they are filled in parallel, and each
                // iteration writes only its own destination row.
                Parallel.For(0, height,
                    y =>
                    {
                        byte* psthead = pixels + (int)(ys * y) * strideSource;
                        byte* buft = bufferptr + y * stride;
                        double sx = 0;
                        byte* end = dlen + buft;
                        for (byte* i = buft; i < end; i += channel)
                        {
                            byte* pp = psthead + (int)sx * channel;
                            sx += xs;
                            for (int j = 0; j < channel; j++)
                            {
                                *(i + j) = *(pp + j);
                            }
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Builds the shared colour table once, before any instance uses it. The key is l*4+h+1
        /// with h from 0 to 3 and l from 0 to 7, so keys 1 to 32 each appear exactly once. The hue
        /// is h*70 plus OffsetTable[l].Item1 plus 60, which stays between 60 and 323, and Item2 and
        /// Item3 supply saturation and value.
        /// </summary>
        static Byte2ImageSource()
        {
            ColorTable = new Dictionary<byte, Color>();
            OffsetTable = new Dictionary<int, Tuple<int, double, double>>()
            {
                {0,new Tuple<int, double, double>(0,1.0, 1.0)},
                {1,new Tuple<int, double, double>(0,1.0, 0.5)},
                {2,new Tuple<int, double, double>(35,0.5, 1.0)},
                {3,new Tuple<int, double, double>(35,0.5, 1.0)},
                {4,new Tuple<int, double, double>(17,0.5, 0.5)},
                {5,new Tuple<int, double, double>(17,0.5, 0.5)},
                {6,new Tuple<int, double, double>(53,0.5, 0.5)},
                {7,new Tuple<int, double, double>(53,0.5, 0.5)}
            };
            for (byte h = 0; h < 4; h++)
            {
                for (byte l = 0; l < 8; l++)
                {
                    // Example: h=0 and l=0 give key 1 with hue 60, saturation 1 and value 1, which
                    // ColorFromHSV turns into (255,255,0).
                    ColorTable.Add((byte)(l * 4 + h + 1), ColorFromHSV(h * 70 + OffsetTable[l].Item1 + 60, OffsetTable[l].Item2, OffsetTable[l].Item3));
                }
            }
        }


        /// <summary>
        /// Values 1 to 32 get their table colour. Any other value becomes an opaque grey with that
        /// value in all three channels, so 200 becomes (200,200,200).
        /// </summary>
        private Color GetCategoryColor(byte mono)
        {
            Color cl;
            if (ColorTable.TryGetValue(mono, out cl))
            {
                return cl;
            }
            else
            {
                return Color.FromArgb(255, mono, mono, mono);
            }
        }

        /// <summary>
        /// Static and filled by the static constructor; the parallel recolouring loops read it
        /// concurrently without locking.
        /// </summary>
        public static Dictionary<byte, Color> ColorTable;
        public static Dictionary<int, Tuple<int, double, double>> OffsetTable;
        /// <summary>
        /// HSV to RGB with hue in degrees and saturation and value in 0 to 1; hi is the 60-degree
        /// sector and f the position inside it. Convert.ToInt32 rounds halves to even. Example: hue
        /// 270 gives hi 4 and f 0.5, so v is 255, p is 0 and t is 127.5 rounded to 128, which
        /// yields (128,0,255).
        /// </summary>
        public static Color ColorFromHSV(double hue, double saturation, double value)
        {


            // The modulo wraps hues of 360 and above back to sector 0.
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

        /// <summary>
        /// Nearest-neighbour copy from a packed source of widthSource x heightSource into a back
        /// buffer of fwidth x fheight. It samples at scale widthSource/width by
        /// heightSource/height, starting at source offset offx, offy.
        /// </summary>
        public unsafe static void Resize(byte* pixels, byte* bufferptr, int widthSource,
         int heightSource, int width, int height,
         Interpolation interpolation, PixelFormat pixelFormat, int offx = 0, int offy = 0,
          int clipXPixel = 0, int clipYPixel = 0, int fwidth = 0,int fheight = 0)
        {
            int channel = pixelFormat.BitsPerPixel / 8;
            int strideSource = widthSource * channel;
            // The stride comes from the trimmed width fwidth, rounded up to 4 bytes; Gray8 at 850
            // wide gives 852.
            int stride = (int)Math.Ceiling(fwidth * (double)pixelFormat.BitsPerPixel / 32) * 4;
            double xs = (double)widthSource / width, ys = (double)heightSource / height;

            if (interpolation == Interpolation.NearestNeighbor)
            {
                int dlen = fwidth * channel;

                // Offsets are snapped to a multiple of the scale so sampling stays on the same
                // grid as an untrimmed image; with xs 2, offx 201 becomes floor(100.5)*2 = 200.
                offx = (int)(Math.Floor(offx / xs) * xs);
                offy = (int)(Math.Floor(offy / ys) * ys);

                // At horizontal scale 1, each destination row is one contiguous run of dlen source
                // bytes, so a single memcpy replaces the per-pixel loop. Rows are still picked
                // through ys.
                if (xs == 1)
                {
                    Parallel.For(0, fheight,
                 (y) =>
                 {
                     // With ys 2, offy 200 and y 10, the source row read is 220.
                     byte* psthead = pixels + (int)(ys * y + offy) * strideSource + offx * channel;
                     Memcpy(bufferptr + y * stride, psthead, dlen);
                 });
                }
                else
                {
                    Parallel.For(0, fheight,
                 (y) =>
                 {
                     byte* psthead = pixels + (int)(ys * y + offy) * strideSource + offx * channel;

                     byte* buft = bufferptr + y * stride;

                     // sxA adds xs for each pixel and is truncated, so destination pixel k reads
                     // roughly source column offx + k*xs.
                     double sxA = 0;
                     byte* end = dlen + buft;
                     for (byte* i = buft; i < end; i += channel)
                     {
                         byte* pp = psthead + (int)sxA * channel;
                         sxA += xs;
                         for (int j = 0; j < channel; j++)
                         {
                             *(i + j) = *(pp + j);
                         }
                     }
                 }
                 );
                }


            }


        }

        /// <summary>
        /// Writes dataLenth bytes from a native pointer into the cached bitmap, rebuilding it if
        /// needed. Exceptions are swallowed, and the bitmap is returned whether or not the write
        /// happened.
        /// </summary>
        public ImageSource BuiltImageSource(IntPtr imageData, int dataLenth, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if ((nWidth == this.m_nWidth) && (nHeight == this.m_nHeight) &&
                (npixelFormats == this.m_nPixelFormat) && (this.m_wbBitmap != null))
            {
            }
            else
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                else
                {
                    InitImageSource(nWidth, nHeight, npixelFormats);
                }
            }

            try
            {
                if (m_wbBitmap != null)
                {
                    // The stride is the packed row size, so the pointer must supply nHeight such
                    // rows within dataLenth bytes.
                    m_wbBitmap.WritePixels(new Int32Rect(0, 0, nWidth, nHeight), imageData, dataLenth, m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8);
                }
            }
            catch
            {
            }
            return m_wbBitmap;
        }

        /// <summary>
        /// Prepares the cached bitmap, then has the shared memory written straight into it. The
        /// result of that read is ignored, so the bitmap is returned either way.
        /// </summary>
        public ImageSource BuiltImageSource(string fileName, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            if ((nWidth == this.m_nWidth) && (nHeight == this.m_nHeight) &&
                (npixelFormats == this.m_nPixelFormat) && (this.m_wbBitmap != null))
            {
            }
            else
            {
                if (nWidth < 0 || nHeight < 0)
                {
                    return null;
                }
                else
                {
                    InitImageSource(nWidth, nHeight, npixelFormats);
                }
            }

           this.GetImageBufferByFileName(fileName, nWidth, nHeight, npixelFormats, true);

            return m_wbBitmap;
        }

        /// <summary>
        /// 获取文件映射的数据
        /// </summary>
        /// <param name="isDirect">true:直接使用控件的图像内存;false:copy控件内存数据作为函数返回</param>
        public byte[] GetImageBufferByFileName(string fileName, int nWidth, int nHeight, PixelFormat npixelFormats, bool isDirect = true)
        {
            // Bytes 0 to 3 of the mapping hold the data length as an Int32, byte 8 must be 0, and
            // the pixels start at this offset. The header is read through a small view that is
            // unmapped at once; a second view then covers header plus data.
            int offet = 16;
            IntPtr ptr_FileMapping = IntPtr.Zero;
            IntPtr ptr_mmf_val = IntPtr.Zero;
            try
            {
                // Both branches run the same steps and differ only in passing the numeric
                // arguments as long or as int.
                if (MemoryHelper.Is64)
                {
                    byte[] datahead = new byte[9];
                    long sharelen64 = datahead.Length;
                    ptr_FileMapping = MemoryHelper.OpenFileMapping(4L, false, fileName);
                    if (ptr_FileMapping == IntPtr.Zero)
                    {
                        return null;//文件打开失败
                    }
                    ptr_mmf_val = MemoryHelper.MapViewOfFile(ptr_FileMapping, 4L, 0, 0, new IntPtr(sharelen64));
                    if (ptr_mmf_val == IntPtr.Zero)
                    {
                        return null;//映射失败
                    }

                    Marshal.Copy(ptr_mmf_val, datahead, 0, datahead.Length);

                    if (ptr_mmf_val != IntPtr.Zero)
                    {
                        MemoryHelper.UnmapViewOfFile(ptr_mmf_val);
                    }

                    if (datahead[8] != 0)//是否可用
                    {
                        return null;//不可用
                    }

                    int Lenth = BitConverter.ToInt32(datahead, 0);//数据长度

                    if (Lenth < 0)
                    {
                        return null;
                    }

                    // The header length must equal width*height for Gray8 and three times that for
                    // any other format.
                    if (npixelFormats == PixelFormats.Gray8)
                    {
                        if (Lenth != nWidth * nHeight)//数据长度与宽高不符
                        {
                            return null;
                        }
                    }
                    else if (Lenth != nWidth * nHeight * 3)//数据长度与宽高不符
                    {
                        return null;
                    }

                    sharelen64 = Lenth + offet;  //head+Lenth


                    ptr_mmf_val = MemoryHelper.MapViewOfFile(ptr_FileMapping, 4L, 0, 0, new IntPtr(sharelen64));
                    if (ptr_mmf_val == IntPtr.Zero)
                    {
                        return null;//主机图像映射失败
                    }
                    byte[] buffer = null;
                    // Both modes need the cached bitmap, and its bytes per pixel must agree with
                    // the header length.
                    if (m_wbBitmap == null)
                    {
                        return null;
                    }
                    if (Lenth != nWidth * nHeight * (m_wbBitmap.Format.BitsPerPixel / 8))
                    {
                        return null;
                    }

                    // Direct mode writes the mapped pixels into the cached bitmap and returns
                    // null. Copy mode leaves the bitmap untouched and returns a new array.
                    if (isDirect)
                    {
                        m_wbBitmap.WritePixels(new Int32Rect(0, 0, nWidth, nHeight), ptr_mmf_val + offet, Lenth, m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8);
                    }
                    else
                    {
                        buffer = ExternalCallHelper.IntPtr2Bytes(ptr_mmf_val + offet, Lenth);
                    }
                    return buffer;
                }
                else
                {
                    byte[] datahead = new byte[9];
                    int sharelen = datahead.Length;
                    ptr_FileMapping = MemoryHelper.OpenFileMapping(4, false, fileName);
                    if (ptr_FileMapping == IntPtr.Zero)
                    {
                        return null;//文件打开失败
                    }
                    ptr_mmf_val = MemoryHelper.MapViewOfFile(ptr_FileMapping, 4, 0, 0, new IntPtr(sharelen));
                    if (ptr_mmf_val == IntPtr.Zero)
                    {
                        return null;//映射失败
                    }

                    Marshal.Copy(ptr_mmf_val, datahead, 0, datahead.Length);

                    if (ptr_mmf_val != IntPtr.Zero)
                    {
                        MemoryHelper.UnmapViewOfFile(ptr_mmf_val);
                    }

                    if (datahead[8] != 0)//是否可用
                    {
                        return null;//不可用
                    }

                    int Lenth = BitConverter.ToInt32(datahead, 0);//数据长度

                    if (Lenth < 0)
                    {
                        return null;
                    }

                    if (npixelFormats == PixelFormats.Gray8)
                    {
                        if (Lenth != nWidth * nHeight)//数据长度与宽高不符
                        {
                            return null;
                        }
                    }
                    else if (Lenth != nWidth * nHeight * 3)//数据长度与宽高不符
                    {
                        return null;
                    }

                    sharelen = Lenth + offet;  //head+Lenth


                    ptr_mmf_val = MemoryHelper.MapViewOfFile(ptr_FileMapping, 4, 0, 0, new IntPtr(sharelen));
                    if (ptr_mmf_val == IntPtr.Zero)
                    {
                        return null;//主机图像映射失败
                    }
                    byte[] buffer = null;
                    if (m_wbBitmap == null)
                    {
                        return null;
                    }
                    if (Lenth != nWidth * nHeight * (m_wbBitmap.Format.BitsPerPixel / 8))
                    {
                        return null;
                    }

                    if (isDirect)
                    {
                        m_wbBitmap.WritePixels(new Int32Rect(0, 0, nWidth, nHeight), ptr_mmf_val + offet, Lenth, m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8);
                    }
                    else
                    {
                        buffer = ExternalCallHelper.IntPtr2Bytes(ptr_mmf_val + offet, Lenth);
                    }

                    
                    return buffer;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                // Runs on every exit path: releases whatever view ptr_mmf_val holds and closes the
                // mapping handle.
                if (ptr_mmf_val != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(ptr_mmf_val);
                }
                if (ptr_FileMapping != IntPtr.Zero)
                {
                    MemoryHelper.CloseHandle(ptr_FileMapping);
                }

            }
        }

        /// <summary>
        /// 获取文件映射的数据
        /// </summary>
        public static byte[] GetImageBufferByFileName(string fileName, int nWidth, int nHeight, PixelFormat npixelFormats)
        {
            // Reads only the 4-byte length header and does not check byte 8 or need a bitmap; it
            // always returns a copied array, or null on any failure.
            int offet = 16;
            IntPtr ptr_FileMapping = IntPtr.Zero;
            try
            {
                byte[] datahead = new byte[4];
                uint sharelen = (uint)datahead.Length;
                ptr_FileMapping = MemoryHelper.OpenFileMapping(4, false, fileName);
                if (ptr_FileMapping == IntPtr.Zero)
                {
                    return null;//文件打开失败
                }
                IntPtr ptr_mmf_val = MemoryHelper.MapViewOfFile(ptr_FileMapping, 4, 0, 0, new IntPtr(sharelen));
                if (ptr_mmf_val == IntPtr.Zero)
                {
                    return null;//映射失败
                }

                Marshal.Copy(ptr_mmf_val, datahead, 0, datahead.Length);

                if (ptr_mmf_val != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(ptr_mmf_val);
                }
                int Lenth = BitConverter.ToInt32(datahead, 0);//数据长度

                if (Lenth < 0)
                {
                    return null;
                }

                if (npixelFormats == PixelFormats.Gray8)
                {
                    if (Lenth != nWidth * nHeight)//数据长度与宽高不符
                    {
                        return null;
                    }
                }
                else if (Lenth != nWidth * nHeight * 3)//数据长度与宽高不符
                {
                    return null;
                }

                sharelen = (uint)(Lenth + offet);  //head+Lenth

                // The second view covers the header and data, so the copy starting at the offset
                // stays inside the mapped range.
                ptr_mmf_val = MemoryHelper.MapViewOfFile(ptr_FileMapping, 4, 0, 0, new IntPtr(sharelen));
                if (ptr_mmf_val == IntPtr.Zero)
                {
                    return null; ;//主机图像映射失败
                }
                byte[] buffer = ExternalCallHelper.IntPtr2Bytes(ptr_mmf_val + offet, Lenth);
                if (ptr_mmf_val != IntPtr.Zero)
                {
                    MemoryHelper.UnmapViewOfFile(ptr_mmf_val);
                }
                return buffer;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (ptr_FileMapping != IntPtr.Zero)
                {
                    MemoryHelper.CloseHandle(ptr_FileMapping);
                }
            }
        }

        /// <summary>
        /// Copies image.Buffer into the cached bitmap at the image's own size. There is no null
        /// check on image or its Buffer, so a null makes this throw to the caller rather than
        /// return null.
        /// </summary>
        public ImageSource BuiltImageSource(IImageData image)
        {
            PixelFormat nPixelFormats = StringToPixelFormat(image.PixelFormat);
            int bytePerChannel = nPixelFormats == PixelFormats.Gray8 ? 1 : 3;

            // The length is checked before the bitmap is touched, so a mismatched buffer leaves
            // the cache as it was.
            if (image.Buffer.Length != (image.Width * image.Height * bytePerChannel))
            {
                return null;
            }

            if ((image.Width == this.m_nWidth) && (image.Height == this.m_nHeight) &&
                (nPixelFormats == this.m_nPixelFormat) && (this.m_wbBitmap != null))
            {
            }
            else
            {
                if (image.Width < 0 || image.Height < 0)
                {
                    return null;
                }
                else
                {
                    InitImageSource(image.Width, image.Height, nPixelFormats);
                }
            }

            try
            {

                if (m_wbBitmap != null)
                {
                    m_wbBitmap.WritePixels(new Int32Rect(0, 0,image.Width, image.Height), image.Buffer, m_wbBitmap.PixelWidth * m_wbBitmap.Format.BitsPerPixel / 8, 0);
                }
            }
            catch (Exception )//没有必要记录日志
            {
                return null;
            }
            return m_wbBitmap;
        }
    }
}
