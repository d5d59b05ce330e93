/*
 * Collects point data for a multi-point display from three bindable collections and keeps it in
 * local buffers for drawing. MicroPoints feed parallel X, Y and ARGB color arrays through
 * AddNewPointK. OutlinePoints feed index-aligned lists of raw outline bytes with their OK and NG
 * colors. Rectangles are stored as objects in ShapeList. Each collection property loads the items
 * already present when it is assigned, then follows later Add notifications on that collection,
 * and CreatPointK is called when the control is loaded and again whenever NeedRefresh turns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace VMBaseControls.Base.ImageView.Shape
{
    [ShapeDisplayForInterfaceType(typeof(VMControls.RenderInterface.IMultiPoint))]
    public partial class MultiPointShape : ShapeContainer
    {
        #region Local variables

        /**************************************自定义参数*******************************************/
        float[] PointX_Buffer;
        /// <summary>
        /// PointX_Buffer, PointY_Buffer and PointColor_Buffer are parallel arrays: index i of each
        /// holds one point, and only the first PointLenth entries are filled. They stay null until
        /// the first AddNewPointK call and then grow in steps of 100000 entries.
        /// </summary>
        float[] PointY_Buffer;
        int[] PointColor_Buffer;

        /// <summary>
        /// ExternPoint_Buffer, ExternPoint_Buffer_OkColor and ExternPoint_Buffer_NgColor each
        /// receive one entry per accepted outline item, in the same order, so one index refers to
        /// the same outline in all three.
        /// </summary>
        private List<byte[]> ExternPoint_Buffer = new List<byte[]>();
        private List<int> ExternPoint_Buffer_OkColor = new List<int>();
        private List<int> ExternPoint_Buffer_NgColor = new List<int>();
        private List<float> ExternPoint_Buffer_Opacity = new List<float>();
        private List<object> ShapeList = new List<object>();
        /// <summary>
        /// Holds the opacity of the most recently added outline item; each added item overwrites
        /// it, so a single value applies to all outlines.
        /// </summary>
        private double ExternOpacity = 1;
        /// <summary>
        /// Number of filled entries in the point arrays and the next write index for AddNewPointK;
        /// it is usually smaller than the array length.
        /// </summary>
        private int PointLenth = 0;

        private static int DefaultOkColor = 0x00FF00;
        private static int DefaultNgColor = 0xFFFF00;
        #endregion

        #region Define properties

        /**************************************自定义结构体****************************************/

        #region 结构体
        private struct IMVS_PATMATCH_POINT_INFO
        {
            public float MatchOutlineX;
            public float MatchOutlineY;
            public float MatchOutlineScore;
            public int MatchOutlineIndex;
        }
        #endregion

        /**************************************私有参数*******************************************/
        private Apps.BaseData.Byte2ImageSource b2SConvertor = new Apps.BaseData.Byte2ImageSource();


        #region 属性

        /// <summary>
        /// Reports true once the point arrays exist with at least 100000 entries. Assigning true
        /// replaces all three arrays with new empty 100000-entry ones without resetting PointLenth,
        /// so it fits the case where the arrays are still null; assigning false does nothing.
        /// </summary>
        private bool NeedLargePoints
        {
            get { if (PointX_Buffer == null)
                    return false;
                return PointX_Buffer.Length >= 100000; } 
            set {
                if (value)
                {
                    PointX_Buffer = new float[100000];
                    PointY_Buffer = new float[100000];
                    PointColor_Buffer = new int[100000];
                }
            }
        }



        #endregion

        /*绘制方式*/
        RotateTransform hu = new RotateTransform();

        #endregion

        #region DependencyProperty
        public static readonly DependencyProperty OutlinePointsProperty =
          DependencyProperty.Register("OutlinePoints", typeof(ObservableCollection<VMControls.RenderInterface.IOutlinePoint>), typeof(MultiPointShape), new PropertyMetadata(null, OnOutlinePointsChanged));

        public ObservableCollection<VMControls.RenderInterface.IOutlinePoint> OutlinePoints
        {
            get { return (ObservableCollection<VMControls.RenderInterface.IOutlinePoint>)GetValue(OutlinePointsProperty); }
            set { SetValue(OutlinePointsProperty, value); }
        }

        /// <summary>
        /// Moves the change subscription from the old collection to the new one, after first
        /// loading the items the new collection already holds. The handler is removed before it is
        /// added so it is attached at most once. Entries taken from the old collection stay in the
        /// buffers.
        /// </summary>
        private static void OnOutlinePointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as MultiPointShape;

            var oldValue = e.OldValue as ObservableCollection<VMControls.RenderInterface.IOutlinePoint>;
            var newValue = e.NewValue as ObservableCollection<VMControls.RenderInterface.IOutlinePoint>;

            if (oldValue != null)
            {
                oldValue.CollectionChanged -= self.OutlinePoints_CollectionChanged;
            }
            if (newValue != null)
            {
                self.UpdateOutlinePointsData();

                newValue.CollectionChanged -= self.OutlinePoints_CollectionChanged;
                newValue.CollectionChanged += self.OutlinePoints_CollectionChanged;
            }
        }

        /// <summary>
        /// Only Add notifications are processed; Remove, Replace, Move and Reset leave the buffers
        /// unchanged. OfType skips any new item that does not implement IOutlinePoint.
        /// </summary>
        private void OutlinePoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems.OfType<VMControls.RenderInterface.IOutlinePoint>())
                {
                    // The item is cast to IShape for Stroke and Opacity, so an outline point that
                    // does not also implement IShape makes this cast throw.
                    ExternPoint_Buffer_OkColor.Add(DrawShapeHelper.XmlColorToInt(((VMControls.RenderInterface.IShape)item).Stroke));
                    ExternPoint_Buffer_NgColor.Add(DrawShapeHelper.XmlColorToInt(item.NgColor));
                    ExternOpacity = ((VMControls.RenderInterface.IShape)item).Opacity;
                    ExternPoint_Buffer.Add(item.OutlineData);
                }
            }
        }


        public static readonly DependencyProperty MicroPointsProperty =
          DependencyProperty.Register("MicroPoints", typeof(ObservableCollection<VMControls.RenderInterface.IMicroPoint>), typeof(MultiPointShape), new PropertyMetadata(null, OnMicroPointsChanged));

        public ObservableCollection<VMControls.RenderInterface.IMicroPoint> MicroPoints
        {
            get { return (ObservableCollection<VMControls.RenderInterface.IMicroPoint>)GetValue(MicroPointsProperty); }
            set { SetValue(MicroPointsProperty, value); }
        }

        /// <summary>
        /// Same subscription handling as OnOutlinePointsChanged: the existing micro points are
        /// appended to the point arrays before Add notifications are followed.
        /// </summary>
        private static void OnMicroPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as MultiPointShape;

            var oldValue = e.OldValue as ObservableCollection<VMControls.RenderInterface.IMicroPoint>;
            var newValue = e.NewValue as ObservableCollection<VMControls.RenderInterface.IMicroPoint>;

            if (oldValue != null)
            {
                oldValue.CollectionChanged -= self.MicroPoints_CollectionChanged;
            }
            if (newValue != null)
            {
                self.UpdateMicroPointsData();

                newValue.CollectionChanged -= self.MicroPoints_CollectionChanged;
                newValue.CollectionChanged += self.MicroPoints_CollectionChanged;
            }
        }

        private void MicroPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems.OfType<VMControls.RenderInterface.IMicroPoint>())
                {
                    // The color is packed as ARGB. The low 24 bits of the stroke color are kept,
                    // and Opacity scaled to 0..255 becomes the top byte. For example, Opacity 0.5
                    // gives (int)127.5 = 127, so the alpha byte is 0x7F.
                    AddNewPointK((float)item.Point.X, (float)item.Point.Y, DrawShapeHelper.XmlColorToInt(((VMControls.RenderInterface.IShape)item).Stroke) & 0x00ffffff | ((int)(((VMControls.RenderInterface.IShape)item).Opacity * 255)) << 24);
                }
            }
        }


        public static readonly DependencyProperty RectanglesProperty =
          DependencyProperty.Register("Rectangles", typeof(ObservableCollection<VMControls.RenderInterface.IRectangle>), typeof(MultiPointShape), new PropertyMetadata(null, OnRectanglesChanged));

        public ObservableCollection<VMControls.RenderInterface.IRectangle> Rectangles
        {
            get { return (ObservableCollection<VMControls.RenderInterface.IRectangle>)GetValue(RectanglesProperty); }
            set { SetValue(RectanglesProperty, value); }
        }

        private static void OnRectanglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as MultiPointShape;

            var oldValue = e.OldValue as ObservableCollection<VMControls.RenderInterface.IRectangle>;
            var newValue = e.NewValue as ObservableCollection<VMControls.RenderInterface.IRectangle>;

            if (oldValue != null)
            {
                oldValue.CollectionChanged -= self.Rectangles_CollectionChanged;
            }
            if (newValue != null)
            {
                self.UpdateRectanglesData();

                newValue.CollectionChanged -= self.Rectangles_CollectionChanged;
                newValue.CollectionChanged += self.Rectangles_CollectionChanged;
            }
        }

        /// <summary>
        /// Rectangles are kept as plain objects in ShapeList. They are loaded from the collection
        /// on assignment and then added from Add notifications; other actions are ignored.
        /// </summary>
        private void Rectangles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems.OfType<VMControls.RenderInterface.IRectangle>())
                {
                    ShapeList.Add(item);
                }
            }
        }


        public static readonly DependencyProperty NeedRefreshProperty =
        DependencyProperty.Register("NeedRefresh", typeof(bool), typeof(MultiPointShape), new PropertyMetadata(false, OnNeedRefreshChanged));

        public bool NeedRefresh
        {
            get { return (bool)GetValue(NeedRefreshProperty); }
            set { SetValue(NeedRefreshProperty, value); }
        }

        /// <summary>
        /// Only a change to true calls CreatPointK. WPF runs this callback only when the value
        /// actually changes, so NeedRefresh must go back to false before another true can trigger
        /// it.
        /// </summary>
        private static void OnNeedRefreshChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as MultiPointShape;
            var newValue = (bool)e.NewValue;

            if (newValue)
            {
                self.CreatPointK();

            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Appends every outline whose OutlineData is not null. The OK color, NG color and data are
        /// added together so the three lists stay aligned, and the opacity left behind is that of
        /// the last accepted item. Does nothing when OutlinePoints is null.
        /// </summary>
        void UpdateOutlinePointsData()
        {
            if (OutlinePoints == null) return;
            foreach (var item in OutlinePoints)
            {
                if (item.OutlineData != null)
                {
                    ExternPoint_Buffer_OkColor.Add(DrawShapeHelper.XmlColorToInt(((VMControls.RenderInterface.IShape)item).Stroke));
                    ExternPoint_Buffer_NgColor.Add(DrawShapeHelper.XmlColorToInt(item.NgColor));
                    ExternOpacity = ((VMControls.RenderInterface.IShape)item).Opacity;
                    ExternPoint_Buffer.Add(item.OutlineData);

                }
            }


        }

        /// <summary>
        /// Appends each existing micro point through AddNewPointK, using the same ARGB packing as
        /// the Add handler.
        /// </summary>
        void UpdateMicroPointsData()
        {
            if (MicroPoints == null) return;
            foreach (var item in MicroPoints)
            {
                AddNewPointK((float)item.Point.X, (float)item.Point.Y, DrawShapeHelper.XmlColorToInt(((VMControls.RenderInterface.IShape)item).Stroke) & 0x00ffffff | ((int)(((VMControls.RenderInterface.IShape)item).Opacity * 255)) << 24);
            }
        }

        void UpdateRectanglesData()
        {
            if (Rectangles == null) return;
            foreach (var item in Rectangles)
            {
                ShapeList.Add(item);
            }
        }


        /// <param name="color">argb</param>
        public void AddNewPointK(float x, float y, int color)
        {
            // The first point allocates all three arrays at 100000 entries through
            // NeedLargePoints.
            if (PointX_Buffer == null) { NeedLargePoints = true; }
            // When the write index reaches the end, all three arrays are replaced with ones 100000
            // entries longer. For example, adding a point at PointLenth 100000 grows each array to
            // 200000 entries and copies the old contents across.
            if (PointLenth >= PointX_Buffer.Length)
            {
                var _oldLength = PointX_Buffer.Length;

                float[] _oldPointX_Buffer = PointX_Buffer;
                float[] _oldPointY_Buffer = PointY_Buffer;
                int[] _oldPointColor_Buffer = PointColor_Buffer;

                PointX_Buffer = new float[_oldLength + 100000];
                PointY_Buffer = new float[_oldLength + 100000];
                PointColor_Buffer = new int[_oldLength + 100000];

                // Buffer.BlockCopy counts bytes, so the length is multiplied by 4, the size of a
                // float and of an int; 100000 entries copy 400000 bytes per array.
                Buffer.BlockCopy(_oldPointX_Buffer, 0, PointX_Buffer, 0, _oldPointX_Buffer.Length * 4);
                Buffer.BlockCopy(_oldPointY_Buffer, 0, PointY_Buffer, 0, _oldPointY_Buffer.Length * 4);
                Buffer.BlockCopy(_oldPointColor_Buffer, 0, PointColor_Buffer, 0, _oldPointColor_Buffer.Length * 4);
            }//扩大内存
            PointX_Buffer[PointLenth] = x;
            PointY_Buffer[PointLenth] = y;
            PointColor_Buffer[PointLenth] = color;
            PointLenth++;
        }
        #endregion

        /// <summary>
        /// Makes the type its own default style key so a theme style for MultiPointShape applies;
        /// ShapeContainer looks in that template for a Canvas named container.
        /// </summary>
        static MultiPointShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiPointShape), new FrameworkPropertyMetadata(typeof(MultiPointShape)));
        }

        public MultiPointShape()
        {
            // Waiting for Loaded means CreatPointK runs after any collections assigned before
            // loading have already filled the buffers.
            Loaded += MultiPointShape_Loaded;
        }

        void MultiPointShape_Loaded(object sender, RoutedEventArgs e)
        {
            CreatPointK();
        }

        ~MultiPointShape()
        {
        }
    }

}
