/*
 * Draws a list of text items onto a canvas as text blocks that ignore the mouse, scaling from
 * image coordinates to control coordinates. Items that share a position are stacked downward: the
 * offset returned by AddTextBlock is fed into the call for the next item. Nothing is drawn when
 * the list is null or either image dimension is zero.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VMControls.RenderInterface;

namespace VMBaseControls.Base.ImageView.Shape
{
    [ShapeDisplayForInterfaceType(typeof(IMultiText))]
    public class TextShape
    {
        /// <summary>
        /// 添加多文本显示
        /// </summary>
        /// <param name="multiText"></param>
        public static void AddMultiText(IMultiText multiText, int ImageSourceWidth, int ImageSourceHeight, double ControlToImageRadio, Canvas container)
        {
            if (multiText.Texts != null && ImageSourceWidth != 0 && ImageSourceHeight != 0)
            {
                // GroupBy keeps the first-seen order of positions and of items within each group,
                // so stacking follows list order.
                var text = multiText.Texts.GroupBy(p => p.Position).ToList();
                foreach (var item in text)
                {
                    double addPos = 0;
                    foreach (var item2 in item)
                    {
                        var k = item2;
                        addPos = AddTextBlock(k, addPos, ImageSourceWidth, ControlToImageRadio, container);
                    }
                }

             }

        }

        private static double AddTextBlock(IText text, double addPos, int ImageSourceWidth, double ControlToImageRadio, Canvas container)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.IsHitTestVisible = false;
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.SetValue(Canvas.TopProperty, (text.Position.Y + addPos) * ControlToImageRadio);
            textBlock.SetValue(Canvas.LeftProperty, text.Position.X * ControlToImageRadio);
            textBlock.Text = text.Content;
            textBlock.MaxWidth = ImageSourceWidth * ControlToImageRadio;
            textBlock.FontSize = System.Math.Max(6, text.FontSize);
            textBlock.Foreground = DrawShapeHelper.GetBrushByString(text.Stroke);
            textBlock.Opacity = text.Opacity;
            var size = DrawShapeHelper.GetTextDisplayWidth(textBlock.Text, textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch, textBlock.FontSize);
            container.Children.Add(textBlock);
            // The next offset is in image units: measured height divided by the ratio, plus the
            // prior offset, plus a 0.5 gap. For example, height 20 at ratio 2 from offset 0 gives
            // 10.5.
            return size.Height / ControlToImageRadio + addPos + 0.5;
        }
    }
}
