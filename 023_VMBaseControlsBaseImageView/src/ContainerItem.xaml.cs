/*
 * ContainerItem is a ListViewItem that carries a rotation angle, two skew angles and a position as
 * dependency properties. Only Position acts on the item itself: its change callback copies the
 * point into the Canvas.Left and Canvas.Top attached properties, which place the item when its
 * parent panel is a Canvas. The angle properties have no callbacks and only hold values for
 * bindings or templates that read them.
 */
using System.Runtime.InteropServices.Expando;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Threading;

namespace VMBaseControls.Base.ImageView
{
    /// <summary>
    /// ContainerItem.xaml 的交互逻辑
    /// </summary>
    public partial class ContainerItem : ListViewItem
    {
        /// <summary>
        /// Registered with a default of 0 and no change callback, so setting Angle only stores the
        /// value. Anything that rotates the item has to read or bind it.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
         "Angle", typeof(double), typeof(ContainerItem), new PropertyMetadata(default(double)));
        public double Angle
        {
            get
            {
                return (double)GetValue(AngleProperty);
            }
            set
            {
                SetValue(AngleProperty, value);
            }
        }

        /// <summary>
        /// SkewAngleX and SkewAngleY also default to 0 and have no callbacks, so they only hold
        /// values.
        /// </summary>
        public static readonly DependencyProperty SkewAngleXProperty = DependencyProperty.Register(
        "SkewAngleX", typeof(double), typeof(ContainerItem), new PropertyMetadata(default(double)));
        public double SkewAngleX
        {
            get
            {
                return (double)GetValue(SkewAngleXProperty);
            }
            set
            {
                SetValue(SkewAngleXProperty, value);
            }
        }

        public static readonly DependencyProperty SkewAngleYProperty = DependencyProperty.Register(
       "SkewAngleY", typeof(double), typeof(ContainerItem), new PropertyMetadata(default(double)));
        public double SkewAngleY
        {
            get
            {
                return (double)GetValue(SkewAngleYProperty);
            }
            set
            {
                SetValue(SkewAngleYProperty, value);
            }
        }

        public ContainerItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is (0,0). WPF runs PositionChanged only when the value actually changes, so
        /// assigning (0,0) first leaves Canvas.Left and Canvas.Top unset.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(System.Windows.Point), typeof(ContainerItem), new PropertyMetadata(default(System.Windows.Point), new PropertyChangedCallback(PositionChanged)));
        public System.Windows.Point Position
        {
            get { return (System.Windows.Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
        /// <summary>
        /// Maps the new point directly onto the attached Canvas coordinates. For example, a
        /// Position of (40, 25) gives Canvas.Left 40 and Canvas.Top 25.
        /// </summary>
        private static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Point point = (System.Windows.Point)e.NewValue;
            ContainerItem containeritem = d as ContainerItem;
            Canvas.SetLeft(containeritem,point.X);
            Canvas.SetTop(containeritem, point.Y);
        }
    }
}
