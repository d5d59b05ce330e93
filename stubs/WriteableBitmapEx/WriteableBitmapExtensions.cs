// Stand-in for the WriteableBitmapEx package (not served): only Clear() and
// DrawPolyline(int[], Color), which the image view uses on its 32-bit (Bgra32) point layer.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// Sets every pixel of a 32-bit bitmap to transparent.
        /// </summary>
        public static unsafe void Clear(this WriteableBitmap bmp)
        {
            bmp.Lock();
            try
            {
                byte* row = (byte*)bmp.BackBuffer;
                int width = bmp.PixelWidth, height = bmp.PixelHeight, stride = bmp.BackBufferStride;
                for (int y = 0; y < height; y++, row += stride)
                {
                    int* p = (int*)row;
                    for (int x = 0; x < width; x++)
                        p[x] = 0;
                }
                if (width > 0 && height > 0)
                    bmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
            }
            finally
            {
                bmp.Unlock();
            }
        }

        /// <summary>
        /// Draws straight lines through the points x0,y0,x1,y1,... of a 32-bit bitmap in the given
        /// colour (premultiplied). Pixels outside the bitmap are skipped.
        /// </summary>
        public static unsafe void DrawPolyline(this WriteableBitmap bmp, int[] points, Color color)
        {
            if (points == null || points.Length < 4)
                return;
            int a = color.A;
            int c = (a << 24) | ((color.R * a / 255) << 16) | ((color.G * a / 255) << 8) | (color.B * a / 255);
            bmp.Lock();
            try
            {
                byte* buffer = (byte*)bmp.BackBuffer;
                int width = bmp.PixelWidth, height = bmp.PixelHeight, stride = bmp.BackBufferStride;
                for (int i = 0; i + 3 < points.Length; i += 2)
                {
                    int x0 = points[i], y0 = points[i + 1], x1 = points[i + 2], y1 = points[i + 3];
                    int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
                    int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
                    int err = dx + dy;
                    while (true)
                    {
                        if (x0 >= 0 && x0 < width && y0 >= 0 && y0 < height)
                            ((int*)(buffer + y0 * stride))[x0] = c;
                        if (x0 == x1 && y0 == y1)
                            break;
                        int e2 = 2 * err;
                        if (e2 >= dy) { err += dy; x0 += sx; }
                        if (e2 <= dx) { err += dx; y0 += sy; }
                    }
                }
                if (width > 0 && height > 0)
                    bmp.AddDirtyRect(new Int32Rect(0, 0, width, height));
            }
            finally
            {
                bmp.Unlock();
            }
        }
    }
}
