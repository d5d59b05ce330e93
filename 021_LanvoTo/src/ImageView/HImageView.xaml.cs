/*
 * Shows an image with zoom, a pixel grid overlay and ROI notifications, and draws points over it
 * either as vector crosses or as pixels written into a bitmap. Each ROI notification calls the
 * older delegate-style handler first and then raises the matching EventArgs event with the same
 * data. Frame and circle size changes arrive in view units and are turned into fractions of the
 * source image size before being passed on. Other code requests a redraw by setting needFlash or
 * needFlashPoint; the next viewbox LayoutUpdated pass then redraws the grid or the point bitmap
 * once and clears the flag. Points go either into Path objects added to mView, or into the flat
 * X/Y/colour buffers and external byte arrays that CreatPointK writes into a WriteableBitmap.
 */
using Apps.Data;
using Apps.Interface;
using VMControls.RenderInterface;
using LanvoTo.ImageView;
using Mvvm.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using Size= System.Windows.Size;
using System.Windows.Controls.Primitives;
using VM.Utility;
using LanvoTo.Common;
namespace LanvoTo.ImageView
{
    public partial class DorderixImageView : UserControl, INotifyPropertyChanged,IRoiOwner
    {
        public bool IsTrigerParamChange { get; set; } =true;

        public Dictionary<RoiParameter, Point> Past_List = new Dictionary<RoiParameter, Point>();

        /// <summary>
        /// Holds each Path that CreatePoint and CreatePointList add to mView. shapeListE holds the
        /// Paths from CreatePointE and CreatePointEE, so the two families of markers stay apart.
        /// </summary>
        private List<FrameworkElement> shapeList = new List<FrameworkElement>();
        private List<FrameworkElement> shapeListE = new List<FrameworkElement>();

        private int _FindOrient = 1;
        private ROITypeUIEnum _ROITypeUI = ROITypeUIEnum.Cover;

        /// <summary>
        /// Zoom factor that Enlarge passes to ChangeSize. Shrink passes a literal 0.5 instead of
        /// this field.
        /// </summary>
        private double rate = 1.5;

        public string RoiTag { get; set; }

        /// <summary>
        /// Passes the sender and args on unchanged, and only when OnRoi_Click has a subscriber.
        /// </summary>
        public void DoRoiClick(object Sender,MouseEventArgs e)
        {
            if (OnRoi_Click != null)
            {
                OnRoi_Click(Sender,e);
            }
        }

        bool _ContextMenuVisible = true;//是否允许右键菜单显示

        /// <summary>
        /// 选择了基准ROI
        /// </summary>
        /// <param name="data"></param>
        public void ChangeSelectedBaseROI(object data)
        {
            // Delegate subscribers see the selection before RoiSelectedEvent subscribers. Both
            // receive the same data object.
            if (OnSelectedBaseROIChange != null)
            {
                OnSelectedBaseROIChange(this,data);
            }
            RoiSelectedEvent?.Invoke(this, new RoiEventArgs(data));
        }

        
        /// <summary>
        /// ROI减少
        /// </summary>
        /// <param name="data"></param>
        public void ChangeRoiDeCount(object data)
        {
            // OnRoiDeCountChanged receives only the data, with no sender, unlike RoiDeleteEvent,
            // which gets this control.
            if (OnRoiDeCountChanged != null)
            {
                OnRoiDeCountChanged(data);
            }
            RoiDeleteEvent?.Invoke(this, new RoiEventArgs(data));
        }
        /// <summary>
        /// 新增ROI
        /// </summary>
        /// <param name="data"></param>
        public void ChangeRoiCount(object data)
        {
            if (OnRoiCountChanged != null)
            {
                // The legacy handler is called with null as its second argument. RoiAddEvent gets
                // the data wrapped in RoiEventArgs.
                OnRoiCountChanged(data, null);
            }
            RoiAddEvent?.Invoke(this, new RoiEventArgs(data));
        }

        /// <summary>
        /// Follows the same two-step notification as the other ROI methods: the delegate first,
        /// then RoiParamChangeEvent.
        /// </summary>
        public void dorderixImageView_OnROIParamChanged(object Param)
        {
            if (OnRoiParamChange != null)
            {
                OnRoiParamChange(Param);
            }
            RoiParamChangeEvent?.Invoke(this, new RoiEventArgs(Param));
        }

        /// <summary>
        /// Each coloured Path is bound once to its own GeometryGroup in the constructor. Adding
        /// geometry to a group later redraws it without touching the Path.
        /// </summary>
        Path GreenPath = new Path();
        Path YellowPath = new Path();
        Path RedPath = new Path();
        GeometryGroup greenGeometryGroup = new GeometryGroup();
        GeometryGroup yellowGeometryGroup = new GeometryGroup();
        GeometryGroup redGeometryGroup = new GeometryGroup();
        Hashtable PointsTable = new Hashtable();
        RoiUIType _PrepareRoiType = RoiUIType.Default;
        public bool IsDrawOne = false;
        public bool IsSignShow = true;
        private int _MaxPolygonPointNum = 1000;
        /// <summary>
        /// 重写控件窗体
        /// </summary>
        public DorderixImageView()
        {
            // InitializeComponent must run first, because above, mView, viewbox and SizePanel come
            // from the XAML and are null before it.
            try {
                InitializeComponent();
                // With hit testing off on the grid overlay, mouse events pass through it to the
                // image and shapes underneath.
                this.above.IsHitTestVisible = false;           
                GreenPath.Stroke = Brushes.LawnGreen;
                GreenPath.IsHitTestVisible = false;
                YellowPath.Stroke = Brushes.Yellow;
                YellowPath.IsHitTestVisible = false;
                RedPath.Stroke = Brushes.Red;
                RedPath.IsHitTestVisible = false;
                GreenPath.Data = greenGeometryGroup;
                YellowPath.Data = yellowGeometryGroup;
                RedPath.Data = redGeometryGroup;
                // Children with equal z-index draw in insertion order, so red is drawn over yellow
                // and yellow over green where they overlap.
                this.mView.Children.Add(GreenPath);
                this.mView.Children.Add(YellowPath);
                this.mView.Children.Add(RedPath);
                InitGrid();
                // This handler performs the deferred grid and point redraws whenever layout
                // settles.
                viewbox.LayoutUpdated += new EventHandler(viewbox_LayoutUpdated);
                this.Loaded += (s, e) =>
                 {
                     // The window is looked up on Loaded because Window.GetWindow returns null
                     // until the control sits in a window's visual tree.
                     topwindow = Window.GetWindow(this);
                     if (topwindow != null)
                     {
                         topwindow.Activated += Window_Activated;
                     }
                 };
                this.Unloaded += (s, e) =>
                {
                    // Detaching on Unloaded drops the window's reference to this control through
                    // the Activated handler.
                    if(topwindow!=null)
                    {
                        topwindow.Activated -= Window_Activated;
                        topwindow = null;
                    }
                };
            }
            catch(System.Exception e) {
                var msg=e.Message;
            }
        }

        /// <summary>
        /// Clearing isDragging on each activation ends a drag that was still flagged when the
        /// window lost focus. Otherwise the mouse release could have happened elsewhere and never
        /// been seen.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            isDragging=false;
        }

        public double GetViewBoxWidth()
        {
            // ActualWidth is 0 until the first layout pass. The same holds for the height below.
            return viewbox.ActualWidth;
        }
        public double GetViewBoxHeight()
        {
            return viewbox.ActualHeight;
        }

        #region 常用属性
        /// <summary>
        /// 是否允许多选ROI
        /// </summary>
        public bool IsSelectMulRoiEnable { get; set; } = false;
        #endregion

        #region 连接框函数
        //通知框区域变化了
        private void dorderixFrame_OnTheSizeChange(RoiDate Date)
        {
            // With no image there is nothing to scale against, so no size change is reported.
            if (sImage.Source == null) return;
            double ratio = GetRatio();
            //通知Size改变,如果有多幅图片重载应遍历重载采集的图像大小
            if (OnRoiSizeChange != null)
            {
                // Works on a copy, so the caller's Date keeps its view-unit values. Example: ratio
                // 0.5, ImageSourceWidth 1000, Date.Width 100 and Date.CenterX 200 give Width
                // 200/1000 = 0.2 and CenterX 400/1000 + 0.1 = 0.5.
                RoiDate rd=new RoiDate();
                rd.Width=Date.Width / ratio;
                rd.Width = rd.Width / ImageSourceWidth;                                
                
                rd.Height = Date.Height / ratio;
                rd.Height = rd.Height / ImageSourceHeight;

                rd.CenterX = Date.CenterX / ratio;
                // The incoming CenterX is used as the left edge. Half the normalised width is
                // added to get the centre. The Y axis is handled the same way.
                rd.CenterX = rd.CenterX / ImageSourceWidth+ rd.Width / 2;

                rd.CenterY = Date.CenterY / ratio;
                rd.CenterY = rd.CenterY / ImageSourceHeight+ rd.Height / 2;

                // The angle is passed through as received, with no scaling.
                rd.Angle = Date.Angle;
                OnRoiSizeChange(rd);
            }
        }

        //通知圆形区域大小变化了
        private void dorderixCircle_OnTheSizeChange(RoiDate Date)
        {
            // Unlike the frame handler, this one rewrites the caller's Date object in place.
            if (sImage.Source == null) return;
            double ratio = GetRatio();
            if (OnRoiSizeChange != null)
            {
                //通知Size改变     
                Date.MaxRadius = Date.MaxRadius / ratio;
                // MinRadius is only divided by ratio, so it stays in image pixels while Width,
                // Height and the centre become fractions. Example: ratio 2, MaxRadius 100,
                // ImageSourceWidth 400 give MaxRadius 50 and Width 100/400 = 0.25.
                Date.MinRadius = Date.MinRadius / ratio;  

                Date.Width = 2*Date.MaxRadius/ImageSourceWidth;
                Date.Height = 2*Date.MaxRadius/ImageSourceHeight;       

                // The circle's centre is already its centre, so no half-size offset is added here.
                Date.CenterX /= ratio;
                Date.CenterX /= ImageSourceWidth;
                
                Date.CenterY /= ratio;
                Date.CenterY /= ImageSourceHeight;

                OnRoiSizeChange(Date);
            }
        }

        public void Enlarge()//放大
        {
            if (sImage.Source == null) return;
            // Finds where the image's top-left sits on the canvas. The canvas centre minus that
            // point, divided by the current scale, is the canvas centre in unscaled image-element
            // units. Example: canvas width 800, image X -200, ScaleX 2 give (400 + 200) / 2 = 300.
            Point posion = sImage.TranslatePoint(new Point(0, 0), mapcanvas);//控件处于mapcanvas里的(0-ViewBoxWidth,0-ViewBoxHeight)
            posion.X = mapcanvas.ActualWidth / 2 - posion.X;
            posion.Y = mapcanvas.ActualHeight / 2 - posion.Y;
            posion.X /= sfr.ScaleX;
            posion.Y /= sfr.ScaleY;
            // The visible centre becomes the anchor point for the zoom.
            ChangeSize(posion, rate);
        }
        public void Shrink()//缩小
        {
            if (sImage.Source == null) return;
            Point posion = sImage.TranslatePoint(new Point(0, 0), mapcanvas);//控件处于mapcanvas里的(0-ViewBoxWidth,0-ViewBoxHeight)
            posion.X = mapcanvas.ActualWidth / 2 - posion.X;
            posion.Y = mapcanvas.ActualHeight / 2 - posion.Y;
            posion.X /= sfr.ScaleX;
            posion.Y /= sfr.ScaleY;
            // Uses the same centre-anchor calculation as Enlarge, with a 0.5 factor.
            ChangeSize(posion, 0.5);//缩小
        }

        #endregion


        #region Grid

        public void SetSizePanelVisible(Visibility visibility)
        {
            SizePanel.Visibility = visibility;
        }

        public void SetMousePanelVisible(Visibility visibility)
        {
            MousePanel.Visibility = visibility;
        }

        public void dorderixFrame_OnFremeMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Passes sImage as the sender, so a left click on a frame is handled like a left click
            // on the image.
            mouseLBDown(sImage, e);
        }

        private void InitGrid()
        {
            // The grid Path is created once. SetAboveCanvas only replaces its Data and toggles the
            // opacity of the above canvas.
            path.Stroke = Brushes.Black;
            path.StrokeThickness = 1;
            above.Children.Add(path);
        }

        Hashtable shapeHashtable = new Hashtable();
        Hashtable roiList = new Hashtable();
        double gridWidth = 0;
        Path path = new Path();
        /// <summary>
        /// Set by other code to ask for a grid redraw. viewbox_LayoutUpdated clears it after
        /// calling SetAboveCanvas. needFlashPoint does the same for CreatPointK.
        /// </summary>
        bool needFlash = false;
        bool needFlashPoint = false;
        private void SetAboveCanvas()
        {
            if (sImage.Source == null) return;

            // point is the image origin on the canvas, used to position the lines. point2 is the
            // image inset inside the viewbox.
            Point point = sImage.TranslatePoint(new Point(0, 0), mapcanvas);
            Point point2 = sImage.TranslatePoint(new Point(0, 0), viewbox);
            // Viewbox size minus twice the inset gives the image size inside the viewbox.
            // Multiplying by the scale gives its displayed size.
            double curImageWidth = (viewbox.ActualWidth - point2.X * 2) * sfr.ScaleX;
            double curImageHeight = (viewbox.ActualHeight - point2.Y * 2) * sfr.ScaleY;
            double oneWidth = curImageWidth / ImageSourceWidth;//计算放大后一个像素的宽度
            // The grid is shown only when one source pixel spans more than 50 canvas units.
            // Example: displayed width 6000 over 100 source pixels gives 60, so the grid is drawn.
            if (oneWidth > 50)
            {
                gridWidth = oneWidth;
                GeometryGroup geometryGroup = new GeometryGroup();
                // Only rows inside the visible area are generated, so the line count is limited by
                // the canvas size, not the image size. Example: image origin at Y -130 with
                // gridWidth 60 gives top ceil(130/60) = 3, the first line at canvas Y 50.
                int top = (int)Math.Ceiling((-point.Y / gridWidth));
                int bottom = (int)Math.Ceiling((above.ActualHeight - point.Y) / gridWidth);
                if (top < 0) top = 0;
                // Clamps the last row to the image height, so no lines are drawn below the image.
                if (bottom > curImageHeight / gridWidth)
                {
                    bottom = (int)Math.Ceiling(curImageHeight / gridWidth);
                }
                for (int i = top; i < bottom; i++)
                {
                    LineGeometry line = new LineGeometry(new Point(point.X, point.Y + gridWidth * i),
                        new Point(point.X + curImageWidth, point.Y + gridWidth * i));
                    geometryGroup.Children.Add(line);
                }

                // Columns use the same visible-range and clamping rules as the rows above.
                int left = (int)Math.Ceiling((-point.X / gridWidth));
                int right = (int)Math.Ceiling((above.ActualWidth - point.X) / gridWidth);
                if (left < 0) left = 0;
                if (right > curImageWidth / gridWidth)
                {
                    right = (int)Math.Ceiling(curImageWidth / gridWidth);
                }
                for (int i = left; i < right; i++)
                {
                    LineGeometry line = new LineGeometry(new Point(point.X + gridWidth * i, point.Y),
                        new Point(point.X + gridWidth * i, point.Y + curImageHeight));
                    geometryGroup.Children.Add(line);
                }
                path.Data = geometryGroup;
                above.Opacity = 1;
            }
            else
            {
                // Below the threshold the old geometry is kept but hidden by making the overlay
                // fully transparent.
                above.Opacity = 0;
            }
        }

        private void viewbox_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires for many layout passes. The flags make each requested redraw run
            // once rather than on every pass.
            if (!this.IsLoaded)
            {
                System.Console.WriteLine("VM_Interface: Not Loaded");
            }
            else {                
                if (needFlash)
                {
                    needFlash = false;
                    SetAboveCanvas();
                }
                if (needFlashPoint)
                {
                    try
                    {
                        // The flag is cleared before drawing, so a throwing CreatPointK is not
                        // retried on every later layout pass.
                        needFlashPoint = false;
                        CreatPointK();
                        //通知UI，图像载入完成
                        if (OnFreshExtendContent != null)
                        {
                            // Raised with this control as sender and null args, only after the
                            // point bitmap has been rebuilt.
                            OnFreshExtendContent(this, null);
                        }                            
                    }catch(System.Exception ex)
                    {
                        System.Console.WriteLine("VM_Interface: {0}", ex.Message);
                    }
                }
            }
            
        }

        #endregion
        #region 绘制点
        /// <summary>
        /// Collects every cross geometry made by the four point-drawing methods, in addition to the
        /// group each Path draws.
        /// </summary>
        GeometryGroup geometryGroup = new GeometryGroup();
        /// <summary>
        /// Cross half-size in screen units. pointWidth divides it by the total zoom so crosses keep
        /// the same on-screen size. Example: base 3, ScaleX 2 and viewScal 1.5 give 1.0 element
        /// units, which appear as 3 on screen.
        /// </summary>
        private double PointWidthBase = 3;
        private double pointWidth = 2;
        List<Path> pointPath = new List<Path>();
        List<Path> pointPathE = new List<Path>();
        /// <summary>
        /// 设置点的宽度基线
        /// </summary>
        /// <param name="pointWidthBase"></param>
        public void SetPointWidthBase(double pointWidthBase)
        {
            this.PointWidthBase = pointWidthBase;
        }

        /// <summary>
        /// 添加一系列的点
        /// </summary>
        /// <param name="ptList">点集合 建议用一个点创建一个集合,不然会引起颜色混乱</param>
        public void CreatePointList(List<Point> ptList)
        {
            if (sImage.Source == null) return;
            double ratio = GetRatio();
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);

            // Each call draws its own group. The crosses also go into geometryGroup, which
            // ResizeByScale walks to resize them.
            GeometryGroup pointGroup = new GeometryGroup();

            foreach (Point pt in ptList)
            {
                GeometryGroup geometryGroup1 = new GeometryGroup();
                // Adding 0.5 moves to the pixel's centre before scaling. Example: pixel (10, 20)
                // with ratio 2 gives a centre at (21, 41).
                LineGeometry line1 = new LineGeometry(new Point((pt.X + 0.5) * ratio - pointWidth,
                    (pt.Y + 0.5) * ratio - pointWidth), new Point((pt.X + 0.5) * ratio + pointWidth,
                    (pt.Y + 0.5) * ratio + pointWidth));
                LineGeometry line2 = new LineGeometry(new Point((pt.X + 0.5) * ratio - pointWidth,
                    (pt.Y + 0.5) * ratio + pointWidth), new Point((pt.X + 0.5) * ratio + pointWidth,
                    (pt.Y + 0.5) * ratio - pointWidth));
                geometryGroup1.Children.Add(line1);
                geometryGroup1.Children.Add(line2);
                geometryGroup.Children.Add(geometryGroup1);
                pointGroup.Children.Add(geometryGroup1);
            }
            Path p = new Path();
            p.Stroke = Brushes.LawnGreen;
            // Dividing by the total zoom keeps the stroke about one screen unit wide at any
            // magnification.
            p.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            p.IsHitTestVisible = false;
            p.Data = pointGroup;

            mView.Children.Add(p);
            shapeList.Add(p);
            pointPath.Add(p);
        }

        /// <summary>
        /// C++写入数据时需要重新定义数据量
        /// </summary>
        public bool NeedLargePoints
        {
            get
            {
                // Reports true once the X buffer holds at least 100000 entries, and false while it
                // has not been allocated.
                if (PointX_Buffer == null)
                    return false;
                return PointX_Buffer.Length >= 100000;
            }
            set
            {
                // Setting true replaces all three buffers with new zeroed arrays of 100000 entries
                // and leaves PointLenth unchanged. Setting false does nothing.
                if (value)
                {
                    PointX_Buffer = new float[100000];
                    PointY_Buffer = new float[100000];
                    PointColor_Buffer = new int[100000];
                }
            }
        }
        /// <summary>
        /// Number of buffer slots filled by AddNewPointK. It is also the index the next point is
        /// written to.
        /// </summary>
        int PointLenth = 0;

        /// <summary>
        /// Per-array colours and opacity for ExternPoint_Buffer, matched by index j in CreatPointK.
        /// A missing entry falls back to DefaultOkColor, DefaultNgColor or ExternOpacity.
        /// </summary>
        public List<int> ExternPoint_Buffer_OkColor=new List<int>();
        public List<int> ExternPoint_Buffer_NgColor = new List<int>();
        public List<float> ExternPoint_Buffer_Opacity = new List<float>();

        /// <summary>
        /// 统一的外部点的不透明度
        /// </summary>
        public double ExternOpacity = 1;
        /// <summary>
        /// Appends to three parallel arrays, allocating them on first use. Each colour int goes
        /// straight to a Bgra32 pixel, so it must carry its own alpha byte.
        /// </summary>
        public void AddNewPointK(float x, float y, int color)
        {
            if (PointX_Buffer == null)
            {
                NeedLargePoints = true;
            }

            // When full, each array grows by 100000 slots. BlockCopy counts bytes, so 4 per float
            // or int; 100000 entries copy 400000 bytes into 200000-slot arrays.
            if (PointLenth >= PointX_Buffer.Length)
            {
                int oldLen = PointX_Buffer.Length;
                float[] oldPointX_Buffer = PointX_Buffer;
                float[] oldPointY_Buffer = PointY_Buffer;
                int[] oldPointColor_Buffer = PointColor_Buffer;
                PointX_Buffer = new float[oldLen + 100000];
                PointY_Buffer = new float[oldLen + 100000];
                PointColor_Buffer = new int[oldLen + 100000];
                Buffer.BlockCopy(oldPointX_Buffer, 0, PointX_Buffer, 0, 4 * oldPointX_Buffer.Length);
                Buffer.BlockCopy(oldPointY_Buffer, 0, PointY_Buffer, 0, 4 * oldPointY_Buffer.Length);
                Buffer.BlockCopy(oldPointColor_Buffer, 0, PointColor_Buffer, 0, 4 * oldPointColor_Buffer.Length);
            }

            PointX_Buffer[PointLenth] = x;
            PointY_Buffer[PointLenth] = y;
            PointColor_Buffer[PointLenth] = color;
            PointLenth++;
        }
        public void DeletePointK(float x, float y)
        {
            // Runs only while PointsData is non-null. It scans until the first entry at exactly
            // (0, 0), which it takes as the unused zero tail.
            if (PointsData != null)
            {
                for (int i = 0; i < PointX_Buffer.Length; i++)
                {
                    if (PointX_Buffer[i] == 0 && PointY_Buffer[i] == 0)
                    {
                        break;
                    }
                    else if (PointX_Buffer[i] == x && PointY_Buffer[i] == y)
                    {
                        // Deletion sets X to -1, which CreatPointK skips. The slot stays counted
                        // in PointLenth, and every exact float match is marked.
                        PointX_Buffer[i] = -1;
                    }

                }
            }
        }

        public void DeletePointK(int index)
        {

            // Marks the slot at this index deleted in the same way, by setting its X to -1.
            PointX_Buffer[index] = -1;
        }

        public Point ImageOffset
        {
            get
            {
                // Canvas position of the viewbox's top-left: its centring offset, plus its Canvas
                // left/top, plus the tlt translation. CreatPointK computes the same origin inline.
                return new Point((mapcanvas.ActualWidth - viewbox.ActualWidth) / 2 + Canvas.GetLeft(viewbox) + tlt.X,
                                (mapcanvas.ActualHeight - viewbox.ActualHeight) / 2 + Canvas.GetTop(viewbox) + tlt.Y);
            }
        }
        public double OnePixelWidth//图像每个像素占有画布的宽度
        {
            get
            {
                if (sImage.Source != null)
                {
                    // Example: viewbox width 500, ScaleX 2 and a 1000-pixel-wide source give 1.0
                    // canvas unit per pixel. With no image the result is 0.
                    return viewbox.ActualWidth * sfr.ScaleX / ImageSourceWidth;
                }
                else
                    return 0;
            }
        }

        public double ViewWidth
        {
            get
            {
                return mapcanvas.ActualWidth;
            }
        }

        public double ViewHeight
        {
            get
            {
                return mapcanvas.ActualHeight;
            }
            
        }
        

        public int _pixelX = 0, _pixelY = 0, _pixelR = 0, _pixelG = 0, _pixelB = 0;

        //绘制点
        Byte2ImageSource b2SConvertor = new Byte2ImageSource();
        /// <summary>
        /// Rotation reused for every ROI rectangle in CreatPointK. Its centre and angle are
        /// overwritten for each rectangle.
        /// </summary>
        RotateTransform hu = new RotateTransform();
        /// <summary>
        /// CreatPointK declares its own local space, so it does not read this field.
        /// </summary>
        double space = 0.1;
        /// <summary>
        /// 传入的是映射到控件上的坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="color"></param>
        /// <param name="opacity"></param>
        /// <param name="tips"></param>
        public void CreatePoint(Point pt, int color, double opacity, string tips)
        {
            if (sImage.Source == null) return;
            double ratio = GetRatio();

            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup geometryGroup1 = new GeometryGroup();
            double x = (pt.X + 0.5) * ratio;
            double y = (pt.Y + 0.5) * ratio;
            LineGeometry line1 = new LineGeometry(new Point(x, y - pointWidth), new Point(x, y + pointWidth));
            LineGeometry line2 = new LineGeometry(new Point(x - pointWidth, y), new Point(x + pointWidth, y));
            geometryGroup1.Children.Add(line1);
            geometryGroup1.Children.Add(line2);
            geometryGroup.Children.Add(geometryGroup1);

            //点的线绘制
            Path p = new Path();
            p.Stroke = GetColorFromInt(color);
            p.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            // Hit testing is enabled only when a tooltip is set, because a WPF tooltip needs the
            // element to receive the mouse. A null tips is not equal to "" and takes this branch.
            if (tips != "")
            {
                p.ToolTip = tips;
                p.IsHitTestVisible = true;
            }
            else
            {
                p.IsHitTestVisible = false;
            }
            p.Opacity = opacity;
            p.Data = geometryGroup1;
            mView.Children.Add(p);
            shapeList.Add(p);
            pointPath.Add(p);
        }

        /// <summary>
        /// 写入图层命令
        /// </summary>
        public unsafe void CreatPointK()
        {            
            if (sImage.Source == null) return;
           // With no buffered points, no external arrays and no shapes, the cached bitmap is
           // cleared and the image source removed instead of drawing an empty bitmap.
           if(PointLenth<=0 && (ExternPoint_Buffer==null || ExternPoint_Buffer.Count==0) 
                && (ShapeList==null || ShapeList.Count==0))
            {
                b2SConvertor.Clear(); pointsImage.Source = null;                
            }
            else
            {
                
                //地理原点
                Point postion = new Point((mapcanvas.ActualWidth - viewbox.ActualWidth) / 2 + Canvas.GetLeft(viewbox) + tlt.X,
                                (mapcanvas.ActualHeight - viewbox.ActualHeight) / 2 + Canvas.GetTop(viewbox) + tlt.Y);
                double curImageWidth = (viewbox.ActualWidth) * (sfr.ScaleX);
                // A zero displayed width would make space 0 and the divisions for tx and ty below
                // undefined, so drawing stops.
                if (curImageWidth == 0) return;
                // Displayed canvas pixels per source pixel.
                double space = curImageWidth / (ImageSourceWidth);
                int x = 0;
                int y = 0;
                // The bitmap matches the canvas in whole pixels. A zero dimension cannot back a
                // bitmap, so drawing stops.
                int W = (int)mapcanvas.ActualWidth, H = (int)mapcanvas.ActualHeight;
                if(W==0 || H==0) return;
                WriteableBitmap wb = b2SConvertor.Init(W, H, PixelFormats.Bgra32);
                if (wb == null) return;
                pointsImage.Source = wb;

                // Back-buffer writes are valid only between Lock and Unlock. Stride is divided by
                // 4 because each Bgra32 pixel is one int.
                wb.Lock();
                var pBuffer = wb.BackBuffer;
                unsafe
                {
                    byte* ptr = (byte*)(pBuffer.ToPointer());
                    var wwe_Stride = wb.BackBufferStride / 4;
                    //清空为全透明
                    int* temp = (int*)ptr;
                    wb.Clear();

                    // Mapping an image coordinate p as (p + tx) * space equals p * space + space /
                    // 2 + origin, which is the pixel centre on the canvas. Example: space 2,
                    // origin X 100, p 10 give (10 + 50.5) * 2 = 121.
                    double tx = 0.5 + postion.X / space;
                    double ty = 0.5 + postion.Y/ space;

                    if (ShapeList != null && ShapeList.Count>0)
                    {
                        // Ten ints hold five vertices. The last repeats the first so the polyline
                        // closes the rectangle.
                        int[] PerspectivePointList = new int[10];
                        var rects = ShapeList.OfType<IRect>();
                        foreach (IRect roi in rects)
                        {
                            // The ROI centre is mapped like a point. The corners are laid out
                            // axis-aligned around it and rotated about that centre only when the
                            // angle is non-zero.
                            hu.CenterX = (roi.CenterX + tx) * space;
                            hu.CenterY = (roi.CenterY + ty) * space;

                            hu.Angle = roi.Angle;
                            var width = roi.Width * space;
                            var height = roi.Height * space;
                            Point boxMin = new Point(hu.CenterX - width / 2, hu.CenterY - height / 2);
                            Point boxMax2 = new Point(boxMin.X + width, boxMin.Y);
                            Point boxMax = new Point(boxMax2.X, boxMin.Y + height);
                            Point boxMax3 = new Point(boxMin.X, boxMax.Y);
                            if (hu.Angle != 0)
                            {
                                boxMin = hu.Transform(boxMin);
                                boxMax2 = hu.Transform(boxMax2);
                                boxMax = hu.Transform(boxMax);
                                boxMax3 = hu.Transform(boxMax3);
                            }
                            PerspectivePointList[0] = (int)(boxMin.X);
                            PerspectivePointList[1] = (int)(boxMin.Y);
                            PerspectivePointList[2] = (int)(boxMax2.X);
                            PerspectivePointList[3] = (int)(boxMax2.Y);
                            PerspectivePointList[4] = (int)(boxMax.X);
                            PerspectivePointList[5] = (int)(boxMax.Y);
                            PerspectivePointList[6] = (int)(boxMax3.X);
                            PerspectivePointList[7] = (int)(boxMax3.Y);
                            PerspectivePointList[8] = PerspectivePointList[0];
                            PerspectivePointList[9] = PerspectivePointList[1];
                            wb.DrawPolyline(PerspectivePointList,Colors.Blue);
                        }
                    }
                    
                    {
                        fixed (float* pointX = PointX_Buffer)
                        {
                            fixed (float* pointY = PointY_Buffer)
                            {
                                fixed (int* pointColor = PointColor_Buffer)
                                {
                                    // Each point fills a 2×2 block to the right and below, so x
                                    // and y are kept at least 4 short of W and H. This keeps x + 1
                                    // and y + 1 inside the bitmap.
                                    int Weeh = W - 4;
                                    int Heeh = H - 4;
                                    if(ExternPoint_Buffer!=null)
                                    {
                                        // Each byte array is read as a packed array of
                                        // IMVS_PATMATCH_POINT_INFO. The count is length divided by
                                        // struct size, so trailing partial bytes are ignored.
                                        var StructSize= Marshal.SizeOf< IMVS_PATMATCH_POINT_INFO>();
                                        //基于结构体写入
                                        //显示拟合点在这里完成
                                        for (int j = 0; j < ExternPoint_Buffer.Count; j++)
                                        {
                                            // Masking to 24 bits drops any alpha in the caller's
                                            // colour. The alpha comes from the opacity instead.
                                            var okColor = ExternPoint_Buffer_OkColor.Count>j? ExternPoint_Buffer_OkColor[j] & 0xFFFFFF  : DefaultOkColor;
                                            var ngColor = ExternPoint_Buffer_NgColor.Count>j? ExternPoint_Buffer_NgColor[j] & 0xFFFFFF  : DefaultNgColor;
                                            var Opacity = ExternPoint_Buffer_Opacity.Count>j ? ExternPoint_Buffer_Opacity[j] : ExternOpacity;
                                            // Opacity 0..1 becomes the top byte. Example: 0.5
                                            // gives 127, so 0x7F000000. On little-endian memory an
                                            // 0xAARRGGBB int lands in Bgra32 order, which makes
                                            // 0xFFFF00 yellow.
                                            int tempa= ((int)(Opacity * 255)) <<24;
                                            int greenColor = tempa | okColor;
                                            int yellowColor = tempa | 0xFFFF00;
                                            int redColor = tempa | ngColor;                                            
                                            var bytes = ExternPoint_Buffer[j];
                                            if (bytes == null) continue;
                                            var tempLen = bytes.Length;
                                            fixed(byte *b=bytes)
                                            {
                                                var tempExternPoint_Bufferptr= (IMVS_PATMATCH_POINT_INFO*)b;
                                                var tempCount =tempLen/ StructSize;
                                                // The array stays pinned for the whole loop because
                                                // Parallel.For returns only after every iteration
                                                // finishes. When two points land on the same pixel,
                                                // whichever write comes last shows.
                                                Parallel.For(0, tempCount,(int i)=>
                                                {
                                                    //误差为0是绿色,误差为1是黄色,其余是红色
                                                    IMVS_PATMATCH_POINT_INFO pointInfo=tempExternPoint_Bufferptr[i];
                                                    int tempX = (int)((pointInfo.MatchOutlineX + tx) * space);
                                                    if (tempX < 0 || tempX > Weeh)
                                                    {
                                                        return;
                                                    }
                                                    int tempY = (int)((pointInfo.MatchOutlineY + ty) * space);
                                                    if (tempY < 0 || tempY >Heeh)
                                                    {
                                                        return;
                                                    }

                                                    int tempColor ;
                                                    var tempScore = pointInfo.MatchOutlineScore;
                                                    if ((tempScore == 0f))
                                                    {
                                                        tempColor = greenColor;
                                                    }
                                                    else if ((tempScore == 1f))
                                                    {
                                                        tempColor = yellowColor;
                                                    }
                                                    else
                                                    {
                                                        tempColor = redColor;
                                                    }

                                                    // Writes the 2×2 block in the order: pixel, right
                                                    // neighbour, the one below that, then below the
                                                    // start pixel.
                                                    int* bytesTemp = temp + tempY * wwe_Stride + tempX;
                                                    *bytesTemp = tempColor;
                                                    bytesTemp++;
                                                    *bytesTemp = tempColor;
                                                    bytesTemp = bytesTemp + wwe_Stride;
                                                    *bytesTemp = tempColor;
                                                    bytesTemp--;
                                                    *bytesTemp = tempColor;
                                                } );
                                                
                                            }                      
                                            
                                            
                                        }
                                    }
                                    
                                    //显示软件自身点集
                                     for (int i = 0; i < PointLenth; i++)
                                    {
                                        // Negative X marks a slot deleted by DeletePointK. The
                                        // colour int is copied as stored, alpha included.
                                        if (pointX[i] < 0)
                                            continue;
                                        x = (int)((pointX[i] + tx) * space);
                                        if (x < 0 || x > Weeh) continue;
                                        y = (int)((pointY[i] + ty) * space);
                                        if (y < 0 || y > Heeh) continue;
                                        
                                        int* bytes =pointColor + i;
                                        int* bytesTemp = temp + y * wwe_Stride + x;
                                        *bytesTemp = *bytes;
                                        bytesTemp++;
                                        *bytesTemp = *bytes;
                                        bytesTemp = bytesTemp + wwe_Stride;
                                        *bytesTemp = *bytes;
                                        bytesTemp--;
                                        *bytesTemp = *bytes;
                                    }
                                }
                            }
                        }
                    }                    
                   
                }
                // Marks the whole bitmap dirty, so WPF re-renders everything written since Lock.
                wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
                wb.Unlock();
            }
        }

        /// <summary>
        /// Same drawing as CreatePoint, but the Path is tracked in shapeListE and pointPathE
        /// instead.
        /// </summary>
        public unsafe void CreatePointEE(Point pt, int color, double opacity, string tips)
        {
            if (sImage.Source == null) return;
            double ratio = GetRatio();

            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup geometryGroup1 = new GeometryGroup();
            double x = (pt.X + 0.5) * ratio;
            double y = (pt.Y + 0.5) * ratio;
            LineGeometry line1 = new LineGeometry(new Point(x, y - pointWidth), new Point(x, y + pointWidth));
            LineGeometry line2 = new LineGeometry(new Point(x - pointWidth, y), new Point(x + pointWidth, y));
            geometryGroup1.Children.Add(line1);
            geometryGroup1.Children.Add(line2);
            geometryGroup.Children.Add(geometryGroup1);

            //点的线绘制
            Path p = new Path();
            p.Stroke = GetColorFromInt(color);
            p.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (tips != "")
            {
                p.ToolTip = tips;
                p.IsHitTestVisible = true;
            }
            else
            {
                p.IsHitTestVisible = false;
            }
            p.Opacity = opacity;
            p.Data = geometryGroup1;
            mView.Children.Add(p);
            shapeListE.Add(p);
            pointPathE.Add(p);
        }
        /// <summary>
        /// Draws the whole list as one Path of diagonal crosses. The colour, opacity and tips apply
        /// to every point in it.
        /// </summary>
        public void CreatePointE(List<Point> ptList, int color, double opacity, string tips)
        {
            if (sImage.Source == null) return;
            double ratio = GetRatio();
            pointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            GeometryGroup lineGroup = new GeometryGroup();
            foreach (Point pt in ptList)
            {
                GeometryGroup geometryGroup1 = new GeometryGroup();
                double x = (pt.X + 0.5) * ratio;
                double y = (pt.Y + 0.5) * ratio;
                LineGeometry line1 = new LineGeometry(new Point(x - pointWidth, y - pointWidth),
                    new Point(x + pointWidth, y + pointWidth));
                LineGeometry line2 = new LineGeometry(new Point(x - pointWidth, y + pointWidth),
                    new Point(x + pointWidth, y - pointWidth));
                // The line geometries go directly into lineGroup, which this Path draws. The
                // per-point group is kept in geometryGroup alongside the other markers.
                lineGroup.Children.Add(line1);
                lineGroup.Children.Add(line2);
                geometryGroup1.Children.Add(line1);
                geometryGroup1.Children.Add(line2);
                geometryGroup.Children.Add(geometryGroup1);
            }

            //点的线绘制
            Path p = new Path();
            p.Stroke = GetColorFromInt(color);
            p.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (tips != "")
            {
                p.ToolTip = tips;
                p.IsHitTestVisible = true;
            }
            else
            {
                p.IsHitTestVisible = false;
            }
            p.Opacity = opacity;
            p.Data = lineGroup;
            mView.Children.Add(p);
            shapeListE.Add(p);
            pointPathE.Add(p);
        }

        #endregion

        #region hu_image处理
        Byte2ImageSource _byte2Image = new Byte2ImageSource();

        //图像相关
        #region 变量定义
        double _imageViewWidth = 0;
        double _imageViewHeight = 0;
        public bool _IsDrawRoi = false;
        #endregion

        /// <summary>
        /// 是否图像数据是压缩的
        /// </summary>
        bool IsSourceDataCompressed = false;

        int DataFlag = -1;
        ImageLockData _imageLockData = new ImageLockData();

        Size _lastImageSize;


        #region 事件函数
        Point curPoint;
        Point offset = new Point(0, 0);
        bool _enableZoomIn = true;
        bool _enableZoomOut = true;
        int curImageX = -1;
        int curImageY = -1;
        /// <summary>
        /// Cleared by Window_Activated whenever the host window is activated again.
        /// </summary>
        public bool isDragging = false;
        //图像确认后无缩放不移动
        private bool _IsDisplayPixelAuto = false;        

        object WaitObj = new object();

        /// <summary>
        /// 当前缩放
        /// </summary>
        public double viewScal = 1;
        List<double> scales = new List<double>() { 1 };

        double lastysfr = 1;
        #endregion

        #region 键盘事件
        private Mvvm.Commands.DelegateCommand _CtrlVCommand = null;
        private Mvvm.Commands.DelegateCommand _CtrlCCommand = null;
        private Mvvm.Commands.DelegateCommand _CtrlACommand = null;

        #endregion
        #endregion

    }
}
