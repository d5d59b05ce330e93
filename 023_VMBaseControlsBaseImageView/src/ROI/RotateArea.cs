/*
 * WPF control that holds a rotation angle as a dependency property and calls an overridable cursor
 * hook on load and on every angle change. A bitmap read once from an embedded resource is shared
 * by all instances for that cursor.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    public class RotateArea : UserControl
    {
        /// <summary>
        /// Shared by every instance; stays null until the first GetBiArrowImage call fills it.
        /// </summary>
        private static System.Drawing.Bitmap image;
        public static readonly DependencyProperty RectAngleProperty = DependencyProperty.Register("RectAngle", typeof(double), typeof(RotateArea), new PropertyMetadata(0.0, OnRectAngleChanged));

        public RotateArea()
        {
            this.Loaded += new RoutedEventHandler(RotateArea_Loaded);
        }

        private void RotateArea_Loaded(object sender,RoutedEventArgs e)
        {
            SetCursor();
        }

        public static System.Drawing.Bitmap GetBiArrowImage()
        {
            if (image == null)
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VMBaseControls.Resources.旋转光标.png");
                using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream))
                {
                    // Copying into a new Bitmap lets the decoded image outlive the stream, which
                    // is disposed just after.
                    image = new System.Drawing.Bitmap(loaded);
                }
                stream.Dispose();
            }
            return image;
        }

        public double RectAngle
        {
            get { return (double)GetValue(RectAngleProperty); }
            set { SetValue(RectAngleProperty, value); }
        }

        private static void OnRectAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RotateArea area = d as RotateArea;
            area.SetCursor();
        }

        /// <summary>
        /// The base version does nothing; subclasses override it to set the cursor.
        /// </summary>
        protected virtual void SetCursor() { }
    }
}
