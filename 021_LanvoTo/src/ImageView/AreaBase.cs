using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// What the drag handles (SquareArea, RectangleArea, MoveArea, SpinArea) share, in the manner
    /// of CircleArea: a press marks the handle pressed, keeps the grab point and hands the drag to
    /// its editor (Container) through RectangleRoi.Doth; X/Y place the handle's centre on a
    /// canvas; Angle turns it; the size is divided by the zoom so it keeps its screen size.
    /// </summary>
    public abstract class AreaBase : UserControl, IArea
    {
        /// <summary>
        /// The handle's visible body; editors size it (view.Width/Height/Margin).
        /// </summary>
        public readonly Grid view = new Grid();

        public readonly RotateTransform tlt = new RotateTransform();

        private double initWidth = double.NaN;
        private double initHeight = double.NaN;

        /// <param name="defaultSize">Size of the handle's body (view units at zoom 1) when its
        /// editor gives none; NaN for a body that stretches with its cell.</param>
        protected AreaBase(double defaultSize)
        {
            view.Width = defaultSize;
            view.Height = defaultSize;
            view.RenderTransform = tlt;
            view.MouseDown += view_MouseDown;
            Content = view;
        }

        public bool IsPressed { get; set; }

        public Point CurPoint { get; set; }

        public Control Container { get; set; }

        public int Index { get; set; }

        public Point OldPoint { get; set; }

        public double OldRateX { get; set; }

        public double OldRateY { get; set; }

        protected virtual void view_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Container is RectangleRoi)
            {
                IsPressed = true;
                CurPoint = e.GetPosition(this);
                (Container as RectangleRoi).Doth(this, e);
            }
        }

        /// <summary>
        /// sender is the view's ScaleTransform, Tag an extra factor (the view scale).
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            double coefficent = Tag is double ? (double)Tag : 1;
            var scale = sender as ScaleTransform;
            if (scale != null)
                SetScaleUI(scale.ScaleX * coefficent);
        }

        /// <summary>
        /// Keeps the handle's screen size at the zoom Scale.
        /// </summary>
        public void SetScaleUI(double Scale)
        {
            if (Scale <= 0)
                return;
            // The size at zoom 1 is taken once: the handle's own size if its editor set one, else
            // its body's.
            if (double.IsNaN(initWidth))
                initWidth = double.IsNaN(Width) ? view.Width : Width;
            if (double.IsNaN(initHeight))
                initHeight = double.IsNaN(Height) ? view.Height : Height;
            if (!double.IsNaN(initWidth))
                view.Width = initWidth / Scale;
            if (!double.IsNaN(initHeight))
                view.Height = initHeight / Scale;
            ChangeSize();
        }

        /// <summary>
        /// Places the handle again on its centre after a size change.
        /// </summary>
        public void ChangeSize()
        {
            ChangeX();
            ChangeY();
            ChangeAngle();
        }

        private double HalfWidth => (double.IsNaN(Width) ? (double.IsNaN(view.Width) ? ActualWidth : view.Width) : Width) / 2;

        private double HalfHeight => (double.IsNaN(Height) ? (double.IsNaN(view.Height) ? ActualHeight : view.Height) : Height) / 2;

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(AreaBase), new PropertyMetadata(double.MinValue, (d, e) => ((AreaBase)d).ChangeX()));

        private void ChangeX()
        {
            if (X != double.MinValue)
                SetValue(Canvas.LeftProperty, X - HalfWidth);
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(AreaBase), new PropertyMetadata(double.MinValue, (d, e) => ((AreaBase)d).ChangeY()));

        private void ChangeY()
        {
            if (Y != double.MinValue)
                SetValue(Canvas.TopProperty, Y - HalfHeight);
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(AreaBase), new PropertyMetadata(0.0, (d, e) => ((AreaBase)d).ChangeAngle()));

        private void ChangeAngle()
        {
            // Turns about the handle's centre.
            tlt.CenterX = HalfWidth;
            tlt.CenterY = HalfHeight;
            tlt.Angle = Angle;
        }
    }
}
