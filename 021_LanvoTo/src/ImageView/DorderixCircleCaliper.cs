/*
 * Runs an interactive WPF editor for an annular-sector caliper region: a circle with an outer
 * Radius and an inner MinRadius, limited to the sweep from StartAngle to EndAngle, with CaliperNum
 * rotated rectangles drawn along the outer arc. Each geometric value exists twice as a dependency
 * property, once in display units and once as a T-prefixed value divided by owner.Radio, and
 * change callbacks keep the two in step and move the handle controls. A left-button press records
 * which element was grabbed, and the grandparent's MouseMove then reshapes the region until
 * mouse-up reports the change. Static members separately draw a preview circle while a new region
 * is being drawn with the mouse, and add a parameter object on release.
 */
using Apps.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Bitmap = System.Drawing.Bitmap;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixCircleCaliper.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixCircleCaliper : DorderixROIBase, RectangleRoi, IDisposable, INotifyPropertyChanged


    {

        /// <summary>
        /// Radius cap in T units. Drag handlers compare against MaxRadius * owner.Radio, so the cap
        /// is applied in display units at the current ratio.
        /// </summary>
        public const double MaxRadius = 10000; //DorderixCircleCaliper的最大半径限制

        #region Property Changed事件
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property. Several getters below call this too, so
        /// that reading one bound value makes the binding refresh a value that depends on it.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region 撤销时的 销毁 替代物
        /// <summary>
        /// DeInit runs first, so it also ends any static preview drawing and disposes the two
        /// move-handle cursors. Then the handler that UserControl_Loaded attached to the
        /// grandparent element is removed.
        /// </summary>
        public void Dispose()
        {
            this.DeInit();
            if (parent != null)
            {
                parent.MouseMove -= zparent_MouseMove;
            }
        }
        /// <summary>
        /// View that hosts the static preview circle. It is static, so only one preview can exist
        /// at a time across all instances, and it is null whenever no preview is running.
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        /// <summary>
        /// Preview shape that is added to Owner's ROI children while a new circle is being drawn.
        /// It is cleared with Owner when the preview ends.
        /// </summary>
        public static System.Windows.Shapes.Path substitute;

        private static EllipseGeometry ellipseGeometry;

        /// <summary>
        /// View position of the press that started the preview. It becomes the fixed centre of the
        /// preview circle.
        /// </summary>
        private static Point MouseDownPoint { get; set; }

        /// <summary>
        /// Set by the first preview mouse move. The release handler adds a parameter only if this
        /// is set, so a click without movement creates nothing.
        /// </summary>
        private static bool IsMoved { get; set; }

        //关掉撤销模式的替代物
        public static void DoFinishSubstitute()
        {
            // Cancels a running preview without adding a parameter. It is a no-op when none is
            // running, which makes it safe for DeInit to call on every instance.
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;



            Owner = null;
            substitute = null;
            ellipseGeometry = null;
        }
        //开启撤销模式的替代物
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {
            // Starts a preview: it hooks the view's scale, move and up events to the static
            // handlers, then creates an ellipse path and adds it to the view. DoFinishSubstitute
            // or the mouse-up handler must end it, or the handlers stay attached.
            Owner = view;
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;
            Owner.OnDrawRoi_MouseUpChange += OnDrawROISubstitute_MouseUp;

            MouseDownPoint = mouseDownPoint;
            substitute = new System.Windows.Shapes.Path();
            ellipseGeometry = new System.Windows.Media.EllipseGeometry();
            substitute.Data = ellipseGeometry;
            substitute.Stroke = DorderixROIBase.SubstituteBrush;
            // The stroke is the inverse of the total zoom, so the outline stays one screen pixel
            // wide. For example, ScaleX 2 and ViewScale 1.5 give a thickness of 1/3.
            substitute.StrokeThickness = 1d / (Owner.ScaleTransform.ScaleX * Owner.ViewScale);
            IsMoved = false;

            Owner.AddROIChild(substitute);
        }

        #endregion

        #region 图片 增加图标
        /// <summary>
        /// Base cursor bitmap loaded in the constructor. Child_MouseMove rotates a copy of it to
        /// build each handle's cursor.
        /// </summary>
        Bitmap image;

        #endregion

        /// <summary>
        /// Offset from the mouse to the grabbed element's centre at press time, in parent
        /// coordinates. SetCaliperSize adds it back so that a resize tracks the handle centre
        /// rather than the raw cursor.
        /// </summary>
        private double XOffset;
        private double YOffset;

        /// <summary>
        /// Invoked by DoCallBack at the end of each drag, with the DataContext as its argument.
        /// </summary>
        public SizeChange OnTheSizeChange;

        public delegate void SizeChange(object Param);

        private const uint Cursor_width = 20;
        private const uint Cursor_height = 20;

        /// <summary>
        /// The XAML must be initialised first so the named child controls exist. The embedded image
        /// is then copied into a new Bitmap, so the resource stream can be closed without
        /// invalidating the image.
        /// </summary>
        public DorderixCircleCaliper()
        {
            InitializeComponent();

            //获取项目编译中 添加的 图片资源
            Stream myStream = this.GetType().Assembly.GetManifestResourceStream("VM.PcUI.Resources.鼠标双向箭头.png");
            // Image.FromStream needs its stream to stay open, so a copy is made and only the copy
            // is kept.
            using (System.Drawing.Image loaded = Bitmap.FromStream(myStream))
            {
                image = new Bitmap(loaded);
            }
            myStream.Dispose();//释放资源


            //初始化自定义控件
            childControlList.Add(startAngle);
            // Every control in childControlList is later cast to IArea, so every control added
            // here has to implement it. Otherwise the foreach cast below throws.
            childControlList.Add(endAngle);
            childControlList.Add(rec1);
            // Only the handles whose cursor should rotate with the geometry are hooked to
            // Child_MouseMove. These are rec1, rec2, moveRec1, moveRec2 and the eight caliper-size
            // handles.
            rec1.MouseMove += Child_MouseMove;
            childControlList.Add(rec2);
            rec2.MouseMove += Child_MouseMove;
            childControlList.Add(startArrow);
            childControlList.Add(endArrow);
            childControlList.Add(radiusArrow);
            childControlList.Add(minRadiusArrow);
            childControlList.Add(moveRec1);
            moveRec1.MouseMove += Child_MouseMove;
            childControlList.Add(moveRec2);
            moveRec2.MouseMove += Child_MouseMove;
            childControlList.Add(top_left);
            top_left.MouseMove += Child_MouseMove;
            childControlList.Add(top);
            top.MouseMove += Child_MouseMove;
            childControlList.Add(top_right);
            top_right.MouseMove += Child_MouseMove;
            childControlList.Add(left);
            left.MouseMove += Child_MouseMove;
            childControlList.Add(right);
            right.MouseMove += Child_MouseMove;
            childControlList.Add(bottom_left);
            bottom_left.MouseMove += Child_MouseMove;
            childControlList.Add(bottom);
            bottom.MouseMove += Child_MouseMove;
            childControlList.Add(bottom_right);
            bottom_right.MouseMove += Child_MouseMove;




            // Gives each child a back-reference to this control.
            foreach (IArea item in childControlList)
            {
                item.Container = this;
            }
        }
        //添加缩放变换事件绑定
        public void Init()
        {
            // Hooks each child and this control to the owner's zoom notifications. It needs owner
            // to be set, and it does nothing if owner is null. DeInit removes exactly these
            // handlers.
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange += item.OnScaleChange;
                }
                owner.OnScaleChange += OnScaleChange;
            }
        }
        //移除缩放变换事件绑定
        public void DeInit()
        {
            //撤销的替代物
            DoFinishSubstitute();
            //Cursor的释放
            if (moveRec1.Cursor != null)
            {
                // Only the two move-handle cursors are released here. Child_MouseMove creates a
                // new Cursor each time the angle changes and disposes the previous one.
                moveRec1.Cursor.Dispose();
                moveRec1.Cursor = null;
            }
            if (moveRec2.Cursor != null)
            {
                moveRec2.Cursor.Dispose();
                moveRec2.Cursor = null;
            }

            // Unhooks the same handlers that Init attached, so Init and DeInit have to be called
            // with the same owner.
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
                owner.OnScaleChange -= OnScaleChange;
            }
        }

        //收到 图片 放大缩小倍数通知后，用于计算各个组件的稳定大小等信息
        public void OnScaleChange(Object sender, Object Tag)
        {

            // Tag carries the view's own scale factor. It defaults to 1 when it is not a double.
            double scale = 1;
            if (Tag is double)
            {
                scale = (double)Tag;
            }

            // The inverse of the total zoom turns one screen pixel into local units. For example,
            // ScaleX 4 and Tag 0.5 give 0.5. Scale keeps the value for the snap thresholds used
            // while dragging.
            var tempStrokeThickness = 1 / ((sender as ScaleTransform).ScaleX * scale);
            this.Scale = tempStrokeThickness;
            TStrokeThickness = tempStrokeThickness;
            PathFillColor.StrokeThickness = tempStrokeThickness;
            PathFillColor2.StrokeThickness = tempStrokeThickness;

            // Negative margins equal to the border thickness keep the border outside the content
            // rather than shrinking it.
            bd.BorderThickness = new Thickness(tempStrokeThickness);
            bd.Margin = new Thickness(-tempStrokeThickness);
            // Edge handles are 8 screen pixels thick. A negative margin of half that width centres
            // each handle on its edge.
            var tempWidth = 8 * tempStrokeThickness;
            var half = tempWidth / 2;
            left.Width = tempWidth;
            left.Margin = new Thickness(0, 0, -half, 0);
            right.Width = tempWidth;
            right.Margin = new Thickness(-half, 0, 0, 0);
            top.Height = tempWidth;
            top.Margin = new Thickness(0, 0, 0, -half);
            bottom.Height = tempWidth;
            bottom.Margin = new Thickness(0, -half, 0, 0);



            // The text stays 14 screen pixels high at any zoom.
            tb.FontSize = 14 * tempStrokeThickness;

            // The stroke width has changed, so the caliper rectangles are redrawn with the new pen
            // thickness.
            DrawCaliper();
        }
        /// <summary>
        /// Direction in degrees from the inner start point to the outer start point, which is the
        /// radial direction at the start edge. It is in (-180, 180] because it comes from Atan2.
        /// </summary>
        public double StartArrowAngle
        {
            get
            {
                return 180 * Math.Atan2(StartPoint.Y - MinStartPoint.Y, StartPoint.X - MinStartPoint.X) / Math.PI;
            }
        }
        public double EndArrowAngle
        {
            get
            {
                return 180 * Math.Atan2(EndPoint.Y - MinEndPoint.Y, EndPoint.X - MinEndPoint.X) / Math.PI;
            }
        }
        /// <summary>
        /// Midpoint of the start edge between the inner and outer circles.
        /// </summary>
        public Point StartArrowPoint
        {
            get
            {
                // Notifying StartArrowAngle from the getter makes the arrow rotation refresh
                // whenever its position is read.
                NotifyPropertyChanged("StartArrowAngle");
                return new Point((StartPoint.X + MinStartPoint.X) / 2, (StartPoint.Y + MinStartPoint.Y) / 2);
            }
        }
        public Point EndArrowPoint
        {
            get
            {
                NotifyPropertyChanged("EndArrowAngle");
                return new Point((EndPoint.X + MinEndPoint.X) / 2, (EndPoint.Y + MinEndPoint.Y) / 2);
            }
        }

        /// <summary>
        /// Set only by ChangeRadiusArrowAngle. It is the sweep-direction tangent angle at two
        /// thirds of the arc.
        /// </summary>
        private double _RadiusArrowAngle = 0;



        /// <summary>
        /// The setter also notifies both arrow points, because they are computed from this angle on
        /// each read.
        /// </summary>
        public double RadiusArrowAngle
        {
            get
            {
                return _RadiusArrowAngle;
            }
            set
            {
                // Notifications are skipped when the value is unchanged, which limits redundant
                // binding updates during drags.
                if(_RadiusArrowAngle!= value)
                {
                    _RadiusArrowAngle = value;
                    NotifyPropertyChanged("RadiusArrowPoint");
                    NotifyPropertyChanged("MinRadiusArrowPoint");
                    NotifyPropertyChanged("RadiusArrowAngle");
                }
            }
        }

        /// <summary>
        /// Shared rotation reused by many methods. Each user sets CenterX, CenterY and Angle before
        /// calling Transform, because earlier callers leave it at their own values.
        /// </summary>
        RotateTransform tlt = new RotateTransform();



        /// <summary>
        /// Each read rotates StartPoint about the local centre by the offset stored in
        /// RadiusArrowAngle.
        /// </summary>
        public Point RadiusArrowPoint  //根据改变的RadiusArrowAngle属性重新计算得出的 大圆弧箭头位置
        {
            get
            {
                RotateTransform rt = new RotateTransform();
                rt.CenterX = Radius;
                rt.CenterY = Radius;
                // This removes the StartAngle and 90-degree terms that ChangeRadiusArrowAngle
                // added, leaving two thirds of the sweep. For example, a 0 to 90 clockwise arc
                // gives RadiusArrowAngle 150 and a rotation of 60.
                rt.Angle = ClockWise == SweepDirection.Clockwise ? _RadiusArrowAngle - StartAngle - 90 : StartAngle - _RadiusArrowAngle - 90;
                // For counterclockwise arcs the inverse rotation is used, so the point moves
                // against screen-clockwise by the same two thirds of the sweep.
                return ClockWise == SweepDirection.Clockwise ? rt.Transform(StartPoint) : rt.Inverse.Transform(StartPoint);
            }
        }

        /// <summary>
        /// The same construction as RadiusArrowPoint, applied to MinStartPoint, so the arrow sits
        /// on the inner circle at the same angle.
        /// </summary>
        public Point MinRadiusArrowPoint//根据改变的RadiusArrowAngle属性重新计算得出的 小圆弧箭头位置
        {
            get
            {
                RotateTransform rt = new RotateTransform();
                rt.CenterX = Radius;
                rt.CenterY = Radius;
                rt.Angle = ClockWise == SweepDirection.Clockwise ? _RadiusArrowAngle - StartAngle - 90 : StartAngle - _RadiusArrowAngle - 90;
                return ClockWise == SweepDirection.Clockwise ? rt.Transform(MinStartPoint) : rt.Inverse.Transform(MinStartPoint);
            }
        }
        /// <summary>
        /// Radius minus MinRadius, captured by Doth at press time. The radius cap tests use it to
        /// limit the other circle too. It is negative when the inner radius exceeds the outer one.
        /// </summary>
        private double Distance = 0;

        #region 替代物 相关

        /// <summary>
        /// Keeps the preview outline at one screen pixel when the view zoom changes. It uses the
        /// same formula as OnScaleChange.
        /// </summary>
        public static void OnScaleChangeSubstitute(Object sender, Object Tag)
        {

            double scale = 1;
            if (Tag is double)
            {
                scale = (double)Tag;
            }
            substitute.StrokeThickness = 1 / ((sender as ScaleTransform).ScaleX * scale);
        }

        /// <summary>
        /// Grows the preview circle from the press point to the cursor. It ignores moves when no
        /// preview is running or the image has no source.
        /// </summary>
        public static void OnDrawROISubstitute_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Owner == null)
                return;
            if (Owner.SourceImage.Source == null)
                return;
            if (!IsMoved)
                IsMoved = true;
            Point curPoint = e.GetPosition(Owner.SourceImage);
            // Clamps the cursor to the image bounds, so the radius is measured to a point inside
            // the image.
            if (curPoint.X < 0) curPoint.X = 0;
            if (curPoint.Y < 0) curPoint.Y = 0;
            if (curPoint.X > Owner.SourceImage.Width) curPoint.X = Owner.SourceImage.Width;
            if (curPoint.Y > Owner.SourceImage.ActualHeight) curPoint.Y = Owner.SourceImage.ActualHeight;
            double minX, minY;
            if (curPoint.X < MouseDownPoint.X)
            {
                minX = curPoint.X;
            }
            else
            {
                minX = MouseDownPoint.X;
            }
            if (curPoint.Y < MouseDownPoint.Y)
            {
                minY = curPoint.Y;
            }
            else
            {
                minY = MouseDownPoint.Y;
            }
            // The press point stays the centre. The radius is the straight-line distance to the
            // cursor; for example, a press at (10,10) and a cursor at (13,14) give 5.
            ellipseGeometry.Center = MouseDownPoint;
            var len = Math.Sqrt(Math.Pow(curPoint.X - MouseDownPoint.X, 2) + Math.Pow(curPoint.Y - MouseDownPoint.Y, 2));
            ellipseGeometry.RadiusX = len;
            ellipseGeometry.RadiusY = len;
        }
        /// <summary>
        /// Ends the preview in the same way as DoFinishSubstitute, then turns the circle into a
        /// parameter object if the mouse moved.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Owner == null)
                return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;

            // A parameter is added only after at least one move, so a click alone adds nothing.
            if (IsMoved)
            {
                // Owner may supply a prepared parameter object. A new default one is created when
                // it returns nothing of this type.
                var Param = Owner.DoGetExtendROIParam(RoiUIType.DorderixCircleCaliperRoi) as DorderixCircleCaliperRoiParameter;
                if (Param == null)
                {
                    Param = new DorderixCircleCaliperRoiParameter();
                }
                Point point = ellipseGeometry.Center;
                // Converts display coordinates to parameter units: divide by Radio, then subtract
                // 0.5, which is the inverse of OnTCenterPointChanged. For example, Radio 2 and
                // centre (201,101) give (100,50).
                point.X = (point.X / Owner.Radio - 0.5);
                point.Y = (point.Y / Owner.Radio - 0.5);
                Param.CenterPoint = point;
                // The radius is only divided by Radio, with no half-unit offset, because it is a
                // length and not a position.
                Param.Radius = ellipseGeometry.RadiusX / Owner.Radio;
                // The initial caliper size comes from the radius: its width is a third of it and
                // its height a sixth. For example, radius 30 gives width 10 and height 5.
                Param.CaliperWidth = Param.Radius / 3;
                Param.CaliperHeight = Param.CaliperWidth / 2;

                // Adding the parameter to RoiList is the only way a drawn preview becomes a
                // region.
                Owner.RoiList.Add(Param);
            }
            // The static state is cleared so the next InitSubstitute starts fresh and later events
            // are ignored.
            Owner = null;
            substitute = null;
            ellipseGeometry = null;

        }
        #endregion


        /// <summary>
        /// When true, inner-radius drags are clamped to Radius, and crossing the chord in an
        /// outer-arc drag swaps the endpoints instead of reversing ClockWise.
        /// </summary>
        public bool IsRadiusLimit { get; set; } = false; //优先级低于工具的ROI数据

        /// <summary>
        /// All handle controls, filled once in the constructor. It is used for scale hookup and for
        /// the hover show/hide passes.
        /// </summary>
        List<System.Windows.Controls.Control> childControlList = new List<System.Windows.Controls.Control>();

        /// <summary>
        /// Name of the element pressed in Doth. zparent_MouseMove picks its drag behaviour from it.
        /// </summary>
        string curType = "";

        /// <summary>
        /// Pressed child, whose IsPressed flag is cleared on mouse-up.
        /// </summary>
        IArea curControl = null;
        /// <summary>
        /// One screen pixel in local units, set by OnScaleChange. It scales the 5-pixel
        /// inner-radius snap and the 2-unit angle snap.
        /// </summary>
        private double Scale = 1;

        /// <summary>
        /// 鼠标按下时的移动
        /// </summary>
        /// <param name="rectangleArea"></param>
        /// <param name="e"></param>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            // Clears the changed flag at the start of each drag. The T and angle change callbacks
            // set it again.
            IsParamChanged = false;
            // curType is the element's Name, so handles are matched by their XAML names in
            // zparent_MouseMove.
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;

            // Stores the band width at press time for the radius caps.
            Distance = Radius - MinRadius;
            // Capturing the mouse keeps mouse-up reaching this control even when the cursor leaves
            // it.
            this.CaptureMouse();
            var startPoint = e.GetPosition(parent);
            // Centre of the pressed element, expressed in parent coordinates.
            var designPosition = rectangleArea.TranslatePoint(new Point(rectangleArea.ActualWidth / 2, rectangleArea.ActualHeight / 2), parent);

            // Adding this offset to later mouse positions gives where the element's centre should
            // be, no matter where inside the element the press landed.
            XOffset = designPosition.X - startPoint.X;
            YOffset = designPosition.Y - startPoint.Y;
            // zparent_MouseMove acts only while this is set. UserControl_MouseUp clears it.
            isDragging = true;
        }

        /// <summary>
        /// On first load it attaches the drag handler to the grandparent, so drags keep updating
        /// when the cursor leaves this control's square.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Lets bindings pick up IsRadiusLimit, which is a plain property without its own
            // change notification.
            NotifyPropertyChanged("IsRadiusLimit");

            if (parent == null)
            {
                // The parent is found once only. Dispose removes the handler that is added here.
                parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += zparent_MouseMove;
            }
        }
        /// <summary>
        /// 同步各个控件的鼠标样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Child_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Each handle gets a cursor rotated to match the current geometry. Tag caches the
            // angle the cursor was built for, so a new cursor is made only when that angle
            // changes.
            switch ((sender as FrameworkElement).Name)
            {
                case "moveRec1":
                    {
                        // A null Tag means no cursor has been built yet, so the first move always
                        // builds one.
                        if (moveRec1.Tag == null || (double)moveRec1.Tag != StartAngle)
                        {
                            moveRec1.Tag = StartAngle;
                            // Adding 90 degrees turns the cursor across the radius, along the
                            // direction in which this handle rotates the start edge.
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)StartAngle + 90);
                        if(moveRec1.Cursor!=null) moveRec1.Cursor.Dispose();
                        moveRec1.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "moveRec2":
                    {
                        if (moveRec2.Tag == null || (double)moveRec2.Tag != EndAngle)
                        {
                            moveRec2.Tag = EndAngle;
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)EndAngle + 90);
                        if (moveRec2.Cursor != null) moveRec2.Cursor.Dispose();
                        moveRec2.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "rec1":
                    {
                        if (rec1.Tag == null || (double)rec1.Tag != EndAngle)
                        {
                            rec1.Tag = EndAngle;
                            // Uses the mean of the start and end angles, which is the radial
                            // direction through the middle of the arc for a non-wrapping sweep.
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)(StartAngle + EndAngle) / 2);
                        if(rec1.Cursor!=null) rec1.Cursor.Dispose();
                        rec1.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "rec2":
                    {
                        if (rec2.Tag == null || (double)rec2.Tag != EndAngle)
                        {
                            rec2.Tag = EndAngle;
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)(StartAngle + EndAngle) / 2);
                        if (rec2.Cursor != null) rec2.Cursor.Dispose();
                        rec2.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "top_left":
                    {
                        if (top_left.Tag == null || (double)top_left.Tag != CaliperRotateAngle)
                        {
                            top_left.Tag = CaliperRotateAngle;
                            // The corners use the caliper angle plus or minus 45 degrees, so the
                            // cursor points diagonally across the rotated rectangle.
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle + 45);
                        if(top_left.Cursor!=null) top_left.Cursor.Dispose();
                        top_left.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "top":
                    {
                        if (top.Tag == null || (double)top.Tag != CaliperRotateAngle)
                        {
                            top.Tag = CaliperRotateAngle;
                            // The top and bottom handles use the caliper angle plus 90 degrees,
                            // and the left and right handles use the caliper angle unchanged.
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle + 90);
                        if (top.Cursor != null) top.Cursor.Dispose();
                        top.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "top_right":
                    {
                        if (top_right.Tag == null || (double)top_right.Tag != CaliperRotateAngle)
                        {
                            top_right.Tag = CaliperRotateAngle;
                            // top_right and bottom_left share the -45 offset, and top_left and
                            // bottom_right share +45.
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle - 45);
                        if (top_right.Cursor != null) top_right.Cursor.Dispose();
                        top_right.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "left":
                    {
                        if (left.Tag == null || (double)left.Tag != CaliperRotateAngle)
                        {
                            left.Tag = CaliperRotateAngle;
                            // CaliperRotateAngle is the rotation of the caliper last picked by
                            // DrawCaliper, so the cursors follow the handles drawn there.
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle);
                        if (left.Cursor != null) left.Cursor.Dispose();
                        left.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "right":
                    {
                        if (right.Tag == null || (double)right.Tag != CaliperRotateAngle)
                        {
                            right.Tag = CaliperRotateAngle;
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle);
                        if (right.Cursor != null) right.Cursor.Dispose();
                        right.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "bottom_left":
                    {
                        if (bottom_left.Tag == null || (double)bottom_left.Tag != CaliperRotateAngle)
                        {
                            bottom_left.Tag = CaliperRotateAngle;
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle - 45);
                        if (bottom_left.Cursor != null) bottom_left.Cursor.Dispose();
                        bottom_left.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "bottom":
                    {
                        if (bottom.Tag == null || (double)bottom.Tag != CaliperRotateAngle)
                        {
                            bottom.Tag = CaliperRotateAngle;
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle + 90);
                        if (bottom.Cursor != null) bottom.Cursor.Dispose();
                        bottom.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
                case "bottom_right":
                    {
                        if (bottom_right.Tag == null || (double)bottom_right.Tag != CaliperRotateAngle)
                        {
                            bottom_right.Tag = CaliperRotateAngle;
                            System.Drawing.Bitmap bitmap = GetRotateImage(image, (int)CaliperRotateAngle + 45);
                        if (bottom_right.Cursor != null) bottom_right.Cursor.Dispose();
                        bottom_right.Cursor = BitmapCursor.CreateBmpCursor(bitmap);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Drag handler on the grandparent. The mouse position is read in parent coordinates, and
        /// each case turns it into new geometry properties, whose change callbacks then move the
        /// handles and redraw.
        /// </summary>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            double top = 0;
            double left = 0;
            // Moves outside a drag are ignored.
            if (isDragging)
            {
                var element = e.GetPosition(parent);
                // Each case matches the Name stored by Doth. The move case is "userControl", which
                // is the name Doth records when this control itself is pressed.
                switch (curType)
                {

                    //处理圆的移动
                    case "userControl":
                        // CurPoint is where inside this control the press landed, so the mouse
                        // minus CurPoint is the new top-left, and adding half the size gives the
                        // centre. For example, CurPoint (30,40), R 50 and mouse (200,300) give
                        // (220,310).
                        top = element.Y - CurPoint.Y + this.Height / 2;
                        left = element.X - CurPoint.X + this.Width / 2;

                        CenterPoint = new Point(left, top);
                        break;

                    //拉大小
                    case "rec1":
                        {
                            // Centre of rec1 under the cursor: the mouse position corrected by
                            // where inside rec1 it was grabbed.
                            var rec1Temp_Left_Top = element + new Vector(rec1.Width / 2 - rec1.CurPoint.X, rec1.Height / 2 - rec1.CurPoint.Y);

                            var rec_left_top = new Point(rec1.X, rec1.Y);

                            var startPoint_Temp = StartPoint;
                            var endPoint_Temp = EndPoint;


                            // The start and end points are local to this control, so they are
                            // shifted by the control's canvas position into the parent coordinates
                            // of the mouse.
                            var parentTranslatePoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            var startPoint_Left_Top = StartPoint + new Vector(parentTranslatePoint.X, parentTranslatePoint.Y);
                            var endPoint_Left_Top = EndPoint + new Vector(parentTranslatePoint.X, parentTranslatePoint.Y);
                            //本地坐标系（column->x轴,row->y轴）的直线 AB
                            Vector vector_start_end = new Vector(endPoint_Left_Top.X - startPoint_Left_Top.X, endPoint_Left_Top.Y - startPoint_Left_Top.Y);//向量AB
                            Vector vector_start_move_point = new Vector(startPoint_Left_Top.X - rec1Temp_Left_Top.X, startPoint_Left_Top.Y - rec1Temp_Left_Top.Y);//向量AC
                            Vector vector_end_move_point = new Vector(endPoint_Left_Top.X - rec1Temp_Left_Top.X, endPoint_Left_Top.Y - rec1Temp_Left_Top.Y);//向量BC

                            //三角形ABC的各种参数
                            double cDis = 0;
                            double cR = 0;
                            Vector D1_D2_Distance = new Vector();

                            // Start equals end when the sweep is a full circle. There is then no
                            // chord, so the circle becomes the one whose diameter runs from the
                            // start point to the handle, because cR works out to cDis / 2.
                            if (vector_start_end.Length == 0)
                            {
                                cDis = vector_start_move_point.Length;
                                if (cDis == 0)
                                    return;
                                // With a zero chord this reduces to cDis / 2. For example, a
                                // handle 80 units from the start point gives radius 40.
                                cR = (cDis * cDis + Math.Pow(vector_start_end.Length / 2, 2)) / (2 * cDis);
                                D1_D2_Distance = -vector_start_move_point;//垂直于 向量CA的 line 的方向向量
                                vector_start_end = new Vector(D1_D2_Distance.Y, -D1_D2_Distance.X);//垂直于 方向向量 和 起始直线的  直线终 端向量
                                if (Vector.CrossProduct(vector_start_end, D1_D2_Distance) > 0 == (ClockWise == SweepDirection.Clockwise))
                                {
                                    vector_start_end = -vector_start_end;
                                }
                            }
                            else
                            {

                                // |AC x BC| / |AB| is the perpendicular distance from the handle
                                // to the chord line, which is the sagitta of the new arc.
                                cDis = Math.Abs(Vector.CrossProduct(vector_start_move_point, vector_end_move_point) / vector_start_end.Length);

                                if (cDis == 0)//防止垂线长度为0
                                    return;

                                // Radius from sagitta s and chord c: (s^2 + (c/2)^2) / (2s). For
                                // example, chord 100 and sagitta 50 give 50, a half circle. A
                                // smaller sagitta gives a larger radius.
                                cR = (cDis * cDis + Math.Pow(vector_start_end.Length / 2, 2)) / (2 * cDis);

                                // A unit normal to the chord, oriented below to the side implied
                                // by ClockWise.
                                D1_D2_Distance = new Vector(vector_start_end.Y, -vector_start_end.X);//垂直于 向量AB的 line 的方向向量
                                if (ClockWise == SweepDirection.Clockwise)
                                {
                                    if (Vector.CrossProduct(D1_D2_Distance, vector_start_end) < 0)
                                    {
                                        D1_D2_Distance = -D1_D2_Distance;
                                    }
                                }
                                else
                                {
                                    if (Vector.CrossProduct(D1_D2_Distance, vector_start_end) > 0)
                                    {
                                        D1_D2_Distance = -D1_D2_Distance;
                                    }
                                }
                            }



                            // (A-C) + (B-C) points from the handle to the chord midpoint. Its side
                            // of the chord shows which side the handle is now on.
                            Vector dir = vector_start_move_point + vector_end_move_point;
                            dir.Normalize();

                            // This is true when the handle has crossed to the other side of the
                            // chord from the one ClockWise implies. The normal is then flipped so
                            // the arc bulges toward the handle.
                            if (Vector.CrossProduct(dir, vector_start_end) < 0 != (ClockWise == SweepDirection.Clockwise))
                            {
                                D1_D2_Distance = -D1_D2_Distance;
                                // Without the radius limit the sweep direction is reversed. With
                                // it, the endpoints are swapped instead, so StartAngle and
                                // EndAngle trade roles and ClockWise is kept.
                                if (!IsRadiusLimit)
                                {
                                    ClockWise = DeClockWise;
                                }
                                else
                                {
                                    //只有在限制的情况下才调换
                                    var t = startPoint_Left_Top;
                                    startPoint_Left_Top = endPoint_Left_Top;
                                    endPoint_Left_Top = t;
                                }
                            }


                            // Normalised here, after the flips, so that scaling by cDis and cR
                            // below gives true lengths.
                            D1_D2_Distance.Normalize();

                            //限制半径为10000以下
                            var limit_10000 = MaxRadius * owner.Radio;
                            // Moves that would make either circle reach the cap are ignored, and
                            // the previous geometry stays. With a negative Distance the second
                            // test is the stricter one.
                            if (cR >= limit_10000 || cR - Distance >= limit_10000)
                                break;

                            // Offset from the chord midpoint to the top of the arc, which equals
                            // the sagitta along the normal.
                            var length = D1_D2_Distance * cDis;

                            Point CenterPoint_Temp = new Point((endPoint_Left_Top.X + startPoint_Left_Top.X) / 2, (endPoint_Left_Top.Y + startPoint_Left_Top.Y) / 2) + length; //起始点移动的圆心

                            // The centre lies one radius back from the top of the arc along the
                            // normal. CenterPoint is set before Radius, and OnChangRadius then
                            // places the control again using the new size.
                            CenterPoint = CenterPoint_Temp + -D1_D2_Distance * cR;
                            // The chord endpoints are fixed in parent coordinates, so only the
                            // angles need recomputing.
                            Radius = cR;


                            // Angles are taken from the new centre to the fixed endpoints and fall
                            // in (-180, 180]. Both points are in parent coordinates, so the
                            // translation cancels out.
                            double startAngle_Temp = Math.Atan2(startPoint_Left_Top.Y - CenterPoint.Y, startPoint_Left_Top.X - CenterPoint.X) * 180 / Math.PI;
                            double endAngle_Temp = Math.Atan2(endPoint_Left_Top.Y - CenterPoint.Y, endPoint_Left_Top.X - CenterPoint.X) * 180 / Math.PI;
                            StartAngle = startAngle_Temp;
                            EndAngle = endAngle_Temp;

                        }
                        break;
                    case "rec2":
                        {
                            // Centre of rec2 under the cursor in parent coordinates. Its distance
                            // from CenterPoint becomes the new inner radius.
                            top = element.Y - rec2.CurPoint.Y + rec2.Height / 2;
                            left = element.X - rec2.CurPoint.X + rec2.Width / 2;

                            // Distance from the circle centre to the handle.
                            var r1 = Math.Sqrt(Math.Pow(left - CenterPoint.X, 2) + Math.Pow(top - CenterPoint.Y, 2));
                            if (!IsRadiusLimit)
                            {
                                // Snaps to 0 within 5 screen pixels of the centre, so the sector
                                // can be made solid. For example, at Scale 0.5 any value under 2.5
                                // becomes 0.
                                if (r1 < 5 * Scale)
                                {
                                    r1 = 0;
                                }
                                MinRadius = r1;
                            }
                            else
                            {
                                // When limited, the inner radius can never exceed the outer one.
                                if (r1 > Radius)
                                {
                                    r1 = Radius;
                                }
                                MinRadius = r1;
                            }
                        }
                        break;
                    case "endAngle":
                        {
                            // rec1 was placed at the middle of the outer arc by Relocation_Rec12.
                            var rec_left_top = new Point(rec1.X, rec1.Y);

                            var startPoint_Temp = StartPoint;
                            var endPoint_Temp = EndPoint;


                            // The start point is shifted into parent coordinates, because the
                            // start edge stays fixed while the end handle moves.
                            var parentTranslatePoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            var startPoint_Left_Top = StartPoint + new Vector(parentTranslatePoint.X, parentTranslatePoint.Y);
                            var endPoint_Left_Top = EndPoint + new Vector(parentTranslatePoint.X, parentTranslatePoint.Y);

                            // Chord midpoint in local coordinates, which are the same coordinates
                            // as rec1's position.
                            Point midPoint = new Point((startPoint_Temp.X + endPoint_Temp.X) / 2, (startPoint_Temp.Y + endPoint_Temp.Y) / 2);

                            // The distance from the chord midpoint to the mid-arc handle is the
                            // current sagitta. This drag keeps it constant while the chord
                            // changes.
                            double length_rec1_midPoint = new Vector(midPoint.X - rec_left_top.X, midPoint.Y - rec_left_top.Y).Length;

                            if (length_rec1_midPoint == 0)//中点与遥感区左上角重合
                                return;

                            // Centre of the endAngle handle under the cursor in parent
                            // coordinates, corrected by the grab offset as for rec1.
                            var endAngleTemp = element + new Vector(endAngle.Width / 2 - endAngle.CurPoint.X, endAngle.Height / 2 - endAngle.CurPoint.Y);

                            // The new chord runs from the fixed start point to the dragged end
                            // handle.
                            Vector length_end_endAngle = new Vector(endAngleTemp.X - startPoint_Left_Top.X, endAngleTemp.Y - startPoint_Left_Top.Y);

                            // The same sagitta formula as in the rec1 case. For example, sagitta
                            // 20 and a new chord of 80 give (400 + 1600) / 40 = 50.
                            var cR = (length_rec1_midPoint * length_rec1_midPoint + Math.Pow(length_end_endAngle.Length / 2, 2)) / (2 * length_rec1_midPoint);

                            //限制半径为10000以下
                            var limit_10000 = MaxRadius * owner.Radio;
                            // Moves that would reach the radius cap are ignored, leaving the
                            // geometry unchanged.
                            if (cR >= limit_10000 || cR - Distance >= limit_10000)
                                break;

                            Vector CenterDir;
                            Vector DR;

                            // A zero chord means the handle sits on the start point. The current
                            // centre direction is used instead, with a perpendicular oriented by
                            // ClockWise.
                            if (length_end_endAngle.Length == 0)
                            {
                                Vector startPoint_subtract_CenterPoint = new Vector(startPoint_Left_Top.X - CenterPoint.X, startPoint_Left_Top.Y - CenterPoint.Y);
                                CenterDir = -startPoint_subtract_CenterPoint;
                                length_end_endAngle = new Vector(CenterDir.Y, -CenterDir.X);
                                if (Vector.CrossProduct(length_end_endAngle, CenterDir) > 0 == (ClockWise == SweepDirection.Clockwise))
                                {
                                    length_end_endAngle = -length_end_endAngle;
                                }
                            }
                            else
                            {
                                // The perpendicular to the new chord. Its sign is settled by the
                                // next test.
                                CenterDir = new Vector(length_end_endAngle.Y, -length_end_endAngle.X);
                            }


                            // Orients the centre direction so the arc stays on the ClockWise side
                            // of the chord as seen from start to end.
                            if (Vector.CrossProduct(CenterDir, length_end_endAngle) < 0 == (ClockWise == SweepDirection.Clockwise))
                            {
                                CenterDir = -CenterDir;
                            }

                            CenterDir.Normalize();

                            // Offset from the chord midpoint to the top of the arc, with the old
                            // sagitta kept.
                            DR = CenterDir * length_rec1_midPoint;

                            // The top of the arc is the new chord midpoint pushed out by the
                            // sagitta.
                            var directionPoint = new Point((endAngleTemp.X + startPoint_Left_Top.X) / 2, (endAngleTemp.Y + startPoint_Left_Top.Y) / 2) + DR;

                            // The centre is one radius back from the top of the arc. CenterPoint
                            // is set before Radius so that OnChangRadius places the control using
                            // both.
                            CenterPoint = directionPoint + -CenterDir * cR;
                            Radius = cR;

                            double startAngle_Temp = Math.Atan2(startPoint_Left_Top.Y - CenterPoint.Y, startPoint_Left_Top.X - CenterPoint.X) * 180 / Math.PI;
                            double endAngle_Temp = Math.Atan2(endAngleTemp.Y - CenterPoint.Y, endAngleTemp.X - CenterPoint.X) * 180 / Math.PI;
                            StartAngle = startAngle_Temp;
                            EndAngle = endAngle_Temp;

                            // True means the end angle moved, so an end angle near the start snaps
                            // onto it.
                            DealAngleAfter(true);
                        }
                        break;
                    case "startAngle":
                        {
                            // This mirrors the endAngle case. The end point stays fixed, the chord
                            // runs from the dragged start handle to it, and the sagitta at rec1 is
                            // kept.
                            var rec_left_top = new Point(rec1.X, rec1.Y);

                            var startPoint_Temp = StartPoint;
                            var endPoint_Temp = EndPoint;


                            var parentTranslatePoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                            var startPoint_Left_Top = StartPoint + new Vector(parentTranslatePoint.X, parentTranslatePoint.Y);
                            var endPoint_Left_Top = EndPoint + new Vector(parentTranslatePoint.X, parentTranslatePoint.Y);

                            Point midPoint = new Point((startPoint_Temp.X + endPoint_Temp.X) / 2, (startPoint_Temp.Y + endPoint_Temp.Y) / 2);

                            double length_rec1_midPoint = new Vector(midPoint.X - rec_left_top.X, midPoint.Y - rec_left_top.Y).Length;

                            if (length_rec1_midPoint == 0)//中点与遥感区左上角重合
                                return;

                            // Centre of the startAngle handle under the cursor, corrected by the
                            // grab offset.
                            var startAngleTemp = element + new Vector(startAngle.Width / 2 - startAngle.CurPoint.X, startAngle.Height / 2 - startAngle.CurPoint.Y);

                            // Despite its name, this is the new chord from the fixed end point to
                            // the start handle. The direction is reversed compared with the
                            // endAngle case.
                            Vector length_end_endAngle = new Vector(startAngleTemp.X - endPoint_Left_Top.X, startAngleTemp.Y - endPoint_Left_Top.Y);

                            // Same sagitta-to-radius formula as the other arc drags.
                            var cR = (length_rec1_midPoint * length_rec1_midPoint + Math.Pow(length_end_endAngle.Length / 2, 2)) / (2 * length_rec1_midPoint);

                            //限制半径为10000以下
                            var limit_10000 = MaxRadius * owner.Radio;
                            if (cR >= limit_10000 || cR - Distance >= limit_10000)
                                break;



                            Vector CenterDir;
                            Vector DR;

                            // Zero-chord fallback. The comparison sign is the opposite of the
                            // endAngle case, because the chord direction here is reversed.
                            if (length_end_endAngle.Length == 0)
                            {
                                Vector startPoint_subtract_CenterPoint = new Vector(startPoint_Left_Top.X - CenterPoint.X, startPoint_Left_Top.Y - CenterPoint.Y);
                                CenterDir = -startPoint_subtract_CenterPoint;
                                length_end_endAngle = new Vector(CenterDir.Y, -CenterDir.X);
                                if (Vector.CrossProduct(length_end_endAngle, CenterDir) < 0 == (ClockWise == SweepDirection.Clockwise))
                                {
                                    length_end_endAngle = -length_end_endAngle;
                                }
                            }
                            else
                            {
                                CenterDir = new Vector(length_end_endAngle.Y, -length_end_endAngle.X);
                            }


                            // Inverted test compared with the endAngle case, again because the
                            // chord runs from end to start, so the centre ends up on the same
                            // side.
                            if (Vector.CrossProduct(CenterDir, length_end_endAngle) > 0 == (ClockWise == SweepDirection.Clockwise))
                            {
                                CenterDir = -CenterDir;
                            }

                            CenterDir.Normalize();

                            DR = CenterDir * length_rec1_midPoint;

                            // Top of the arc, taken from the midpoint of the new chord.
                            var directionPoint = new Point((startAngleTemp.X + endPoint_Left_Top.X) / 2, (startAngleTemp.Y + endPoint_Left_Top.Y) / 2) + DR;

                            CenterPoint = directionPoint + -CenterDir * cR;
                            Radius = cR;

                            double startAngle_Temp = Math.Atan2(startAngleTemp.Y - CenterPoint.Y, startAngleTemp.X - CenterPoint.X) * 180 / Math.PI;
                            double endAngle_Temp = Math.Atan2(endPoint_Left_Top.Y - CenterPoint.Y, endPoint_Left_Top.X - CenterPoint.X) * 180 / Math.PI;
                            StartAngle = startAngle_Temp;
                            EndAngle = endAngle_Temp;

                            // False means the start angle moved, so a start angle near the end
                            // snaps onto it.
                            DealAngleAfter(false);
                        }
                        break;


                    case "moveRec1":
                        {
                            // The smaller of the two radii, despite the name. Together with
                            // midRadius it gives the radius of the band's middle, where the move
                            // handles sit.
                            double rMax = Radius < MinRadius ? Radius : MinRadius;
                            // Angle of the cursor around the circle centre, in degrees.
                            var cDir = Math.Atan2(element.Y - CenterPoint.Y, element.X - CenterPoint.X) * 180 / Math.PI;
                            double moverDir = 0;
                            // Half the band width. For example, radii 100 and 60 put the handle
                            // centre at 60 + 20 = 80.
                            var midRadius = Math.Abs(Radius - MinRadius) / 2;

                            // The grab point inside the handle is off the radial line by
                            // CurPoint.Y. moverDir is the angle this adds at the grab's radial
                            // distance, and it is removed so the edge does not jump on the first
                            // move.
                            if (ClockWise == SweepDirection.Clockwise)
                            {
                                // In the clockwise layout the handle sits on the side where
                                // CurPoint.Y adds angle, so that angle is subtracted.
                                moverDir = Math.Atan2(moveRec1.CurPoint.Y, rMax + midRadius - moveRec1.Width / 2 + moveRec1.CurPoint.X) * 180 / Math.PI;
                                StartAngle = cDir - moverDir;

                            }
                            else
                            {
                                // In the counterclockwise layout the handle is aligned to the
                                // other side, so the offset is measured from the far edge and
                                // added.
                                moverDir = Math.Atan2(moveRec1.Height - moveRec1.CurPoint.Y, rMax + midRadius - moveRec1.Width / 2 + moveRec1.CurPoint.X) * 180 / Math.PI;
                                StartAngle = cDir + moverDir;
                            }
                            // Snaps the start angle onto the end angle when they come close.
                            DealAngleAfter(false);
                        }
                        break;
                    case "moveRec2":
                        {
                            // Same as moveRec1 for the end edge, with the clockwise and
                            // counterclockwise sides mirrored, because Relocation_moveRec puts
                            // moveRec2 opposite moveRec1.
                            double rMax = Radius < MinRadius ? Radius : MinRadius;
                            var cDir = Math.Atan2(element.Y - CenterPoint.Y, element.X - CenterPoint.X) * 180 / Math.PI;
                            double moverDir = 0;
                            var midRadius = Math.Abs(Radius - MinRadius) / 2;

                            if (ClockWise == SweepDirection.Clockwise)
                            {
                                // Clockwise: the handle lies on the far side of the end edge, so
                                // the far-edge offset is added.
                                moverDir = Math.Atan2(moveRec2.Height - moveRec2.CurPoint.Y, rMax + midRadius - moveRec2.Width / 2 + moveRec2.CurPoint.X) * 180 / Math.PI;
                                EndAngle = cDir + moverDir;
                            }
                            else
                            {
                                // Counterclockwise: the near-edge offset is subtracted.
                                moverDir = Math.Atan2(moveRec2.CurPoint.Y, rMax + midRadius - moveRec2.Width / 2 + moveRec2.CurPoint.X) * 180 / Math.PI;
                                EndAngle = cDir - moverDir;
                            }
                            // Snaps the end angle onto the start angle when they come close.
                            DealAngleAfter(true);
                        }
                        break;
                    // The top and bottom handles change only CaliperWidth, the extent along the
                    // radius.
                    case "top":
                    case "bottom":
                        SetCaliperSize(element, true, false);
                        break;
                    // The left and right handles change only CaliperHeight, the extent along the
                    // arc.
                    case "left":
                    case "right":
                        SetCaliperSize(element, false, true);
                        break;
                    // Corner handles change both sizes.
                    case "top_left":
                    case "top_right":
                    case "bottom_left":
                    case "bottom_right":
                        SetCaliperSize(element, true, true);
                        break;

                }
            }
        }

        /// <summary>
        /// 根据 偏离距离，增减高度和宽度
        /// </summary>
        /// <param name="curPoint">偏离的位置</param>
        /// <param name="width">是否要断定调整宽度</param>
        /// <param name="height">是否要断定调整高度</param>
        private void SetCaliperSize(Point curPoint, bool width, bool height)
        {
            // Adds the press-time offset, so the computation uses the handle centre rather than
            // the cursor.
            double top = curPoint.Y + YOffset;
            double left = curPoint.X + XOffset;
            curPoint = new Point(left, top);
            // Converts to this control's local coordinates, where RectCenterPoint and
            // MyCenterPoint are stored.
            curPoint = parent.TranslatePoint(curPoint, this);
            //矩形中心点 = （curPoint， rectCenterPoint）
            //圆心到矩形中心点的角度，用于调整height width
            var vector_R_toRect = new Vector(RectCenterPoint.X - MyCenterPoint.X, RectCenterPoint.Y - MyCenterPoint.Y);
            // Vector from the caliper centre to the handle. The direction from the circle centre
            // to the caliper centre serves as the radial axis.
            var vector_MPoint_toRectCenter = new Vector(curPoint.X - RectCenterPoint.X, curPoint.Y - RectCenterPoint.Y);
            // Despite the name, this is the angle in radians between the radial axis and the
            // handle offset.
            var distance = Math.Abs(Vector.AngleBetween(vector_R_toRect, vector_MPoint_toRectCenter)) * Math.PI / 180;
            // Length of the handle offset. Its radial and tangential components are half-sizes.
            double dis = GetDistance(curPoint.X, curPoint.Y, RectCenterPoint.X, RectCenterPoint.Y);
            if (width)
            {
                // Twice the radial component of the offset. For example, an offset of length 5 at
                // about 53.13 degrees gives 2 * 5 * 0.6 = 6.
                CaliperWidth = 2 * dis * Math.Abs(Math.Cos(distance));
            }
            if (height)
            {
                // Twice the tangential component. With the same example this gives 2 * 5 * 0.8 =
                // 8.
                CaliperHeight = 2 * dis * Math.Abs(Math.Sin(distance));
            }

        }
        /// <summary>
        /// Euclidean distance between two points. The absolute values are not needed, because each
        /// difference is squared.
        /// </summary>
        private double GetDistance(double A_x, double A_y, double B_x, double B_y)
        {
            double cX = Math.Abs(B_x - A_x);
            double cY = Math.Abs(B_y - A_y);
            return Math.Sqrt(cX * cX + cY * cY);
        }

        /// <summary>
        /// Snaps angles that have become almost equal after a drag. Start equal to end is treated
        /// as a full circle everywhere else in the class. IsEnd picks which angle is overwritten,
        /// so the one being dragged moves onto the fixed one.
        /// </summary>
        private void DealAngleAfter(bool IsEnd)
        {
            // Atan2 can return both 180 and -180 for the leftward direction. Two such values point
            // the same way, so they are made equal.
            if (Math.Abs(StartAngle) == 180 && Math.Abs(EndAngle) == 180)
            {
                if (IsEnd)
                {
                    EndAngle = StartAngle;
                }
                else
                {
                    StartAngle = EndAngle;
                }
            }
            else if (Math.Abs(EndAngle - StartAngle) < 2 * Scale)
            {
                // Within 2 screen pixels' worth of degrees, the dragged angle takes the fixed one.
                // For example, at Scale 0.5 this happens when the difference is under 1 degree.
                if (IsEnd)
                {
                    EndAngle = StartAngle;
                }
                else
                {
                    StartAngle = EndAngle;
                }
            }
        }

        /// <summary>
        /// 鼠标划过时显示基本组件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover shows the handles. The four edge handles and the four arrows are left at their
            // current opacity.
            foreach (var item in childControlList)
            {
                // The arrows are excluded from both passes, so hover never changes their
                // visibility.
                if (item == left || item == top || item == right || item == bottom || item == startArrow || item == endArrow || item == minRadiusArrow || item == radiusArrow)
                    continue;
                else
                    item.Opacity = 1;
            }
        }
        /// <summary>
        /// 鼠标划过时隐藏基本组件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving hides every handle except the four arrows, including the edge handles that
            // MouseEnter does not show.
            foreach (var item in childControlList)
            {
                // Same exclusion list of arrows as MouseEnter, without the edge handles.
                if (item == startArrow || item == endArrow || item == minRadiusArrow || item == radiusArrow)
                    continue;
                else
                    item.Opacity = 0;
            }

        }

        /// <summary>
        /// 通知UI层面 去打对勾
        /// </summary>
        public void DoCallBack()
        {
            // Reports the finished change through OnTheSizeChange. It does nothing when no handler
            // is attached.
            if (OnTheSizeChange != null)
                OnTheSizeChange(this.DataContext);
        }

        /// <summary>
        /// 鼠标移开的时候的停止移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UserControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a drag started by Doth is ended here. Other mouse-ups are ignored.
            if (isDragging)
            {
                // Clears the pressed state of the child handle that started the drag.
                if (curControl != null)
                {
                    curControl.IsPressed = false;
                }
                isDragging = false;
                // The callback runs before the capture is released, once per completed drag.
                DoCallBack();
                // Releases the capture taken in Doth.
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Where inside this control the press landed, in local coordinates. The move case uses it
        /// to keep the grab point under the cursor.
        /// </summary>
        public Point CurPoint { get; set; }
        /// <summary>
        /// DoDragROI gets the first chance at the press. If it takes it, no move drag starts and
        /// owner.DoRoiClick is not called.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When DoDragROI returns true, the press is treated as handled and the selection is
            // not changed.
            if (DoDragROI(e))
                return;
            IsSelected = true;
            this.Focus();
            if (!isDragging)
            {
                // Recorded before Doth, because the move case in zparent_MouseMove reads it.
                CurPoint = e.GetPosition(this);
                // Passing this control makes curType its Name, which selects the move case.
                this.Doth(this, e);
                // Tells the owning view that this region was clicked.
                owner.DoRoiClick(this, e);
            }
        }
        #region 属性控制

        /// <summary>
        /// 转换后的用于绘制的宽度
        /// </summary>
        public double TCaliperHeight
        {
            // Value in parameter units. Its change callback multiplies by owner.Radio into
            // CaliperHeight.
            get { return (double)GetValue(TCaliperHeightProperty); }
            set { SetValue(TCaliperHeightProperty, value); }
        }


        /// <summary>
        /// 宽度
        /// </summary>
        public double CaliperHeight
        {
            get { return (double)GetValue(CaliperHeightProperty); }
            set { SetValue(CaliperHeightProperty, value); }
        }

        #region 宽度大小
        /// <summary>
        /// 转换后的用于绘制的高度
        /// </summary>
        public double TCaliperWidth
        {
            get { return (double)GetValue(TCaliperWidthProperty); }
            set { SetValue(TCaliperWidthProperty, value); }
        }


        /// <summary>
        /// 高度
        /// </summary>
        public double CaliperWidth
        {
            get { return (double)GetValue(CaliperWidthProperty); }
            set { SetValue(CaliperWidthProperty, value); }
        }
        #endregion

        /// <summary>
        /// 圆弧上卡尺的个数
        /// </summary>
        public uint CaliperNum
        {
            // Number of rectangles spread evenly over the sweep. Zero draws none, because the
            // drawing loop runs from 1 to CaliperNum.
            get { return (uint)GetValue(CaliperNumProperty); }
            set { SetValue(CaliperNumProperty, value); }
        }
        /// <summary>
        /// 卡尺是否会超过圆弧
        /// </summary>
        public bool IsLimitFlag
        {
            // When true, DrawCaliper limits TCaliperWidth to 2 * TRadius.
            get { return (bool)GetValue(IsLimitFlagProperty); }
            set { SetValue(IsLimitFlagProperty, value); }
        }

        /// <summary>
        /// 转换后笔的宽度
        /// </summary>
        public double TStrokeThickness
        {
            // One screen pixel in local units, set by OnScaleChange. The pen uses it so outlines
            // keep a constant screen width.
            get { return (double)GetValue(TStrokeThicknessProperty); }
            set { SetValue(TStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// 卡尺的最大半径
        /// </summary>
        private double _CliperMaxRadius = 0;
        /// <summary>
        /// 卡尺的最大半径
        /// </summary>
        public double CliperMaxRadius
        {
            // Outer reach of the calipers, Radius plus half of CaliperWidth, set at the end of
            // DrawCaliper.
            get { return _CliperMaxRadius; }
            set
            {
                if (_CliperMaxRadius != value)
                {
                    _CliperMaxRadius = value;
                    NotifyPropertyChanged("CliperMaxRadius");
                }
            }
        }


        /// <summary>
        /// 顺时针 纠正后的
        /// </summary>
        public static readonly DependencyProperty ClockWiseProperty =
            DependencyProperty.Register("ClockWise", typeof(SweepDirection), typeof(DorderixCircleCaliper), new PropertyMetadata(SweepDirection.Clockwise, new PropertyChangedCallback(OnClockWiseChange)));
        /// <summary>
        /// Inner end point in local coordinates. A change triggers a refresh of the end arrow
        /// position.
        /// </summary>
        public static readonly DependencyProperty MinEndPointProperty =
            DependencyProperty.Register("MinEndPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(0, 0), OnMinEndPointChange));

        public static readonly DependencyProperty MyCenterPointProperty =
            DependencyProperty.Register("MyCenterPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(0, 0)));


        public static readonly DependencyProperty MinStartPointProperty =
            DependencyProperty.Register("MinStartPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(0, 0), OnMinStartPointChange));

        /// <summary>
        /// Inner radius in parameter units. Its default of -1 marks a value not yet set.
        /// </summary>
        public static readonly DependencyProperty TMinRadiusProperty = DependencyProperty.Register("TMinRadius", typeof(double), typeof(DorderixCircleCaliper), new
                     PropertyMetadata(-1.0, OnTMinRadiusChanged));
        //给对内接口使用的半径属性
        public static readonly DependencyProperty MinRadiusProperty = DependencyProperty.Register("MinRadius", typeof(double), typeof(DorderixCircleCaliper), new
             PropertyMetadata(-1.0, OnMinRadiusChanged));

        /// <summary>
        /// Both sizes are set to square sizes from the radii: MinSize from the inner radius,
        /// MaxSize from the outer one.
        /// </summary>
        public static readonly DependencyProperty MinSizeProperty =
            DependencyProperty.Register("MinSize", typeof(Size), typeof(DorderixCircleCaliper), new PropertyMetadata(new Size(0, 0)));
        public static readonly DependencyProperty MaxSizeProperty =
            DependencyProperty.Register("MaxSize", typeof(Size), typeof(DorderixCircleCaliper), new PropertyMetadata(new Size(0, 0)));

        /// <summary>
        /// Set by ChangeLargeArc from the angles and ClockWise.
        /// </summary>
        public static readonly DependencyProperty IsLargeArcProperty =
            DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(DorderixCircleCaliper), new PropertyMetadata(false, OnIsLargeArcChanged));
        /// <summary>
        /// Outer start point in local coordinates. Its default is recomputed once Radius and
        /// StartAngle are set.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(100, 0), OnStartPointChanged));
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(100, 0), OnEndPointChanged));


        /// <summary>
        /// Angles are in degrees and follow WPF's rotation, so positive values turn clockwise on
        /// screen with 0 along +X.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(0.0, OnStartAngleChanged));
        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(0.0, OnEndAngleChanged));




        /// <summary>
        /// TCenterPoint is in parameter units and CenterPoint in parent display units. Each
        /// callback writes the other, and the round trip stops once the values match, because WPF
        /// raises no change for an equal value.
        /// </summary>
        public static readonly DependencyProperty TCenterPointProperty = DependencyProperty.Register("TCenterPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(0, 0), OnTCenterPointChanged));
        public static readonly DependencyProperty CenterPointProperty = DependencyProperty.Register("CenterPoint", typeof(Point), typeof(DorderixCircleCaliper), new PropertyMetadata(new Point(0, 0), OnCenterPointChanged));
        /// <summary>
        /// The outer radius defaults to -1. DrawCaliper draws nothing while TRadius is 0 or less.
        /// </summary>
        public static readonly DependencyProperty TRadiusProperty = DependencyProperty.Register("TRadius", typeof(double), typeof(DorderixCircleCaliper), new
                                PropertyMetadata(-1.0, OnTRadiusChanged));
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(DorderixCircleCaliper), new
                                PropertyMetadata(-1.0, OnRadiusChanged));

        /// <summary>
        /// The four caliper size properties come in pairs: the T value times owner.Radio is the
        /// display value, and only the display-side callbacks redraw.
        /// </summary>
        public static readonly DependencyProperty TCaliperHeightProperty =
            DependencyProperty.Register("TCaliperHeight", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(new PropertyChangedCallback(OnTCaliperHeightChanged)));
        public static readonly DependencyProperty CaliperHeightProperty =
            DependencyProperty.Register("CaliperHeight", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(new PropertyChangedCallback(OnCaliperHeightChanged)));
        public static readonly DependencyProperty TCaliperWidthProperty =
            DependencyProperty.Register("TCaliperWidth", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(new PropertyChangedCallback(OnTCaliperWidthChanged)));
        public static readonly DependencyProperty CaliperWidthProperty =
            DependencyProperty.Register("CaliperWidth", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(new PropertyChangedCallback(OnCaliperWidthChanged)));
        public static readonly DependencyProperty CaliperNumProperty =
            DependencyProperty.Register("CaliperNum", typeof(uint), typeof(DorderixCircleCaliper), new PropertyMetadata(new PropertyChangedCallback(OnCaliperNumChanged)));
        /// <summary>
        /// The size limit is on by default.
        /// </summary>
        public static readonly DependencyProperty IsLimitFlagProperty =
            DependencyProperty.Register("IsLimitFlag", typeof(bool), typeof(DorderixCircleCaliper), new PropertyMetadata(true));
        /// <summary>
        /// The default of 1.0 is used until the first OnScaleChange.
        /// </summary>
        public static readonly DependencyProperty TStrokeThicknessProperty =
            DependencyProperty.Register("TStrokeThickness", typeof(double), typeof(DorderixCircleCaliper), new PropertyMetadata(1.0));


        //圆心变化时
        private void OnChangCenterPoint()
        {

            // Called whenever CenterPoint changes, which includes changes echoed back from
            // TCenterPoint.
            var scale = owner.Radio;
            // Inverse of OnTCenterPointChanged: divide by Radio, then subtract the half-unit
            // offset.
            TCenterPoint = new Point(CenterPoint.X / scale - 0.5, CenterPoint.Y / scale - 0.5);
            // The control is a square of side 2 * Radius, so its top-left is the centre minus
            // Radius on each axis.
            var leftTemp = CenterPoint.X - Radius;

            // Infinite positions are skipped, and the control keeps its last canvas placement.
            if (!double.IsInfinity(leftTemp))
                SetValue(Canvas.LeftProperty, leftTemp);
            leftTemp = CenterPoint.Y - Radius;
            if (!double.IsInfinity(leftTemp))
                SetValue(Canvas.TopProperty, leftTemp);
        }


        /// <summary>
        /// Parameter-unit height to display height. This writes CaliperHeight, whose callback
        /// converts back and redraws.
        /// </summary>
        private static void OnTCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            var scale = (d as DorderixCircleCaliper).owner.Radio;

            (d as DorderixCircleCaliper).CaliperHeight = newValue * scale;
        }
        /// <summary>
        /// Display height to parameter units, then a redraw. For example, Radio 2 and a
        /// CaliperHeight of 20 give a TCaliperHeight of 10.
        /// </summary>
        private static void OnCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            var scale = (d as DorderixCircleCaliper).owner.Radio;

            (d as DorderixCircleCaliper).TCaliperHeight = newValue / scale;
            (d as DorderixCircleCaliper).DrawCaliper();
        }

        /// <summary>
        /// Parameter-unit width to display width. The redraw comes from the CaliperWidth callback.
        /// </summary>
        private static void OnTCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            var scale = (d as DorderixCircleCaliper).owner.Radio;

            (d as DorderixCircleCaliper).CaliperWidth = newValue * scale;
        }
        /// <summary>
        /// Display width to parameter units, then a redraw, so a drag through SetCaliperSize
        /// redraws as soon as it moves.
        /// </summary>
        private static void OnCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            double newValue = (double)e.NewValue;
            var scale = (d as DorderixCircleCaliper).owner.Radio;

            (d as DorderixCircleCaliper).TCaliperWidth = newValue / scale;
            (d as DorderixCircleCaliper).DrawCaliper();
        }

        /// <summary>
        /// A new count only needs a redraw, because DrawCaliper spaces the rectangles from
        /// CaliperNum each time.
        /// </summary>
        private static void OnCaliperNumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).DrawCaliper();
        }
        #endregion





        #region 平时改变属性	

        /// <summary>
        /// DeClockWise is computed from ClockWise, so its binding is refreshed whenever the
        /// direction changes.
        /// </summary>
        private static void OnClockWiseChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).NotifyPropertyChanged("DeClockWise");

        }

        /// <summary>
        /// The opposite sweep direction. The rec1 drag assigns it to ClockWise to reverse the arc.
        /// </summary>
        public SweepDirection DeClockWise
        {
            get
            {
                // Reversed sweep direction: clockwise maps to counterclockwise, and
                // counterclockwise to clockwise.
                return ClockWise == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
            }
        }
        /// <summary>
        /// 方向
        /// </summary>
        public SweepDirection ClockWise
        {
            get { return (SweepDirection)GetValue(ClockWiseProperty); }
            set { SetValue(ClockWiseProperty, value); }
        }
        /// <summary>
        /// The end arrow's midpoint depends on MinEndPoint, so that binding is refreshed.
        /// </summary>
        private static void OnMinEndPointChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).NotifyPropertyChanged("EndArrowPoint");

        }
        /// <summary>
        /// Inner end point, set in OnChangEndAngle, OnChangMinRadius and OnChangRadius.
        /// </summary>
        public Point MinEndPoint
        {
            get { return (Point)GetValue(MinEndPointProperty); }
            set { SetValue(MinEndPointProperty, value); }
        }

        /// <summary>
        /// Local centre, (Radius, Radius), set in OnChangRadius. SetCaliperSize and GetRotate
        /// measure from it.
        /// </summary>
        public Point MyCenterPoint
        {
            get { return (Point)GetValue(MyCenterPointProperty); }
            set { SetValue(MyCenterPointProperty, value); }
        }

        /// <summary>
        /// Inner start point on the inner circle at StartAngle, in local coordinates.
        /// </summary>
        public Point MinStartPoint
        {
            get { return (Point)GetValue(MinStartPointProperty); }
            set { SetValue(MinStartPointProperty, value); }
        }


        /// <summary>
        /// Both the start arrow and the inner radius arrow are computed from MinStartPoint, so both
        /// are refreshed.
        /// </summary>
        private static void OnMinStartPointChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).NotifyPropertyChanged("StartArrowPoint");
            (d as DorderixCircleCaliper).NotifyPropertyChanged("MinRadiusArrowPoint");

        }
        #region 最小半径
        //转换单位的 最小半径
        public double TMinRadius
        {
            // Parameter-unit inner radius. Setting it marks the parameters as changed and scales
            // the value into MinRadius.
            get { return (double)GetValue(TMinRadiusProperty); }
            set { SetValue(TMinRadiusProperty, value); }
        }

        /// <summary>
        /// Multiplies by owner.Radio. OnChangMinRadius then writes back the same value, which ends
        /// the round trip.
        /// </summary>
        private static void OnTMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).IsParamChanged = true;
            (d as DorderixCircleCaliper).MinRadius = ((double)(e.NewValue) * (d as DorderixCircleCaliper).owner.Radio);

        }
        //内部计算用的 最小半径
        public double MinRadius
        {
            // Display-unit inner radius. The rec2 drag writes it directly.
            get { return (double)GetValue(MinRadiusProperty); }
            set { SetValue(MinRadiusProperty, value); }
        }

        /// <summary>
        /// Forwards the change to OnChangMinRadius.
        /// </summary>
        private static void OnMinRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).OnChangMinRadius();
        }
        /// <summary>
        /// Moves everything that depends on the inner radius. It does not redraw the calipers,
        /// because they are placed on the outer arc.
        /// </summary>
        private void OnChangMinRadius()
        {
            // Keeps the parameter-unit copy in step.
            TMinRadius = MinRadius / owner.Radio;
            MinSize = new Size(MinRadius, MinRadius);

            // The inner points are the local point (R + MinRadius, R) rotated about the centre by
            // each angle. For example, R 50 and MinRadius 20 at angle 0 give (70, 50).
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = StartAngle;
            MinStartPoint = tlt.Transform(new Point(MinRadius + Radius, Radius));

            tlt.Angle = EndAngle;
            MinEndPoint = tlt.Transform(new Point(MinRadius + Radius, Radius));
            // The move handles sit at the middle of the band and rec2 sits on the inner circle, so
            // both depend on MinRadius.
            Relocation_moveRec();
            Relocation_Rec2();
            NotifyPropertyChanged("MinRadiusArrowPoint");
        }

        /// <summary>
        /// 重定位 最小半线（Rec2）
        /// </summary>
        private void Relocation_Rec2()
        {
            // Vectors from the local centre to the outer start and end points.
            var Vector_Start = new Vector(StartPoint.X - Radius, StartPoint.Y - Radius);
            var Vector_End = new Vector(EndPoint.X - Radius, EndPoint.Y - Radius);
            double middleAngle = 0;
            if (ClockWise == SweepDirection.Clockwise)
            {
                // Signed angle from start to end, swapped for counterclockwise, so the result is
                // the sweep in the direction of travel.
                middleAngle = Vector.AngleBetween(Vector_Start, Vector_End);
            }
            else
            {
                middleAngle = Vector.AngleBetween(Vector_End, Vector_Start);
            }
            // AngleBetween returns (-180, 180]. Adding 360 to a negative result gives a sweep in
            // [0, 360).
            if (middleAngle < 0) middleAngle += 360;
            // Equal angles mean a full circle, so the sweep is 360 rather than 0.
            if (StartAngle == EndAngle)
            {
                middleAngle = 360;
            }
            RotateTransform rt = new RotateTransform();
            rt.CenterX = Radius;
            rt.CenterY = Radius;
            // Half the sweep in the direction of travel, which puts rec2 at the middle of the
            // inner arc.
            rt.Angle = ClockWise == SweepDirection.Clockwise ? middleAngle / 2 : -middleAngle / 2;
            var pt = rt.Transform(MinStartPoint);

            // Stores the rotated point as rec2's position.
            rec2.X = pt.X;
            rec2.Y = pt.Y;
        }
        #endregion
        /// <summary>
        /// 扩张后的半径框架大小
        /// </summary>
        public Size MinSize
        {
            // Square size with side equal to MinRadius.
            get { return (Size)GetValue(MinSizeProperty); }
            set { SetValue(MinSizeProperty, value); }
        }

        /// <summary>
        /// Square size with side equal to Radius, set in OnChangRadius.
        /// </summary>
        public Size MaxSize
        {
            get { return (Size)GetValue(MaxSizeProperty); }
            set { SetValue(MaxSizeProperty, value); }
        }


        /// <summary>
        /// 是否为大弧度
        /// </summary>
        public bool IsLargeArc
        {
            // True when the sweep in the ClockWise direction is at least 180 degrees, as worked
            // out in ChangeLargeArc.
            get { return (bool)GetValue(IsLargeArcProperty); }
            set { SetValue(IsLargeArcProperty, value); }
        }
        private static void OnIsLargeArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).OnChangedIsLargeArc();
        }
        private void OnChangedIsLargeArc()
        {

        }
        /// <summary>
        /// 起始点 - 是 转换后的偏移量
        /// </summary>
        public Point StartPoint
        {
            // Outer start point in local coordinates, derived from StartAngle and Radius.
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).OnChangedStartPoint();
        }
        /// <summary>
        /// The start arrow and the two-thirds arrow both depend on the start point.
        /// </summary>
        private void OnChangedStartPoint()
        {
            NotifyPropertyChanged("StartArrowPoint");
            ChangeRadiusArrowAngle();
        }

        /// <summary>
        /// Places the arrow at two thirds of the sweep. It stores the angle of the tangent there,
        /// plus 90 when clockwise and minus 90 when counterclockwise, and RadiusArrowPoint undoes
        /// these terms.
        /// </summary>
        private void ChangeRadiusArrowAngle()
        {
            // Vectors from the local centre (R, R) to the outer end points.
            var Vector_Start = new Vector(StartPoint.X - Radius, StartPoint.Y - Radius);
            var Vector_End = new Vector(EndPoint.X - Radius, EndPoint.Y - Radius);
            double endFlagAngle = 0;
            if (ClockWise == SweepDirection.Clockwise)
            {
                endFlagAngle = Vector.AngleBetween(Vector_Start, Vector_End);
            }
            else
            {
                endFlagAngle = Vector.AngleBetween(Vector_End, Vector_Start);
            }
            // Turns a negative AngleBetween result into the equivalent positive sweep, and treats
            // equal angles as a full circle.
            if (endFlagAngle < 0) endFlagAngle += 360;
            if (StartAngle == EndAngle)
            {
                endFlagAngle = 360;
            }

            // For example, clockwise from 0 to 90: the sweep is 90, so the value is 60 + 0 + 90 =
            // 150, which is a tangent at 60 degrees.
            RadiusArrowAngle = ClockWise == SweepDirection.Clockwise ? ((endFlagAngle)) * 2 / 3 + StartAngle + 90 : StartAngle - ((endFlagAngle)) * 2 / 3 - 90;

        }
        /// <summary>
        /// 末尾点   - 转换后的值
        /// </summary>
        public Point EndPoint
        {
            // Outer end point in local coordinates, derived from EndAngle and Radius.
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }
        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).OnChangedEndPoint();
        }
        /// <summary>
        /// Refreshes the end arrow and recomputes the two-thirds arrow, because the sweep has
        /// changed.
        /// </summary>
        private void OnChangedEndPoint()
        {
            NotifyPropertyChanged("EndArrowPoint");
            ChangeRadiusArrowAngle();
        }

        /// <summary>
        /// 起始角度 - 转换后的值 以X朝向为0度
        /// </summary>
        public double StartAngle
        {
            // Start angle in degrees. Drags store Atan2 results in (-180, 180], and bound values
            // may have any range.
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        /// <summary>
        /// Marks the parameters as changed before moving the dependent handles.
        /// </summary>
        private static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).IsParamChanged = true;
            (d as DorderixCircleCaliper).OnChangStartAngle();
        }
        /// <summary>
        /// Moves every handle that depends on the start angle and redraws. The steps run in order,
        /// because the later relocations read StartPoint and MinStartPoint set here.
        /// </summary>
        private void OnChangStartAngle()
        {
            // Equal angles show the full-circle fill. Any other value collapses it.
            if (StartAngle == EndAngle)
            {
                PathFillColor2.Visibility = Visibility.Visible;
            }
            else
            {
                PathFillColor2.Visibility = Visibility.Collapsed;
            }
            // Rotates the points (2R, R) and (R + MinRadius, R) about the local centre, which puts
            // them on the outer and inner circles at StartAngle.
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = StartAngle;
            StartPoint = tlt.Transform(new Point(2 * Radius, Radius));
            MinStartPoint = tlt.Transform(new Point(MinRadius + Radius, Radius));

            // The startAngle handle is placed with the control's actual Width and Height.
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            //boo的偏移量等

            var pp = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            startAngle.X = pp.X;
            startAngle.Y = pp.Y;

            // The move handles, the arc size, the mid-arc handles and the calipers all depend on
            // the new start edge.
            Relocation_moveRec();
            ChangeLargeArc();
            Relocation_Rec12();
            DrawCaliper();
        }
        /// <summary>
        /// Places rec1 and rec2 halfway through the sweep on the outer and inner circles. The sweep
        /// is found as in Relocation_Rec2.
        /// </summary>
        private void Relocation_Rec12()
        {
            var Vector_Start = new Vector(StartPoint.X - Radius, StartPoint.Y - Radius);
            var Vector_End = new Vector(EndPoint.X - Radius, EndPoint.Y - Radius);
            double middleAngle = 0;
            if (ClockWise == SweepDirection.Clockwise)
            {
                middleAngle = Vector.AngleBetween(Vector_Start, Vector_End);
            }
            else
            {
                middleAngle = Vector.AngleBetween(Vector_End, Vector_Start);
            }
            if (middleAngle < 0) middleAngle += 360;
            if (StartAngle == EndAngle)
            {
                middleAngle = 360;
            }
            RotateTransform rt = new RotateTransform();
            rt.CenterX = Radius;
            rt.CenterY = Radius;
            // Rotates by half the sweep in the direction of travel. For example, a clockwise 0 to
            // 90 arc puts rec1 at 45 degrees.
            rt.Angle = ClockWise == SweepDirection.Clockwise ? middleAngle / 2 : -middleAngle / 2;
            var pt = rt.Transform(StartPoint);

            rec1.X = pt.X;
            rec1.Y = pt.Y;

            // The same rotation applied to the inner start point places rec2.
            pt = rt.Transform(MinStartPoint);

            rec2.X = pt.X;
            rec2.Y = pt.Y;

        }
        /// <summary>
        /// 末尾角度 - 转换后的值 以X朝向为0度
        /// </summary>
        public double EndAngle
        {
            // End angle in degrees, with the same conventions as StartAngle.
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }
        /// <summary>
        /// Marks the parameters as changed, then moves the end-side handles.
        /// </summary>
        private static void OnEndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).IsParamChanged = true;
            (d as DorderixCircleCaliper).OnChangEndAngle();
        }
        /// <summary>
        /// Mirrors OnChangStartAngle for the end edge, with the same ordering needs.
        /// </summary>
        private void OnChangEndAngle()
        {
            if (StartAngle == EndAngle)
            {
                PathFillColor2.Visibility = Visibility.Visible;
            }
            else
            {
                PathFillColor2.Visibility = Visibility.Collapsed;
            }
            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = EndAngle;

            // Outer and inner end points on their circles at EndAngle.
            EndPoint = tlt.Transform(new Point(2 * Radius, Radius));
            MinEndPoint = tlt.Transform(new Point(MinRadius + Radius, Radius));

            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            //boo的偏移量等

            var pt = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            endAngle.X = pt.X;
            endAngle.Y = pt.Y;
            Relocation_moveRec();
            ChangeLargeArc();
            Relocation_Rec12();
            DrawCaliper();
        }

        /// <summary>
        /// Decides IsLargeArc from the two angles taken modulo 360 and the sweep direction.
        /// </summary>
        private void ChangeLargeArc()
        {
            //判断大小弧度的变化
            double endAngleTemp = (EndAngle <= 0 ? -EndAngle : (360 - EndAngle));
            // Together with the line above, the sum is (StartAngle - EndAngle) mod 360, which is
            // 360 minus the clockwise sweep from start to end.
            double startAngleTemp = (StartAngle < 0 ? (360 + StartAngle) : StartAngle);
            // A sum of 180 or less means a clockwise sweep of at least 180. For example, start 0
            // and end 270 give a sum of 90, so the arc is large.
            bool isClockW = (startAngleTemp + endAngleTemp) % 360 <= 180;
            // Counterclockwise the sweep is the complement, so the result is inverted.
            if (ClockWise == SweepDirection.Counterclockwise)
            {
                isClockW = !isClockW;
            }
            IsLargeArc = isClockW;
        }




        /// <summary>
        /// 转换后的圆心点
        /// </summary>
        public Point TCenterPoint
        {
            // Circle centre in parameter units.
            get { return (Point)GetValue(TCenterPointProperty); }
            set { SetValue(TCenterPointProperty, value); }
        }

        /// <summary>
        /// Converts from parameter units back to display units and marks the parameters as changed.
        /// </summary>
        private static void OnTCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).IsParamChanged = true;
            // Copies the new value before converting it.
            var newValue = (Point)e.NewValue;
            var scale = (d as DorderixCircleCaliper).owner.Radio;

            // Adds the half-unit offset back, then scales. For example, Radio 2 and (100, 50) give
            // (201, 101).
            newValue.X = (newValue.X + 0.5) * scale;
            newValue.Y = (newValue.Y + 0.5) * scale;
            (d as DorderixCircleCaliper).CenterPoint = newValue;
        }
        /// <summary>
        /// 中间圆的中心点 CenterPoint
        /// </summary>
        public Point CenterPoint
        {
            // Circle centre in the parent's coordinates. The control's canvas position is derived
            // from it and Radius.
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }
        /// <summary>
        /// Forwards the change to OnChangCenterPoint, which moves the control.
        /// </summary>
        private static void OnCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).OnChangCenterPoint();

        }

        /// <summary>
        /// 转换后的半径 - TRadius
        /// </summary>
        public double TRadius
        {
            // Outer radius in parameter units.
            get { return (double)GetValue(TRadiusProperty); }
            set { SetValue(TRadiusProperty, value); }
        }

        /// <summary>
        /// Marks the parameters as changed and scales the value by owner.Radio into Radius.
        /// </summary>
        private static void OnTRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).IsParamChanged = true;
            (d as DorderixCircleCaliper).Radius = ((double)(e.NewValue) * (d as DorderixCircleCaliper).owner.Radio);

        }

        /// <summary>
        /// 半径 Radius
        /// </summary>
        public double Radius
        {
            // Outer radius in display units. It also sets the control's width and height to 2 *
            // Radius.
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Forwards the change to OnChangRadius.
        /// </summary>
        private static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCircleCaliper).OnChangRadius((double)e.OldValue);
        }

        /// <summary>
        /// Resizes and moves the control and recomputes every point and handle from the new radius.
        /// The size is set first, because the angle handles below are placed from Width and Height.
        /// </summary>
        private void OnChangRadius(double oldRadius)
        {
            // Keeps the parameter-unit radius in step with Radius.
            TRadius = (Radius / owner.Radio);
            // The control is a square whose centre is the circle centre.
            this.Width = 2 * Radius;
            this.Height = 2 * Radius;
            MyCenterPoint = new Point(Radius, Radius);

            tlt.CenterX = Radius;
            tlt.CenterY = Radius;
            tlt.Angle = StartAngle;
            // The outer points are moved onto the new circle at the current angles.
            StartPoint = tlt.Transform(new Point(2 * Radius, Radius));
            tlt.Angle = EndAngle;
            EndPoint = tlt.Transform(new Point(2 * Radius, Radius));
            MaxSize = new Size(Radius, Radius);

            // The control is placed again so that CenterPoint stays at its centre after the size
            // change. Infinite values are skipped.
            var tt = CenterPoint.X - Radius;
            if (!double.IsInfinity(tt))
                SetValue(Canvas.LeftProperty, tt);
            tt = CenterPoint.Y - Radius;
            if (!double.IsInfinity(tt))
                SetValue(Canvas.TopProperty, tt);

            // The inner points depend on Radius too, because they are measured from the local
            // centre (R, R).
            tlt.Angle = StartAngle;
            MinStartPoint = tlt.Transform(new Point(MinRadius + Radius, Radius));

            tlt.Angle = EndAngle;
            MinEndPoint = tlt.Transform(new Point(MinRadius + Radius, Radius));


            // The angle handles are placed on the outer circle, at the local point (Width, Height
            // / 2) rotated about the centre.
            tlt.Angle = EndAngle;
            tlt.CenterX = this.Width / 2;
            tlt.CenterY = this.Height / 2;
            //boo的偏移量等

            var pt = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            endAngle.X = pt.X;
            endAngle.Y = pt.Y;
            tlt.Angle = StartAngle;
            pt = tlt.Transform(new Point(this.Width, this.Height * 0.5));
            startAngle.X = pt.X;
            startAngle.Y = pt.Y;

            // The move handles, the mid-arc handles and the calipers are then rebuilt, and both
            // radius arrows refreshed.
            Relocation_moveRec();
            Relocation_Rec12();
            DrawCaliper();
            NotifyPropertyChanged("MinRadiusArrowPoint");
            NotifyPropertyChanged("RadiusArrowPoint");
        }
        #endregion
        #region 卡尺----
        /// <summary>
        /// 重定位 移动(moveRec1,moveRec2)
        /// </summary>
        private void Relocation_moveRec()
        {
            // Places the two move handles at the middle of the band, one along each edge, and
            // rotates them to that edge's angle.
            RotateTransform rt = new RotateTransform();
            rt.CenterX = this.Width / 2;
            rt.CenterY = this.Height / 2;
            //boo的偏移量等
            rt.Angle = StartAngle;
            // Band width. The handles sit halfway across it.
            double dis = Math.Abs(Radius - MinRadius);
            // The smaller radius is the inner edge of the band, whichever property holds it.
            var r = Radius < MinRadius ? Radius : MinRadius;
            // Sets which side of each edge the handles sit on. +1 offsets moveRec1 by half its
            // height toward positive local Y before rotation, and -1 toward negative Y.
            var lr = ClockWise == SweepDirection.Clockwise ? 1 : -1;
            // moveRec1 and moveRec2 are kept on opposite sides of their edges, so each handle sits
            // inside the sector for both sweep directions.
            if (lr < 0)
            {
                if (moveRec1.VerticalAlignment == VerticalAlignment.Top)
                {
                    moveRec1.VerticalAlignment = VerticalAlignment.Bottom;
                    moveRec2.VerticalAlignment = VerticalAlignment.Top;
                }
            }
            else
            {
                if (moveRec1.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    moveRec1.VerticalAlignment = VerticalAlignment.Top;
                    moveRec2.VerticalAlignment = VerticalAlignment.Bottom;
                }
            }
            // Before rotation this is the point at mid-band radius along +X, shifted sideways by
            // half the handle height. For example, R 100 and MinRadius 60 give x = 60 + 100 + 20 =
            // 180 in a 200-wide square.
            var pt = rt.Transform(new Point(r + this.Width / 2 + dis / 2, (this.Height - 0) * 0.5 + lr * moveRec1.Height / 2));
            moveRec1.X = pt.X;
            moveRec1.Y = pt.Y;
            moveRec1.Angle = StartAngle;
            // Same construction at EndAngle, with the sideways offset reversed.
            rt.Angle = EndAngle;
            pt = rt.Transform(new Point(r + this.Width / 2 + dis / 2, (this.Height - 0) * 0.5 - lr * moveRec2.Height / 2));
            moveRec2.X = pt.X;
            moveRec2.Y = pt.Y;
            moveRec2.Angle = EndAngle;
        }

        /// <summary>
        /// Rotation of the caliper chosen in DrawCaliper. The size handles and their cursors use
        /// it.
        /// </summary>
        private double CaliperRotateAngle = 0;
        /// <summary>
        /// Centre, in local coordinates, of the caliper that carries the size handles.
        /// SetCaliperSize measures from it.
        /// </summary>
        Point RectCenterPoint = new Point();

        List<UIElement> shapes = new List<UIElement>();
        /// <summary>
        /// The rectangles have a transparent fill, so only their outlines are drawn.
        /// </summary>
        Brush brush = System.Windows.Media.Brushes.Transparent;
        /// <summary>
        /// A single pen is shared by every drawn rectangle. DrawCaliper updates its thickness
        /// before each pass.
        /// </summary>
        Pen pen = new Pen();
        /// <summary>
        /// 绘制卡尺
        /// </summary>
        private void DrawCaliper2()
        {
            foreach (var item in shapes)
            {
                Gp.Children.Remove(item);
            }
            shapes.Clear();
            double tAngle = EndAngle - StartAngle;
            if (tAngle <= 0)
            {
                tAngle += 360;
            }
            double avgAngle = tAngle / CaliperNum;
            for (uint i = 1; i < CaliperNum + 1; i++)
            {
                var angleTemp = avgAngle * (i - 1) + avgAngle / 2;
                tlt.CenterX = Radius;
                tlt.CenterY = Radius;
                tlt.Angle = angleTemp;

                var pt = tlt.Transform(StartPoint);
                System.Windows.Shapes.Rectangle rectagle = new System.Windows.Shapes.Rectangle();
                rectagle.Width = CaliperHeight;
                rectagle.Height = CaliperWidth;
                Panel.SetZIndex(rectagle, -1);
                Binding bind = new Binding();
                bind.Source = this;
                bind.Path = new PropertyPath("TStrokeThickness");
                rectagle.SetBinding(Shape.StrokeThicknessProperty, bind);
                rectagle.Fill = Brushes.Transparent;
                rectagle.Stroke = (Brush)this.FindResource("ROIBaseColor");
                rectagle.Cursor = Cursors.SizeAll;
                var left = pt.Y - rectagle.Height / 2;
                var top = pt.X - rectagle.Width / 2;
                rectagle.SetValue(Canvas.TopProperty, left);
                rectagle.SetValue(Canvas.LeftProperty, top);

                var angle = GetRotate(pt);
                RotateTransform tartt = new RotateTransform();
                tartt.CenterX = rectagle.Width / 2;
                tartt.CenterY = rectagle.Height / 2;
                tartt.Angle = angle;

                rectagle.RenderTransform = tartt;
                if (i == Math.Ceiling(CaliperNum / 2.0))
                {
                    CaliperRotateAngle = GetRotate(pt);
                    box.Width = CaliperHeight;
                    box.Height = CaliperWidth;
                    boxRt.Angle = CaliperRotateAngle;
                    boxRt.CenterX = box.Width / 2;
                    boxRt.CenterY = box.Height / 2;

                    box.SetValue(Canvas.TopProperty, left);
                    box.SetValue(Canvas.LeftProperty, top);

                    top_left.X = top;
                    top_left.Y = left;
                    top_left.tlt.CenterX = (top_left.Width + rectagle.Width) / 2;
                    top_left.tlt.CenterY = (top_left.Height + rectagle.Height) / 2;
                    top_left.tlt.Angle = CaliperRotateAngle;


                    top_right.X = top + rectagle.Width;
                    top_right.Y = left;
                    top_right.tlt.CenterX = (top_left.Width - rectagle.Width) / 2;
                    top_right.tlt.CenterY = (top_left.Height + rectagle.Height) / 2;
                    top_right.tlt.Angle = CaliperRotateAngle;



                    bottom_left.X = top;
                    bottom_left.Y = left + rectagle.Height;
                    bottom_left.tlt.CenterX = (top_left.Width + rectagle.Width) / 2;
                    bottom_left.tlt.CenterY = (top_left.Height - rectagle.Height) / 2;
                    bottom_left.tlt.Angle = CaliperRotateAngle;


                    bottom_right.X = top + rectagle.Width;
                    bottom_right.Y = left + rectagle.Height;
                    bottom_right.tlt.CenterX = (top_left.Width - rectagle.Width) / 2;
                    bottom_right.tlt.CenterY = (top_left.Height - rectagle.Height) / 2;
                    bottom_right.tlt.Angle = CaliperRotateAngle;



                    RectCenterPoint = pt;

                }
                else
                {
                    shapes.Add(rectagle);
                    Gp.Children.Add(rectagle);
                }

            }
        }

        /// <summary>
        /// Redraws the caliper rectangles as visuals on the drawing canvas. The handles follow one
        /// of them so that its size can be edited.
        /// </summary>
        private void DrawCaliper()
        {
            // Old rectangles are removed first, even when the steps below return early.
            drawCanvas.ClearVisuals();

            //是否不需要半径
            if (TRadius <= 0)
            {
                top_left.Visibility = Visibility.Hidden;
                top_right.Visibility = Visibility.Hidden;
                bottom_left.Visibility = Visibility.Hidden;
                bottom_right.Visibility = Visibility.Hidden;
                return;
            }
            // A positive radius makes the corner handles visible again.
            top_left.Visibility = Visibility.Visible;
            top_right.Visibility = Visibility.Visible;
            bottom_left.Visibility = Visibility.Visible;
            bottom_right.Visibility = Visibility.Visible;

            #region MyRegion


            // A height over 500 parameter units is written back to the DataContext parameter as
            // 500, and nothing is drawn in this pass.
            if (TCaliperHeight > 500)
            {
                (this.DataContext as DorderixCircleCaliperRoiParameter).CaliperHeight = 500;

                return;
            }
            // Limits the radial extent to the circle's diameter, again by writing to the parameter
            // and returning.
            if (IsLimitFlag)
            {
                // Twice TRadius, in parameter units like TCaliperWidth.
                double maxRadiu = 2 * TRadius;
                if (TCaliperWidth > maxRadiu)
                {
                    (this.DataContext as DorderixCircleCaliperRoiParameter).CaliperWidth = maxRadiu;

                    return;
                }
            }
            #endregion

            // Uses the current one-pixel thickness, so the outlines follow the zoom.
            pen.Thickness = TStrokeThickness;
            // The brush is taken from the resources once, on the first draw.
            if (pen.Brush == null)
            {
                pen.Brush = (Brush)this.FindResource("ROIBaseColor");
            }

            // Sweep from start to end, adding 360 when the difference is 0 or less, so the result
            // is in (0, 360]. Equal angles give a full circle.
            double tAngle = EndAngle - StartAngle;
            if (tAngle <= 0)
            {
                tAngle += 360;
            }

            // Each caliper takes one equal slice of the sweep.
            double avgAngle = tAngle / CaliperNum;

            // i starts at 1, so the selection test below can compare it with a 1-based index.
            for (uint i = 1; i < CaliperNum + 1; i++)
            {
                // Each rectangle sits at the centre of its slice. For example, a 90-degree sweep
                // with 3 calipers puts them at 15, 45 and 75 degrees from the start.
                var angleTemp = avgAngle * (i - 1) + avgAngle / 2;
                tlt.CenterX = Radius;
                tlt.CenterY = Radius;
                tlt.Angle = angleTemp;

                // Rotating the outer start point about the local centre puts the caliper centre on
                // the outer circle.
                var pt = tlt.Transform(StartPoint);

                // CaliperHeight is the drawn width and CaliperWidth the drawn height. After the
                // rotation below, CaliperWidth lies along the radius.
                var widthTemp = CaliperHeight;
                var heightTemp = CaliperWidth;
                // Top-left corner of the unrotated rectangle, so that its centre is pt.
                var tTop = pt.Y - heightTemp / 2;
                var tLeft = pt.X - widthTemp / 2;
                // Rotation that turns the rectangle to face the local centre.
                var angle = GetRotate(pt);
                RotateTransform tartt = new RotateTransform();
                // The rotation is about the rectangle's own centre, so the rectangle stays centred
                // on the arc.
                tartt.CenterX = tLeft + widthTemp / 2;
                tartt.CenterY = tTop + heightTemp / 2;
                //boo的偏移量等
                tartt.Angle = angle;

                DrawingVisual drawingVisual = new DrawingVisual();

                // Each rectangle is drawn into its own visual, so its transform is independent of
                // the others.
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(brush, pen, new Rect(new Point(tLeft, tTop), new System.Windows.Size(widthTemp, heightTemp)));
                }
                // The transform is set on the visual itself rather than baked into the drawing.
                drawingVisual.Transform = tartt;

                //最上方的需要专门处理
                if (i == Math.Ceiling(CaliperNum * 3.0 / 4))
                {
                    // The caliper at 1-based index ceil(CaliperNum * 3 / 4) gets the box and
                    // handles. For example, 4 calipers give index 3 and 1 caliper gives index 1.
                    CaliperRotateAngle = angle;
                    box.Width = widthTemp;
                    box.Height = heightTemp;
                    boxRt.Angle = CaliperRotateAngle;
                    boxRt.CenterX = box.Width / 2;
                    boxRt.CenterY = box.Height / 2;

                    box.SetValue(Canvas.TopProperty, tTop);
                    box.SetValue(Canvas.LeftProperty, tLeft);

                    // The corner handles start at the rectangle's corners. The rotation centre of
                    // each is moved to the rectangle's centre, so all four turn with the box.
                    top_left.X = tLeft;
                    top_left.Y = tTop;
                    top_left.tlt.CenterX = (top_left.Width + widthTemp) / 2;
                    top_left.tlt.CenterY = (top_left.Height + heightTemp) / 2;
                    top_left.tlt.Angle = CaliperRotateAngle;


                    // The right-hand corners are offset by the rectangle's width, and the bottom
                    // corners by its height.
                    top_right.X = tLeft + widthTemp;
                    top_right.Y = tTop;
                    top_right.tlt.CenterX = (top_left.Width - widthTemp) / 2;
                    top_right.tlt.CenterY = (top_left.Height + heightTemp) / 2;
                    top_right.tlt.Angle = CaliperRotateAngle;



                    bottom_left.X = tLeft;
                    bottom_left.Y = tTop + heightTemp;
                    bottom_left.tlt.CenterX = (top_left.Width + widthTemp) / 2;
                    bottom_left.tlt.CenterY = (top_left.Height - heightTemp) / 2;
                    bottom_left.tlt.Angle = CaliperRotateAngle;


                    bottom_right.X = tLeft + widthTemp;
                    bottom_right.Y = tTop + heightTemp;
                    bottom_right.tlt.CenterX = (top_left.Width - widthTemp) / 2;
                    bottom_right.tlt.CenterY = (top_left.Height - heightTemp) / 2;
                    bottom_right.tlt.Angle = CaliperRotateAngle;



                    // Stored so that SetCaliperSize can measure handle drags from this caliper's
                    // centre.
                    RectCenterPoint = pt;

                }
                // Every caliper, including the one with the handles, is drawn.
                drawCanvas.AddVisual(drawingVisual);

            }

            // Outermost extent of the calipers, measured from the centre in display units.
            CliperMaxRadius = Radius + CaliperWidth / 2;
        }


        /// <summary>
        /// Returns the angle, in degrees, from the vertical to the line from the local centre to p.
        /// A rectangle rotated by it lines its height up with the radius.
        /// </summary>
        private double GetRotate(Point p)
        {
            // Radial vector from the local centre to the point.
            Vector vecM_convert2M = new Vector(p.X - MyCenterPoint.X, p.Y - MyCenterPoint.Y);
            // Reference direction: straight up on screen whenever p.Y is positive.
            Vector vecMPoint_convert2MPoint = new Vector(0, -p.Y);
            // Signed angle in (-180, 180]. For example, a point directly right of the centre gives
            // 90, which turns the rectangle so its height runs horizontally along the radius.
            var tempA = Vector.AngleBetween(vecMPoint_convert2MPoint, vecM_convert2M);

            return tempA;
        }
        #endregion
    }
}
