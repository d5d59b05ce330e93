/*
 * Routes a batch of shape objects into a render item source and provides color and text-measuring
 * helpers. DrawShapes looks at the first shape's type to find the one interface it implements that
 * derives from IShape, then picks a path. Texts are merged into a single MultiText item by
 * PretreatTexts. Outline points, micro points and large low-quality rectangle batches are appended
 * to the collections of the first IMultiPoint already in the item source. Every other shape is
 * added as its own item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    public static class DrawShapeHelper
    {

        public static void DrawShapes(List<object> shapes, IList<object> itemsource, ImageViewBox imageView,bool isLowQuality=false)
        {
            try
            {
                if (shapes == null || shapes.Count < 1 || itemsource == null) return;
                Type shapeType = shapes.FirstOrDefault().GetType();
                // Only the first shape is inspected, so the whole list is treated as that one
                // type; SingleOrDefault throws if the type implements more than one interface
                // derived from IShape, and a type with none ends the call with nothing added.
                Type interfaceType = shapeType.GetInterfaces().SingleOrDefault(p => typeof(IShape).IsAssignableFrom(p) && p != typeof(IShape));
                if (interfaceType == null) return;
                if (interfaceType == typeof(IText))
                {
                    MultiText text = (MultiText)(PretreatTexts(shapes));
                    itemsource.Add(text); return;
                }
                if (interfaceType == typeof(IOutlinePoint))
                {
                    foreach (var item in shapes)
                    {
                        var outlines = item as IOutlinePoint;
                        // The IMultiPoint lookup is repeated for every shape; if the item source
                        // holds none, each shape is dropped without error.
                        IMultiPoint points = itemsource.FirstOrDefault(p => p is IMultiPoint) as IMultiPoint;
                        if (points != null)
                        {
                            points.OutlinePoints.Add(outlines);
                        }
                    }
                    return;
                }
                if (interfaceType == typeof(IMicroPoint))
                {
                    int anum = shapes.Count;
                    for (int i = 0; i < anum; i++)
                    {
                        var microPoint = shapes[i] as IMicroPoint;
                        IMultiPoint points = itemsource.FirstOrDefault(p => p is IMultiPoint) as IMultiPoint;
                        if (points != null)
                        {
                            points.MicroPoints.Add(microPoint);
                        }
                    }
                    return;
                }
                // Only batches of more than 100 rectangles in low-quality mode are merged into the
                // multipoint container, so 101 rectangles take this path while 100 fall through
                // and are added one by one.
                if (interfaceType == typeof(IRectangle) && isLowQuality && shapes.Count > 100)
                {
                    int anum = shapes.Count;
                    for (int i = 0; i < anum; i++)
                    {
                        var microPoint = shapes[i] as IRectangle;
                        IMultiPoint points = itemsource.FirstOrDefault(p => p is IMultiPoint) as IMultiPoint;
                        if (points != null)
                        {
                            points.Rectangles.Add(microPoint);
                        }
                    }
                    return;
                }
                // Any remaining interface type, including rectangles outside the low-quality case,
                // is added as a separate item.
                foreach (var item in shapes)
                {
                    itemsource.Add(item);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects every text into one MultiText so the item source gains a single item; each loop
        /// overwrites Opacity, so the result carries the last text's opacity, and an empty list
        /// yields empty Texts with opacity 0.
        /// </summary>
        public static object PretreatTexts(List<object> texts)
        {
            var im = new MultiText()
            { Texts = new List<IText>() };
            foreach (var item in texts)
            {
                IText text = item as IText;
                im.Texts.Add(text);
                im.Opacity = ((IShape)text).Opacity;
            }
            return im;
        }

        /// <summary>
        /// An empty string returns 0; otherwise ColorTranslator parses it, e.g. "#FF0000" becomes
        /// ARGB 0xFFFF0000, which is -65536 as an int.
        /// </summary>
        public static int XmlColorToInt(string xmlString)
        {
            if (xmlString != "")
            {
                System.Drawing.Color cc = System.Drawing.ColorTranslator.FromHtml(xmlString);
                return cc.ToArgb();
            }
            else return 0;
        }
        /// <summary>
        /// 十六进制颜色字符串支持：#ffffff #fff #ffffffff #ffff 他们返回的Brushes是包含Alpha通道的
        /// </summary>
        public static Brush GetBrushByString(string color)
        {
            // Blank strings and strings the converter rejects both return null, because conversion
            // exceptions are swallowed.
            if (!string.IsNullOrWhiteSpace(color))
            {
                try
                {
                    return brushConverter.ConvertFromString(color) as Brush;
                }
                catch
                {
                }
            }
            return null;
        }

        #region 计算字符长度
        /// <summary>
        /// The black brush is required by the FormattedText constructor but does not change the
        /// measured size.
        /// </summary>
        private static FormattedText MeasureText(String str, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double FontSize)
        {
            return new FormattedText(str, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(fontFamily, fontStyle, fontWeight, fontStretch), FontSize, Brushes.Black);
        }

        /// <summary>
        /// Returns both the width and the height of the laid-out text, not only its width.
        /// </summary>
        public static Size GetTextDisplayWidth(String str, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double FontSize)
        {
            FormattedText t = MeasureText(str, fontFamily, fontStyle, fontWeight, fontStretch, FontSize);

            return new Size(t.Width, t.Height);
        }
        #endregion

        /// <summary>
        /// 十六进制颜色字符串支持：#ffffff #fff #ffffffff #ffff 他们返回的Brushes是包含Alpha通道的
        /// </summary>
        private static BrushConverter brushConverter = new BrushConverter();

        /// <summary>
        /// Being a struct, MultiText is boxed when PretreatTexts returns it as object and unboxed
        /// by the cast in DrawShapes; only Texts and Opacity are ever set, so Stroke, Fill,
        /// StrokeThickness and ToolTip keep their defaults.
        /// </summary>
        private struct MultiText : IMultiText, IShape
        {
            public List<IText> Texts{ get; set; }
            public double Opacity{ get; set; }
            public string Stroke{ get; set; }
            public string Fill{ get; set; }
            public double StrokeThickness{ get; set; }
            public string ToolTip{ get; set; }
        }

    }

}
