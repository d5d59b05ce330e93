using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace VMBaseControls.Base.ImageView.Shape
{
    /// <summary>
    /// Drawing half of MultiPointShape: every buffered point becomes one pixel of an image-sized
    /// Bgra32 bitmap, and the queued rectangles are drawn as RectShapes.
    /// </summary>
    public partial class MultiPointShape
    {
        /// <summary>
        /// Redraws the container from the buffers. Micro points keep their own ARGB colour.
        /// Outline data is a packed IMVS_PATMATCH_POINT_INFO array; as in the saved result image,
        /// a truncated score of 0 takes the OK colour, 1 the NG colour and any other red, with the
        /// alpha of ExternOpacity. Nothing is drawn before the template or the image size is known.
        /// </summary>
        private unsafe void CreatPointK()
        {
            if (container == null)
                return;
            container.Children.Clear();
            int width = ImageSourceWidth;
            int height = ImageSourceHeight;
            if (width <= 0 || height <= 0)
                return;

            byte[] pixels = new byte[width * height * 4];
            for (int i = 0; i < PointLenth; i++)
            {
                SetPixel(pixels, width, height, PointX_Buffer[i], PointY_Buffer[i], PointColor_Buffer[i]);
            }

            int alpha = ((int)(ExternOpacity * 255)) << 24;
            for (int n = 0; n < ExternPoint_Buffer.Count; n++)
            {
                byte[] outline = ExternPoint_Buffer[n];
                if (outline == null)
                    continue;
                int okColor = alpha | ((n < ExternPoint_Buffer_OkColor.Count ? ExternPoint_Buffer_OkColor[n] : DefaultOkColor) & 0xFFFFFF);
                int ngColor = alpha | ((n < ExternPoint_Buffer_NgColor.Count ? ExternPoint_Buffer_NgColor[n] : DefaultNgColor) & 0xFFFFFF);
                int middleColor = alpha | 0xFF0000;
                int count = outline.Length / sizeof(IMVS_PATMATCH_POINT_INFO);
                fixed (byte* data = outline)
                {
                    IMVS_PATMATCH_POINT_INFO* point = (IMVS_PATMATCH_POINT_INFO*)data;
                    for (int i = 0; i < count; i++, point++)
                    {
                        int score = (int)point->MatchOutlineScore;
                        int color = score == 0 ? okColor : score == 1 ? ngColor : middleColor;
                        SetPixel(pixels, width, height, point->MatchOutlineX, point->MatchOutlineY, color);
                    }
                }
            }

            Image image = new Image()
            {
                Source = b2SConvertor.BuiltImageSource(pixels, width, height, PixelFormats.Bgra32),
                Width = width * ControlToImageRadio,
                Height = height * ControlToImageRadio,
                Stretch = Stretch.Fill,
                IsHitTestVisible = false
            };
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
            container.Children.Add(image);

            foreach (var rectangle in ShapeList.OfType<VMControls.RenderInterface.IRectangle>())
            {
                var shape = RectShape.GetRectGeometry(rectangle, width, height, ControlToImageRadio, ThicknessScale);
                if (shape != null)
                    container.Children.Add(shape);
            }
        }

        /// <summary>
        /// Writes an ARGB colour into the Bgra32 buffer; points outside the image are skipped.
        /// </summary>
        private static void SetPixel(byte[] pixels, int width, int height, float x, float y, int color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
                return;
            int index = ((int)y * width + (int)x) * 4;
            pixels[index] = (byte)color;
            pixels[index + 1] = (byte)(color >> 8);
            pixels[index + 2] = (byte)(color >> 16);
            pixels[index + 3] = (byte)(color >> 24);
        }
    }
}
