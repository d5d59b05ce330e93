using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.Controls
{
    /// <summary>
    /// A straight line from (X1,Y1) to (X2,Y2) with a filled arrow head HeadWidth wide and
    /// HeadHeight long at the second point.
    /// </summary>
    public class Arrow : Shape
    {
        public static readonly DependencyProperty X1Property = Register("X1", 0.0);
        public static readonly DependencyProperty Y1Property = Register("Y1", 0.0);
        public static readonly DependencyProperty X2Property = Register("X2", 0.0);
        public static readonly DependencyProperty Y2Property = Register("Y2", 0.0);
        public static readonly DependencyProperty HeadWidthProperty = Register("HeadWidth", 0.0);
        public static readonly DependencyProperty HeadHeightProperty = Register("HeadHeight", 0.0);

        private static DependencyProperty Register(string name, double value)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(value, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        public double X1 { get { return (double)GetValue(X1Property); } set { SetValue(X1Property, value); } }
        public double Y1 { get { return (double)GetValue(Y1Property); } set { SetValue(Y1Property, value); } }
        public double X2 { get { return (double)GetValue(X2Property); } set { SetValue(X2Property, value); } }
        public double Y2 { get { return (double)GetValue(Y2Property); } set { SetValue(Y2Property, value); } }
        public double HeadWidth { get { return (double)GetValue(HeadWidthProperty); } set { SetValue(HeadWidthProperty, value); } }
        public double HeadHeight { get { return (double)GetValue(HeadHeightProperty); } set { SetValue(HeadHeightProperty, value); } }

        public Arrow()
        {
            // The head is filled with the line's colour.
            SetBinding(FillProperty, new System.Windows.Data.Binding("Stroke") { Source = this });
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Point start = new Point(X1, Y1), end = new Point(X2, Y2);
                var geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(start, false, false);
                    context.LineTo(end, true, false);
                    Vector along = end - start;
                    if (along.Length > 0 && HeadHeight > 0)
                    {
                        along.Normalize();
                        Vector across = new Vector(-along.Y, along.X) * (HeadWidth / 2);
                        Point baseCentre = end - along * HeadHeight;
                        context.BeginFigure(end, true, true);
                        context.LineTo(baseCentre + across, true, false);
                        context.LineTo(baseCentre - across, true, false);
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }
    }
}
