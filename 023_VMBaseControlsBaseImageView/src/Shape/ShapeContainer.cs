/*
 * Base control holding the settings that shapes share for mapping image pixels onto the control:
 * image size, control-to-image ratio, stroke thickness and its scale, plus container size and
 * position. Changes to ThicknessScale or BaseStrokeThickness both go through
 * OnThicknessScaleChanged to the virtual ChangeThickness, which subclasses override to rebuild
 * their geometry. The other properties only store values. OnApplyTemplate finds the Canvas named
 * container in the control template.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace VMBaseControls.Base.ImageView.Shape
{
    public class ShapeContainer: UserControl, INotifyPropertyChanged
    {
        protected Canvas container;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached.
        /// </summary>
        public void OnPropertyChanged(string strPropertyInfo)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyInfo));
            }
        }

        /// <summary>
        /// Defaults to 1 and shares the ThicknessScale callback, so changing it also reruns
        /// ChangeThickness.
        /// </summary>
        public static readonly DependencyProperty BaseStrokeThicknessProperty =
        DependencyProperty.Register("BaseStrokeThickness", typeof(double), typeof(ShapeContainer), new PropertyMetadata((double)1,
            OnThicknessScaleChanged));
        public double BaseStrokeThickness
        {
            get { return (double)GetValue(BaseStrokeThicknessProperty); }
            set { SetValue(BaseStrokeThicknessProperty, value); }
        }

        public static readonly DependencyProperty ContainerWidthProperty =
        DependencyProperty.Register("ContainerWidth", typeof(double), typeof(ShapeContainer), new PropertyMetadata((double)0));
        public double ContainerWidth
        {
            get { return (double)GetValue(ContainerWidthProperty); }
            set { SetValue(ContainerWidthProperty, value); }
        }

        public static readonly DependencyProperty ContainerHeightProperty =
        DependencyProperty.Register("ContainerHeight", typeof(double), typeof(ShapeContainer), new PropertyMetadata((double)0));
        public double ContainerHeight
        {
            get { return (double)GetValue(ContainerHeightProperty); }
            set { SetValue(ContainerHeightProperty, value); }
        }

        public static readonly DependencyProperty ContainerPositionProperty =
        DependencyProperty.Register("ContainerPosition", typeof(Point), typeof(ShapeContainer), new PropertyMetadata(new Point()));
        public Point ContainerPosition
        {
            get { return (Point)GetValue(ContainerPositionProperty); }
            set { SetValue(ContainerPositionProperty, value); }
        }

        public static readonly DependencyProperty ThicknessScaleProperty =
        DependencyProperty.Register("ThicknessScale", typeof(double), typeof(ShapeContainer), new PropertyMetadata((double)1, OnThicknessScaleChanged));

        /// <summary>
        /// WPF calls this only when the value really changes, so assigning the same value again
        /// rebuilds nothing.
        /// </summary>
        private static void OnThicknessScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as ShapeContainer;
            self.ChangeThickness();
        }

        public double ThicknessScale
        {
            get { return (double)GetValue(ThicknessScaleProperty); }
            set { SetValue(ThicknessScaleProperty, value); }
        }
        /// <summary>
        /// Defaults to 1, one control unit per image pixel; the shape factories multiply image
        /// coordinates by it.
        /// </summary>
        public static readonly DependencyProperty ControlToImageRadioProperty =
        DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(ShapeContainer), new PropertyMetadata((double)1));
        public double ControlToImageRadio
        {
            get { return (double)GetValue(ControlToImageRadioProperty); }
            set { SetValue(ControlToImageRadioProperty, value); }
        }

        /// <summary>
        /// Image size defaults to 0, and the shape factories return null while either dimension is
        /// 0.
        /// </summary>
        public static readonly DependencyProperty ImageSourceWidthProperty =
        DependencyProperty.Register("ImageSourceWidth", typeof(int), typeof(ShapeContainer), new PropertyMetadata((int)0));
        public int ImageSourceWidth
        {
            get { return (int)GetValue(ImageSourceWidthProperty); }
            set { SetValue(ImageSourceWidthProperty, value); }
        }

        public static readonly DependencyProperty ImageSourceHeightProperty =
        DependencyProperty.Register("ImageSourceHeight", typeof(int), typeof(ShapeContainer), new PropertyMetadata((int)0));
        public int ImageSourceHeight
        {
            get { return (int)GetValue(ImageSourceHeightProperty); }
            set { SetValue(ImageSourceHeightProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // container is null when the template has no Canvas named container, because the as
            // cast yields null.
            container = this.Template.FindName("container", this) as Canvas;
        }
        /// <summary>
        /// Empty by default; overrides rebuild whatever geometry depends on the thickness.
        /// </summary>
        protected virtual void ChangeThickness()
        {
        }
    }
}
