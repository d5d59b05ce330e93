/*
 * Draws shape data directly onto a canvas named maincanvas from its template, rather than through
 * item containers. Items already in the source are drawn when the source is set or when the
 * template is applied, added items are drawn as the collection reports them, and a Reset clears
 * the canvas. Each item becomes an element by matching its render interface and calling the
 * matching shape factory with the image size, ControlToImageRadio and ThicknessScale.
 */
using Apps.UIHelper.Extern;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView
{
    internal class ShapeItemsPage : ImageViewItemsPage
    {
        /// <summary>
        /// Image pixel size handed to the shape factories; it defaults to 0 until set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceWidthProperty =
DependencyProperty.Register("ImageSourceWidth", typeof(int), typeof(ShapeItemsPage), new PropertyMetadata(0));

        public static readonly DependencyProperty ImageSourceHeightProperty =
DependencyProperty.Register("ImageSourceHeight", typeof(int), typeof(ShapeItemsPage), new PropertyMetadata(0));

        public int ImageSourceWidth
        {
            get { return (int)GetValue(ImageSourceWidthProperty); }
            set { SetValue(ImageSourceWidthProperty, value); }
        }
        public int ImageSourceHeight
        {
            get { return (int)GetValue(ImageSourceHeightProperty); }
            set { SetValue(ImageSourceHeightProperty, value); }
        }

        #region Main Canvas

        /// <summary>
        /// Null until OnApplyTemplate finds it; every path that draws is reached only after a null
        /// check on it, so nothing is drawn before the template exists.
        /// </summary>
        private Canvas maincanvas;

        /// <summary>
        /// Only ItemsSource changes are acted on. Changing the image size or scale properties later
        /// does not redraw shapes already on the canvas, since those values are read only when a
        /// shape is added.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.Property.Name)
            {
                case "ItemsSource":
                    OnItemsSourceChanged(e);
                    break;

                default:
                    break;
            }
        }

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Clearing first means shapes from the previous source never stay on the canvas.
            ClearShapes();
            // Only ObservableCollection<object> sources are tracked and drawn; other collections
            // clear the canvas but never draw.
            if (e.OldValue is ObservableCollection<object> old)
            {
                old.CollectionChanged -= ShapeListCollectionChanged;
            }
            if (e.NewValue is ObservableCollection<object> nv)
            {
                // Removing before adding leaves exactly one subscription, even if this handler was
                // already attached to the collection.
                nv.CollectionChanged -= ShapeListCollectionChanged;
                nv.CollectionChanged += ShapeListCollectionChanged;
                AddShapes(nv);
            }
        }

        /// <summary>
        /// Draws the shapes already in a source; nothing is drawn before the template is applied.
        /// </summary>
        private void AddShapes(ObservableCollection<object> shapes)
        {
            if (maincanvas == null)
                return;
            foreach (var item in shapes)
            {
                AddShape(item);
            }
        }

        private void ShapeListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Reset are handled: a Reset clears the canvas without redrawing, and
            // other actions leave it unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Items added before the template is applied are drawn by OnApplyTemplate.
                if (maincanvas != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        AddShape(item);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearShapes();
            }
        }

        /// <summary>
        /// Tests the interfaces in a fixed order and the first match wins, so data implementing
        /// both ICircle and IEllipse, for example, is drawn as a circle. Cross, angle and
        /// multi-point data get a control bound through DataContext instead of a factory call, and
        /// data matching no interface adds nothing.
        /// </summary>
        private void AddShape(object data)
        {
            FrameworkElement m = null;

            if (data is VMControls.RenderInterface.IRectangle rectangle)
            {
                m = Shape.RectShape.GetRectGeometry(rectangle, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.IAnnularSector annularSector)
            {
                m = Shape.AnnularSectorShape.GetSegmentData(annularSector, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.IArrowPath arrowPath)
            {
                m = Shape.ArrowPathShape.GetSegmentData(arrowPath, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.ICircle circle)
            {
                m = Shape.CircelShape.GetCircleGeometry(circle, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.IEllipse elli)
            {
                m = Shape.CircelShape.GetEllipseGeometry(elli, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.ICoordinateShape coordinatePath)
            {
                m = Shape.CoordinateShape.GetCoordinate(coordinatePath, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.ICross cross)
            {
                m = new Shape.CrossShape();
                m.DataContext = data;
            }
            else if (data is VMControls.RenderInterface.IAngleShape anga)
            {
                m = new Shape.LineAngleShape();
                m.DataContext = data;
            }
            else if (data is VMControls.RenderInterface.ILine lineShape)
            {
                m = Shape.LineShape.GetLineGeometry(lineShape, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.IMultiPoint mul)
            {
                m = new Shape.MultiPointShape();
                m.DataContext = data;
            }
            else if (data is VMControls.RenderInterface.IPoint point)
            {
                m = Shape.PointShape.GetPointGeometry(point, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.IPolygon polygon)
            {
                m = Shape.PolygonShape.GetPolygonShape(polygon, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, ThicknessScale);
            }
            else if (data is VMControls.RenderInterface.IMultiText text)
            {
                // The factory adds text to the canvas itself, so the method returns before the
                // common add below.
                Shape.TextShape.AddMultiText(text, ImageSourceWidth, ImageSourceHeight, ControlToImageRadio, maincanvas);
                return;
            }

            if (m != null)
            {
                maincanvas.Children.Add(m);
            }
        }

        private void ClearShapes()
        {
            maincanvas?.Children.Clear();
        }

        static ShapeItemsPage()
        {
            // Points the default style lookup at ShapeItemsPage, so its own template, which
            // supplies maincanvas, is used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShapeItemsPage), new FrameworkPropertyMetadata(typeof(ShapeItemsPage)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // nameof gives the string "maincanvas", so the template element must carry exactly the
            // field's name.
            maincanvas = Template.FindName(nameof(maincanvas), this) as Canvas;
            // Clears whatever the canvas holds, then redraws every item already in the source,
            // which covers items added while maincanvas was null.
            ClearShapes();
            if (ItemsSource is ObservableCollection<object> shapes)
                AddShapes(shapes);
        }

        #endregion

    }
}
