/*
 * Draws text in any installed font onto an OpenCV Mat. The text is first measured and drawn white
 * on black into a System.Drawing bitmap. The bitmap's pixels are then wrapped as a Mat and turned
 * into a gray mask. The colour is painted into the part of the image that the text box covers.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace OpenCvSharp.Extensions
{
    /// <summary>
    /// 在 Mat 上绘制文本（支持中文等任意系统字体），字形由 System.Drawing 绘制
    /// </summary>
    public static class MatTextExtensions
    {
        /// <summary>
        /// org 为文本左上角，文本中的换行分行绘制；超出图像的部分被裁掉
        /// </summary>
        public static void PutTextZh(this Mat img, string text, OpenCvSharp.Point org, int fontSize, Scalar color, string fontFamily)
        {
            // A null image or empty text draws nothing.
            if (img == null || string.IsNullOrEmpty(text))
            {
                return;
            }

            using (var font = new Font(fontFamily, fontSize, GraphicsUnit.Pixel))
            {
                System.Drawing.Size size;
                // Measuring needs a Graphics, so a 1x1 bitmap serves only for that.
                using (var probe = new Bitmap(1, 1))
                using (var g = Graphics.FromImage(probe))
                {
                    // Rounds the measured size up, so the bitmap holds every glyph pixel.
                    size = System.Drawing.Size.Ceiling(g.MeasureString(text, font));
                }

                var box = new OpenCvSharp.Rect(org.X, org.Y, size.Width, size.Height);
                // Example: org (-10, 5), text 40x20, image 100x100 gives the clip (0, 5, 30, 20).
                // The mask is then cut from (10, 0).
                var clip = box & new OpenCvSharp.Rect(0, 0, img.Width, img.Height);
                // A text box wholly outside the image draws nothing.
                if (clip.Width <= 0 || clip.Height <= 0)
                {
                    return;
                }

                using (var bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb))
                {
                    using (var g = Graphics.FromImage(bmp))
                    {
                        g.Clear(System.Drawing.Color.Black);
                        // Single-bit rendering leaves every pixel either black or white, so the
                        // mask has no partly covered edges.
                        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        g.DrawString(text, font, Brushes.White, 0, 0);
                    }

                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, size.Width, size.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    try
                    {
                        // The Mat reads the locked bitmap memory in place, with its stride; it is
                        // disposed before UnlockBits runs.
                        using (var glyphs = Mat.FromPixelData(size.Height, size.Width, MatType.CV_8UC3, data.Scan0, data.Stride))
                        using (var mask = glyphs.CvtColor(ColorConversionCodes.BGR2GRAY))
                        using (var maskRoi = new Mat(mask, new OpenCvSharp.Rect(clip.X - org.X, clip.Y - org.Y, clip.Width, clip.Height)))
                        using (var target = new Mat(img, clip))
                        {
                            // Only pixels where the mask is nonzero, the glyph pixels, get the
                            // colour.
                            target.SetTo(color, maskRoi);
                        }
                    }
                    finally
                    {
                        bmp.UnlockBits(data);
                    }
                }
            }
        }
    }
}
