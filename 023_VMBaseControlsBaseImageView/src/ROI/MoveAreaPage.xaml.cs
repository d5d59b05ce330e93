/*
 * Lays out a list of points as clickable MoveArea markers and reports which one was clicked. When
 * ItemsSource is replaced, CalculateSize finds the bounding box of the Point items and stores its
 * top-left corner and extent in OriPoint, PointsWidth and PointsHeight. Each generated marker
 * binds its stroke and margin to this control, and binds its Position to a converter. That
 * converter is fed the marker's own point, this control's actual size and that bounding box, so
 * markers reposition when any of these change. A left click on a marker sets SelectedIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// MoveAreaPage.xaml 的交互逻辑
    /// </summary>
    public partial class MoveAreaPage : ItemsControl
    {
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        // Using a DependencyProperty as the backing store for StrokeThickness.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(MoveAreaPage), new PropertyMetadata(0.0));

        public Thickness RectMargin
        {
            get { return (Thickness)GetValue(RectMarginProperty); }
            set { SetValue(RectMarginProperty, value); }
        }

        // Using a DependencyProperty as the backing store for RectMargin.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RectMarginProperty =
            DependencyProperty.Register("RectMargin", typeof(Thickness), typeof(MoveAreaPage), new PropertyMetadata(new Thickness()));
        /// <summary>
        /// Defaults to 0, so before any click it names the first item, even when the list is empty.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(MoveAreaPage), new PropertyMetadata(0));



        public Point OriPoint
        {
            get { return (Point)GetValue(OriPointProperty); }
            set { SetValue(OriPointProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OriPoint.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OriPointProperty =
            DependencyProperty.Register("OriPoint", typeof(Point), typeof(MoveAreaPage), new PropertyMetadata(new Point()));

        /// <summary>
        /// Horizontal extent of the points' bounding box; -1 means there are no Point items, which
        /// keeps it apart from 0, the value a single point or points sharing one X give.
        /// </summary>
        public double PointsWidth
        {
            get { return (double)GetValue(PointsWidthProperty); }
            set { SetValue(PointsWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PointsWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PointsWidthProperty =
            DependencyProperty.Register("PointsWidth", typeof(double), typeof(MoveAreaPage), new PropertyMetadata(-1.0d));

        public double PointsHeight
        {
            get { return (double)GetValue(PointsHeightProperty); }
            set { SetValue(PointsHeightProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PointsHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PointsHeightProperty =
            DependencyProperty.Register("PointsHeight", typeof(double), typeof(MoveAreaPage), new PropertyMetadata(-1.0d));



        /// <summary>
        /// Only a new ItemsSource value triggers a recount; adding or removing points inside the
        /// same collection does not reach this override, so the bounding box stays as it was.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if(e.Property.Name== "ItemsSource")
            {
                CalculateSize();
            }
        }


        public MoveAreaPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Items that are not Point are skipped. Example: points (2,5), (8,1) and (4,9) give
        /// OriPoint (2,1), PointsWidth 8-2=6 and PointsHeight 9-1=8.
        /// </summary>
        internal void CalculateSize()
        {
            
            
            if (ItemsSource == null || !ItemsSource.OfType<Point>().Any())
            {
                PointsWidth = -1;
                PointsHeight = -1;
                return;
            }
            IEnumerable<Point> points = ItemsSource.OfType<Point>();
            // OriPoint is set before the two extents because both subtract from it.
            this.OriPoint = new Point(points.Min(p => p.X), points.Min(p => p.Y));
            this.PointsWidth = points.Max(p => p.X) - OriPoint.X;
            this.PointsHeight = points.Max(p => p.Y) - OriPoint.Y;
        }

        /// <summary>
        /// Builds a MoveArea for each item instead of the default container.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            MoveArea container = new MoveArea();
            container.SetBinding(MoveArea.StrokeThicknessProperty, new Binding("StrokeThickness") { Source = this });
            container.SetBinding(MoveArea.RectMarginProperty, new Binding("RectMargin") { Source = this });
            // The converter receives values in this order: the item itself, then ActualWidth,
            // ActualHeight, PointsWidth, PointsHeight and OriPoint, with this page as parameter.
            // The empty path reads the container's DataContext, which holds the item. Reordering
            // the Add calls changes what the converter receives.
            MultiBinding mul = new MultiBinding()
            {
                Converter = pConverter,
                ConverterParameter=this
            };
            mul.Bindings.Add(new Binding(""));
            mul.Bindings.Add(new Binding("ActualWidth") { Source = this });
            mul.Bindings.Add(new Binding("ActualHeight") { Source = this });
            mul.Bindings.Add(new Binding("PointsWidth") { Source = this });
            mul.Bindings.Add(new Binding("PointsHeight") { Source = this });
            mul.Bindings.Add(new Binding("OriPoint") { Source = this });

            container.SetBinding(MoveArea.PositionProperty, mul);
            // Subscribing on the container lets the click handler read the clicked point from its
            // DataContext.
            container.MouseLeftButtonDown += Container_MouseLeftButtonDown;

            return container;
        }

        private void Container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex becomes the index of the first point equal to the clicked item.
            // Equal points compare alike, so a duplicate always selects the first copy, and
            // no match gives -1.
            var item = (sender as FrameworkElement).DataContext;
            SelectedIndex = ItemsSource.OfType<Point>()
                .Select(p => (object)p).ToList()
                .IndexOf(item);
        }

        protected override void OnIsMouseCapturedChanged(DependencyPropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// One converter instance is shared by every container of every MoveAreaPage, since the
        /// field is static.
        /// </summary>
        private static PointFillConverter pConverter = new PointFillConverter();
    }
}
