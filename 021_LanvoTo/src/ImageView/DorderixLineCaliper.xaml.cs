/*
 * Edits a line caliper region of interest (ROI) on an image view: a start point and an end point,
 * with a row of equal rotated rectangles spaced evenly between them and one band rectangle along
 * the whole line. Its static members draw a temporary line while a new ROI is being placed; when
 * that line is finished they convert it to image coordinates and add a
 * DorderixLineCaliperRoiParameter to the owner view's RoiList. Each instance keeps pairs of
 * dependency properties: display-space values (StartPoint, CaliperWidth and so on) and image-space
 * T-values, converted through the inherited owner's Radio. Every change of geometry ends in
 * DrawCaliper. A drag starts from a press on the control or on a handle, and the grandparent's
 * MouseMove then drives it. The owner's zoom events keep handles, strokes and text at a constant
 * screen size.
 */
using Apps.Interface;
using Apps.Data;
using LanvoTo.ImageView;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixLineCaliper.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixLineCaliper : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Static, so only one new line can be placed at a time across all instances. It is
        /// non-null only between InitSubstitute and the finish or cancel, and every static handler
        /// returns early while it is null.
        /// </summary>
        public static DorderixImageView Owner { get; set; }
        /// <summary>
        /// Temporary line shown while a new ROI is placed, in the view's display coordinates. X1/Y1
        /// stay at the press point and X2/Y2 follow the mouse.
        /// </summary>
        public static Line substitute;
        static Point MouseDownPoint { get; set; }
        /// <summary>
        /// Set by the first mouse move after InitSubstitute. A finish with no move in between adds
        /// no ROI.
        /// </summary>
        static bool IsMoved { get; set; }
        /// <summary>
        /// 完成,清空绘制
        /// </summary>
        public static void DoFinishSubstitute()
        {
            // Cancels a placement in progress without adding an ROI: it detaches the handlers
            // InitSubstitute attached and clears the static state. It returns at once when nothing
            // is being drawn.
            if (Owner == null) return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseDownChange -= OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            Owner = null;
            substitute = null;

        }
        /// <summary>
        /// 初始化替身
        /// </summary>
        /// <param name="view"></param>
        /// <param name="mouseDownPoint"></param>
        public static void InitSubstitute(DorderixImageView view, Point mouseDownPoint)
        {

            // The handlers attached below only run on later view events, and by then substitute is
            // assigned further down in this method.
            Owner = view;

            // No mouse-up handler is attached here. A second press (OnDrawROISubstitute_MouseDown)
            // finishes the line, and DoFinishSubstitute cancels it.
            Owner.OnScaleChange += OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseDownChange += OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_MouseMoveChange += OnDrawROISubstitute_MouseMove;

            MouseDownPoint = mouseDownPoint;
            substitute = new Line();
            substitute.Stroke = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#0F6AF3")));
            // Dividing by the total zoom keeps the line one screen pixel wide. For example, ScaleX
            // 2 and viewScal 1.5 give 1/3 display units.
            substitute.StrokeThickness = 1 / (Owner.sfr.ScaleX * Owner.viewScal);
            substitute.Opacity = 0.5;
            substitute.Fill = System.Windows.Media.Brushes.LawnGreen;
            // Start and end both begin at the press point, so the line has zero length until the
            // mouse moves.
            substitute.X1 = mouseDownPoint.X;
            substitute.Y1 = mouseDownPoint.Y;
            substitute.X2 = mouseDownPoint.X;
            substitute.Y2 = mouseDownPoint.Y;
            IsMoved = false;
            Owner.AddROIChild(substitute);
        }
        /// <summary>
        /// Keeps the temporary line one screen pixel thick after a zoom. sender must be a
        /// ScaleTransform. Tag is used as the extra view factor only when it is a double; otherwise
        /// 1 is used. The handler is attached only while substitute exists.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object Tag)
        {
            double RP = 1;
            if (Tag is double)
            {
                RP = (double)Tag;
            }
            substitute.StrokeThickness = 1 / ((sender as ScaleTransform).ScaleX * RP);
        }
        //MouseDown
        private static void OnDrawROISubstitute_MouseDown(object sender, MouseEventArgs e)
        {
            // A second press finishes the line: the end moves to the clamped press position and
            // the same finish path runs as for a mouse-up.
            if (Owner == null) return;
            //设置图像处于显示状态，否者全0
            if (Owner.SourceImage.Source == null) return;

            Point point = e.GetPosition(Owner.SourceImage);
            // Clamp the press point to the image: X to 0..Width and Y to 0..ActualHeight, so the
            // line cannot end outside the image area.
            if (point.X < 0) point.X = 0;       //这些代码想刁难我
            if (point.Y < 0) point.Y = 0;
            if (point.X > Owner.SourceImage.Width) point.X = Owner.SourceImage.Width;       //这些代码想刁难我
            if (point.Y > Owner.SourceImage.ActualHeight) point.Y = Owner.SourceImage.ActualHeight;
            substitute.X2 = point.X;
            substitute.Y2 = point.Y;
            // The finish path reads neither sender nor e, so nulls are passed.
            OnDrawROISubstitute_MouseUp(null, null);

        }

        //MouseMove
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {
            if (Owner == null) return;
            if (Owner.SourceImage.Source == null) return;
            // Any move, even one of zero distance, marks the line as drawn.
            if (!IsMoved)
                IsMoved = true;
            Point point = e.GetPosition(Owner.SourceImage);
            // Same clamping as on press: X to 0..Width and Y to 0..ActualHeight of the image
            // element.
            if (point.X < 0) point.X = 0;       //这些代码想刁难我
            if (point.Y < 0) point.Y = 0;
            if (point.X > Owner.SourceImage.Width) point.X = Owner.SourceImage.Width;       //这些代码想刁难我
            if (point.Y > Owner.SourceImage.ActualHeight) point.Y = Owner.SourceImage.ActualHeight;
            substitute.X2 = point.X;
            substitute.Y2 = point.Y;

        }

        //MouseUp
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {
            // Finishes the placement. It detaches every handler and removes the temporary line.
            // Only if the mouse moved, it turns the line into a new ROI parameter in image
            // coordinates.
            if (Owner == null) return;
            Owner.IsDrawRoi = false;
            Owner.RemoveROIChild(substitute);
            Owner.SourceImage.ReleaseMouseCapture();//释放鼠标
            Owner.OnScaleChange -= OnScaleChangeSubstitute;
            Owner.OnDrawRoi_MouseDownChange -= OnDrawROISubstitute_MouseDown;
            Owner.OnDrawRoi_MouseUpChange -= OnDrawROISubstitute_MouseUp;
            Owner.OnDrawRoi_MouseMoveChange -= OnDrawROISubstitute_MouseMove;
            if (IsMoved)
            {
                // Display to image coordinates: divide by Radio, then subtract half a pixel. This
                // is the inverse of the (v + 0.5) * Radio used in OnTStartPointChanged. For
                // example, Radio 2 and X1 21 give 10.
                double ox = substitute.X1 / Owner.Radio - 0.5;
                double oy = substitute.Y1 / Owner.Radio - 0.5;
                double tx = substitute.X2 / Owner.Radio - 0.5;
                double ty = substitute.Y2 / Owner.Radio - 0.5;
                DorderixLineCaliperRoiParameter roiParameter = new DorderixLineCaliperRoiParameter();
                roiParameter.StartPoint = new Point(ox, oy);
                roiParameter.EndPoint = new Point(tx, ty);

                roiParameter.CaliperWidth = GetDistance(ox, oy, tx, ty) / ((roiParameter.CaliperNum + 1) * 2);
                roiParameter.CaliperHeight = 2 * roiParameter.CaliperWidth;
                // The angle comes from the display points. Both axes are scaled by the same Radio,
                // so the direction matches that of the image-space points.
                roiParameter.CaliperRotateAngle = GetRotate(new Point(substitute.X1, substitute.Y1), new Point(substitute.X2, substitute.Y2));
                Owner.RoiList.Add(roiParameter);

            }
            // Clearing the static state ends the placement; later view events are ignored by the
            // null checks.
            Owner = null;
            substitute = null;
        }




        private const double ArrowWidth = 6;
        /// <summary>
        /// Offset, in parent coordinates, from the press point to the pressed element's centre.
        /// Doth sets it, and GetPoint adds it to every move point, so the element's centre rather
        /// than the cursor follows the drag.
        /// </summary>
        private double XOffset;
        private double YOffset;
        /// <summary>
        /// Centre of the middle caliper, set by DrawCaliper. SetCaliperSize measures the resize
        /// handle's distance and angle from this point.
        /// </summary>
        private Point RectCenterPoint;

        /// <summary>
        /// The two end handles and the eight resize handles. Each must implement IArea, because the
        /// loops in InitSelf, Init and Dispose cast every item to it.
        /// </summary>
        private List<Control> childControlList = new List<Control>();
        /// <summary>
        /// Screen-constant factor from the last OnScaleChange.
        /// </summary>
        private double Scale = 1;
        private RotateTransform rotate = new RotateTransform();

        /// <summary>
        /// Name of the element being dragged, set by Doth and switched on in zparent_MouseMove.
        /// curControl is the same element seen as IArea, or null if it is not one.
        /// </summary>
        string curType = "";
        IArea curControl = null;

        /// <summary>
        /// Angle between the line and the press point as seen from the caliper centre, recorded by
        /// Doth.
        /// </summary>
        double LastAngle = 0;

        /// <summary>
        /// Rectangles that DrawCaliper2 added to WorkView, kept so the next call can remove them.
        /// </summary>
        List<UIElement> shapes = new List<UIElement>();
        /// <summary>
        /// Transparent fill for every drawn rectangle. pen outlines the calipers; pen2 is zero
        /// thick and draws no outline for the band rectangle.
        /// </summary>
        System.Windows.Media.Brush brush = System.Windows.Media.Brushes.Transparent;
        System.Windows.Media.Pen pen = new System.Windows.Media.Pen();
        System.Windows.Media.Pen pen2 = new System.Windows.Media.Pen() { Thickness = 0 };

        /// <summary>
        /// Largest allowed TCaliperWidth in image units. Each DrawCaliper recomputes it as twice
        /// the gap between caliper centres, capped at 500.
        /// </summary>
        double CaliperMaxWidth = 0;
        public DorderixLineCaliper()
        {
            // InitSelf uses the named handles that InitializeComponent creates, so it must come
            // second.
            InitializeComponent();
            InitSelf();
        }

        private void InitSelf()
        {
            // Only the eight resize handles get Child_MouseMove, which refreshes their cursors;
            // the start and end handles are only listed.
            childControlList.Add(startpoint);
            childControlList.Add(endpoint);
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

            foreach (IArea item in childControlList)
            {
                item.Container = this;
            }


        }


        public void Init()
        {

            // Hooks every handle and this control to the owner's zoom events. Call it after the
            // inherited owner is set; nothing is hooked while owner is null. Dispose removes the
            // same handlers.
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange += item.OnScaleChange;
                }
                owner.OnScaleChange += this.OnScaleChange;
            }

        }
        //孩子控件移动的时候改变外控件的状态
        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            // Rebuilds a handle's cursor as the double-arrow image rotated by the caliper angle
            // plus a fixed offset per handle: 0 for left and right, 90 for top and bottom, +45 for
            // top_left and bottom_right, and -45 for top_right and bottom_left. The handle's Tag
            // caches the angle the cursor was built for, so a bitmap is made again only after
            // CaliperRotateAngle changes. The old cursor is disposed before it is replaced.
            string sname = (sender as FrameworkElement).Name;
            switch (sname)
            {
                case "top_left":
                    if(top_left.Tag == null || (double)top_left.Tag != CaliperRotateAngle)
                    {
                        top_left.Tag = CaliperRotateAngle;
                        // The angle is truncated to whole degrees before the offset is added. For
                        // example, 30.7 with +45 rotates the image by 75.
                        var imag1 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle + 45);
                        if(top_left.Cursor!=null)
                            top_left.Cursor.Dispose();
                        top_left.Cursor = BitmapCursor.CreateBmpCursor(imag1);
                    }
                    break;
                case "top":
                    if (top.Tag == null || (double)top.Tag != CaliperRotateAngle)
                    {
                        top.Tag = CaliperRotateAngle;
                        var imag2 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle+ 90);
                        if (top.Cursor != null)
                            top.Cursor.Dispose();
                        top.Cursor = BitmapCursor.CreateBmpCursor(imag2);
                    }
                    break;
                case "top_right":
                    if (top_right.Tag == null || (double)top_right.Tag != CaliperRotateAngle)
                    {
                        top_right.Tag = CaliperRotateAngle;
                        var imag3 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle - 45);
                        if (top_right.Cursor != null)
                            top_right.Cursor.Dispose();
                        top_right.Cursor = BitmapCursor.CreateBmpCursor(imag3);
                    }
                        break;
                case "left":
                    if (left.Tag == null || (double)left.Tag != CaliperRotateAngle)
                {
                        left.Tag = CaliperRotateAngle;
                        var imag4 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle);
                        if (left.Cursor != null)
                            left.Cursor.Dispose();
                        left.Cursor = BitmapCursor.CreateBmpCursor(imag4);
                        }
                        break;
                case "right":
                    if (right.Tag == null || (double)right.Tag != CaliperRotateAngle)
                    {
                        right.Tag = CaliperRotateAngle;
                        var imag5 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle);
                        if (right.Cursor != null)
                            right.Cursor.Dispose();
                        right.Cursor = BitmapCursor.CreateBmpCursor(imag5);
                    }
                        break;
                case "bottom_left":
                    if (bottom_left.Tag == null || (double)bottom_left.Tag != CaliperRotateAngle)
                {
                        bottom_left.Tag = CaliperRotateAngle;
                        var imag6 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle- 45);
                        if (bottom_left.Cursor != null)
                            bottom_left.Cursor.Dispose();
                        bottom_left.Cursor = BitmapCursor.CreateBmpCursor(imag6);
                        }
                        break;
                case "bottom":
                    if (bottom.Tag == null || (double)bottom.Tag != CaliperRotateAngle)
                    {
                        bottom.Tag = CaliperRotateAngle;
                        var imag7 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle + 90);
                        if (bottom.Cursor != null)
                            bottom.Cursor.Dispose();
                        bottom.Cursor = BitmapCursor.CreateBmpCursor(imag7);
                    }
                        break;
                case "bottom_right":
                    if (bottom_right.Tag == null || (double)bottom_right.Tag != CaliperRotateAngle)
                    {
                        bottom_right.Tag = CaliperRotateAngle;
                        var imag8 = GetRotateImage(DorderixLineCaliper.GetBiArrowImage(), (int)CaliperRotateAngle + 45);
                        if (bottom_right.Cursor != null)
                            bottom_right.Cursor.Dispose();
                        bottom_right.Cursor = BitmapCursor.CreateBmpCursor(imag8);
                    }
                        break;
            }
        }

        /// <summary>
        /// Arrow bitmap shared by all instances, loaded on first use.
        /// </summary>
        static System.Drawing.Bitmap image = null;
        public static System.Drawing.Bitmap GetBiArrowImage()
        {
            if (image == null)
            {
                // If no resource has this name, the stream is null and Image.FromStream throws.
                var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("VM.PcUI.Resources.鼠标双向箭头.png");
                using (var source = System.Drawing.Image.FromStream(stream))
                {
                    // Copying into a new Bitmap lets both the stream and the stream-backed image
                    // be disposed, since GDI+ needs the stream for the whole life of an image
                    // created from it.
                    image = new System.Drawing.Bitmap(source);
                }
                stream.Dispose();
            }
            return image;

        }

        /// <summary>
        /// 图像变化
        /// </summary>
        /// <param name="sender"></param>
        public void OnScaleChange(object sender, object Tag)
        {
            // v is the display size of one screen pixel. For example, ScaleX 2 and a Tag of 1.5
            // give v = 1/3, so the 8 * v edge handles stay 8 screen pixels and the font stays 14.
            // Tag is used only when it is a double, and sender must be a ScaleTransform.
            double RP = 1;
            if (Tag is double)
            {
                RP = (double)Tag;
            }
            double v = 1 / ((sender as ScaleTransform).ScaleX * RP);
            // Scale keeps v; TStrokeThickness carries it to the caliper pen in DrawCaliper.
            Scale = v;
            TStrokeThickness = v;

            double Sn = 8 * v;
            double marginSn = Sn / 2;
            left.Width = Sn;
            // A negative margin of half the handle's thickness on the side toward the box makes
            // each edge handle straddle the box edge.
            left.Margin = new Thickness(0, 0, -marginSn, 0);
            right.Width = Sn;
            right.Margin = new Thickness(-marginSn, 0, 0, 0);
            top.Height = Sn;
            top.Margin = new Thickness(0, 0, 0, -marginSn);
            bottom.Height = Sn;
            bottom.Margin = new Thickness(0, -marginSn, 0, 0);

            // The arrowheads stay 6 by 12 screen pixels with a stroke of 2. Each margin pulls an
            // arrowhead back over its end of the line by its height, less half a pixel.
            TarrowView0.StrokeThickness = v * 2;
            TarrowView0.Height = 6 * v;
            TarrowView0.Width = TarrowView0.Height * 2;
            TarrowView0.Margin = new Thickness(-TarrowView0.Height + 0.5 * v, 0, 0, 0);

            TarrowView1.StrokeThickness = v * 2;
            TarrowView1.Height = 6 * v;
            TarrowView1.Width = TarrowView1.Height * 2;
            TarrowView1.Margin = new Thickness(0, 0, -TarrowView1.Height + 0.5 * v, 0);
            tb.FontSize = 14 * v;
            // Redraw so the calipers pick up the new pen thickness.
            DrawCaliper();


            line.HeadHeight = 6 * v / 2;
               line.HeadWidth = 2 * line.HeadHeight;

        }



        private void myControl_Loaded(object sender, RoutedEventArgs e)
        {
            // parent is the grandparent in the visual tree, and drag moves are read from its
            // MouseMove in its coordinates. The null check hooks it only once, even though Loaded
            // can fire more than once.
            if (parent == null)
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(this) as FrameworkElement;
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as FrameworkElement;
                parent.MouseMove += zparent_MouseMove;


            }
        }

        private void Parent_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only during a drag started by Doth. movePoint is in parent coordinates.
            if (isDragging)
            {
                Point movePoint = e.GetPosition(parent);

                switch (curType)
                {
                    case "userControl":
                        // Whole-caliper move: the offset from the press position is added to the
                        // endpoints saved at press time, not to the current ones, so successive
                        // moves do not accumulate.
                        double offY = movePoint.Y - CurPoint.Y;
                        double offX = movePoint.X - CurPoint.X;

                        double sPX = CurStartPoint.X + offX;
                        double sPY = CurStartPoint.Y + offY;
                        
                        double ePX = CurEndPoint.X + offX;
                        double ePY = CurEndPoint.Y + offY;

                        StartPoint = new Point(sPX, sPY);
                        EndPoint = new Point(ePX, ePY);
                        DrawCaliper();
                        break;
                    case "startpoint":
                        // GetPoint adds the press offset, so the handle's centre keeps its place
                        // relative to the cursor.
                        StartPoint = GetPoint(movePoint, false);
                        DrawCaliper();
                        break;
                    case "endpoint":
                        EndPoint = GetPoint(movePoint, false);
                        DrawCaliper();
                        break;
                    case "top":
                    case "bottom":
                        movePoint= GetPoint(movePoint, false);
                        // Edge handles change one size only: top and bottom the height, left and
                        // right the width. The four corners change both.
                        SetCaliperSize(movePoint, false, true);
                        break;
                    case "left":
                    case "right":
                        movePoint = GetPoint(movePoint, false);
                        SetCaliperSize(movePoint, true, false);
                        break;
                    case "top_left":
                        movePoint = GetPoint(movePoint, false);
                        SetCaliperSize(movePoint, true, true);
                        break;
                    case "top_right":
                        movePoint = GetPoint(movePoint, false);
                        SetCaliperSize(movePoint, true, true);
                        break;
                    case "bottom_left":
                        movePoint = GetPoint(movePoint, false);
                        SetCaliperSize(movePoint, true, true);
                        break;
                    case "bottom_right":
                        movePoint = GetPoint(movePoint, false);
                        SetCaliperSize(movePoint, true, true);
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Adds the press offset. With isCheck it also clamps the result to the parent's actual
        /// size, but every call shown passes false, so no clamping happens.
        /// </summary>
        private Point GetPoint(Point point, bool isCheck = false)
        {
            double movePointY = point.Y + YOffset;
            double movePointX = point.X + XOffset;

            if (isCheck)
            {
                if (movePointY < 0) movePointY = 0;
                if (movePointX < 0) movePointX = 0;
                if (movePointY > parent.ActualHeight) movePointY = parent.ActualHeight;
                if (movePointX > parent.ActualWidth) movePointX = parent.ActualWidth;
            }

            return new Point(movePointX, movePointY);
        }

        private void SetCaliperSize(Point curPoint, bool width, bool height)
        {

       // Splits the cursor's distance d from the middle caliper's centre into parts along and
       // across the line: width = 2·d·|cos a| and height = 2·d·|sin a|, where a is the angle to
       // the line. For a horizontal line with the cursor 30 right and 40 below the centre, d = 50,
       // cos a = 0.6 and sin a = 0.8, giving width 60 and height 80.
       Vector v1 = new Vector(EndPoint.X -StartPoint.X ,EndPoint.Y- StartPoint.Y );
     Vector v2 = new Vector(curPoint.X- RectCenterPoint.X, curPoint.Y- RectCenterPoint.Y);
            double angle = Vector.AngleBetween(v1,v2);
            // Degrees to radians. Dropping the sign changes nothing, since only |cos| and |sin|
            // are used.
            double sinv = Math.Abs(angle) * Math.PI / 180.0;



            double d = GetDistance(curPoint.X, curPoint.Y, RectCenterPoint.X, RectCenterPoint.Y);
            if (width)
            {

                // Setting CaliperWidth or CaliperHeight runs its changed callback, which updates
                // the T-value and redraws.
                CaliperWidth = 2 * d * Math.Abs(Math.Cos(sinv));
           
            }

            if (height)
            {
                    CaliperHeight = 2 * d * Math.Abs(Math.Sin(sinv));
            }
        }



    /// <summary>
    /// 得到距离
    /// </summary>
    /// <param name="A_x"></param>
    /// <param name="A_y"></param>
    /// <param name="B_x"></param>
    /// <param name="B_y"></param>
    /// <returns></returns>
    private static double GetDistance(double A_x, double A_y, double B_x, double B_y)
    {
        // Euclidean distance between two points, in whatever units both are given.
        double lenA = Math.Abs(B_x - A_x);
        double lenB = Math.Abs(B_y - A_y);
        return Math.Sqrt(lenA * lenA + lenB * lenB);
    }

    private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag: DoCallBack passes the DataContext to OnTheSizeChange, then the
            // capture taken in Doth is released and the pressed handle is reset.
            if (isDragging)
            {
                isDragging = false;

                DoCallBack();

                this.ReleaseMouseCapture();//释放鼠标

                if (curControl != null)
                {
                    curControl.IsPressed = false;
                }
            }
        }
        /// <summary>
        /// Mouse position over this control and both endpoints at press time; the whole-caliper
        /// move measures its offset from these.
        /// </summary>
        public Point CurPoint { get; set; }
        public Point CurStartPoint { get; set; }
        public Point CurEndPoint { get; set; }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press during a drag is ignored. Doth receives this control itself, so curType
            // becomes this control's Name, which zparent_MouseMove matches against "userControl".
            if (!isDragging)
            {
                CurPoint = e.GetPosition(this);
                CurStartPoint = StartPoint;
                CurEndPoint = EndPoint;
                Doth(this, e);
            }
        }
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            // Starts a drag of any element: it records the element's Name and its IArea view, and
            // captures the mouse on this control so the release is delivered here. It then
            // computes XOffset/YOffset from the press point to the element's centre, both in
            // parent coordinates. For example, a centre at (100, 50) pressed at (97, 52) gives (3,
            // -2).
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;
            this.CaptureMouse();//捕获鼠标

            Point startPoint = e.GetPosition(parent);

            Point endPoint = rectangleArea.TranslatePoint(new Point(rectangleArea.ActualWidth / 2, rectangleArea.ActualHeight / 2), parent);

            XOffset = endPoint.X - startPoint.X;
            YOffset = endPoint.Y - startPoint.Y;


            Vector v1 = new Vector(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
            Vector v2 = new Vector(startPoint.X - RectCenterPoint.X, startPoint.Y - RectCenterPoint.Y);
             LastAngle = Vector.AngleBetween(v1, v2);




            // isDragging is set last, so moves are handled only after the offsets are ready.
            isDragging = true;
        }
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering shows the end and corner handles; the four edge handles are skipped and
            // keep their opacity.
            foreach (Control item in childControlList)
            {
                if (item == left || item == top || item == right || item == bottom) continue;
                item.Opacity = 1;
            }
        }
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            foreach (Control item in childControlList)
            {
                // Leaving hides every handle, the edge handles included.
                item.Opacity = 0;
            }
        }

        #region 依赖属性设置
        public Point TStartPoint
        {
            get { return (Point)GetValue(TStartPointProperty); }
            set { SetValue(TStartPointProperty, value); }
        }
        public static readonly DependencyProperty TStartPointProperty = DependencyProperty.Register("TStartPoint",
          typeof(Point), typeof(DorderixLineCaliper), new PropertyMetadata(new Point(0, 0), OnTStartPointChanged));
        private static void OnTStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Image space to display: (v + 0.5) * Radio, so 10 with Radio 2 gives 21. Setting
            // StartPoint calls OnChangStartPoint, which writes TStartPoint back. The exchange
            // stops once a write gives an equal value, because WPF raises changed callbacks only
            // for real changes.
            Point TPoint = (Point)e.NewValue;
            var Owner = (d as DorderixLineCaliper).owner;
            TPoint.X = (TPoint.X + 0.5) * Owner.Radio;
            TPoint.Y = (TPoint.Y + 0.5) * Owner.Radio;
            (d as DorderixLineCaliper).StartPoint = TPoint;
            (d as DorderixLineCaliper).DrawCaliper();
        }


        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint",
          typeof(Point), typeof(DorderixLineCaliper), new PropertyMetadata(new Point(0, 0), OnStartPointChanged));
        private static void OnStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixLineCaliper).OnChangStartPoint();
        }
        /// <summary>
        /// Keeps TStartPoint in step and moves the start handle. There is no redraw here, so code
        /// that sets StartPoint directly calls DrawCaliper itself.
        /// </summary>
        private void OnChangStartPoint()
        {
            // Needs the inherited owner to be set before any point is assigned.
            var RP = owner.Radio;
            TStartPoint = new Point(StartPoint.X / RP - 0.5, StartPoint.Y / RP - 0.5);
            startpoint.X = StartPoint.X;
            startpoint.Y = StartPoint.Y;
        }

        public Point TEndPoint
        {
            get { return (Point)GetValue(TEndPointProperty); }
            set { SetValue(TEndPointProperty, value); }
        }
        public static readonly DependencyProperty TEndPointProperty = DependencyProperty.Register("TEndPoint",
          typeof(Point), typeof(DorderixLineCaliper), new PropertyMetadata(new Point(0, 0), OnTEndPointChanged));
        private static void OnTEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same conversion and redraw as OnTStartPointChanged, applied to the end point.
            Point TPoint = (Point)e.NewValue;
            var Owner = (d as DorderixLineCaliper).owner;
            TPoint.X = (TPoint.X + 0.5) * Owner.Radio;
            TPoint.Y = (TPoint.Y + 0.5) * Owner.Radio;
            (d as DorderixLineCaliper).EndPoint = TPoint;
            (d as DorderixLineCaliper).DrawCaliper();
        }


        public Point EndPoint
        {
            get
            {
                return (Point)GetValue(EndPointProperty);
            }
            set
            {

                SetValue(EndPointProperty, value);
            }
        }
        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register("EndPoint",
          typeof(Point), typeof(DorderixLineCaliper), new PropertyMetadata(new Point(0, 0), OnEndPointChanged));
        private static void OnEndPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixLineCaliper).OnChangEndPoint();
        }
        private void OnChangEndPoint()
        {
            // Mirror of OnChangStartPoint for the end handle.
            var RP = owner.Radio;
            TEndPoint = new Point(EndPoint.X / RP - 0.5, EndPoint.Y / RP - 0.5);
            endpoint.X = EndPoint.X;
            endpoint.Y = EndPoint.Y;
        }



        public double TCaliperHeight
        {
            get { return (double)GetValue(TCaliperHeightProperty); }
            set { SetValue(TCaliperHeightProperty, value); }
        }
        /// <summary>
        /// No default value is given, so TCaliperHeight starts at 0, the default for double, as
        /// does CaliperHeight.
        /// </summary>
        public static readonly DependencyProperty TCaliperHeightProperty = DependencyProperty.Register("TCaliperHeight",
          typeof(double), typeof(DorderixLineCaliper), new PropertyMetadata(OnTCaliperHeightChanged));
        private static void OnTCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Lengths are only scaled by Radio; the half-pixel shift applies to positions, not
            // sizes.
            double TCaliperHeight = (double)e.NewValue;
            var Owner = (d as DorderixLineCaliper).owner;

            (d as DorderixLineCaliper).CaliperHeight = TCaliperHeight * Owner.Radio;
        }


        public double CaliperHeight
        {
            get { return (double)GetValue(CaliperHeightProperty); }
            set { SetValue(CaliperHeightProperty, value); }
        }
        public static readonly DependencyProperty CaliperHeightProperty = DependencyProperty.Register("CaliperHeight",
          typeof(double), typeof(DorderixLineCaliper), new PropertyMetadata(OnCaliperHeightChanged));
        private static void OnCaliperHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Display back to image. This callback and OnTCaliperHeightChanged set each other in
            // turn, as for the points, and only this side redraws.
            double CaliperHeight = (double)e.NewValue;
            var Owner = (d as DorderixLineCaliper).owner;
            (d as DorderixLineCaliper).TCaliperHeight = CaliperHeight / Owner.Radio;
            (d as DorderixLineCaliper).DrawCaliper();
        }



        public double TCaliperWidth
        {
            get { return (double)GetValue(TCaliperWidthProperty); }
            set { SetValue(TCaliperWidthProperty, value); }
        }
        public static readonly DependencyProperty TCaliperWidthProperty = DependencyProperty.Register("TCaliperWidth",
          typeof(double), typeof(DorderixLineCaliper), new PropertyMetadata(0.0, OnTCaliperWidthChanged));
        private static void OnTCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Image width to display width: scaled by Radio only, like the height.
            double TCaliperWidth = (double)e.NewValue;
            var Owner = (d as DorderixLineCaliper).owner;
            (d as DorderixLineCaliper).CaliperWidth = TCaliperWidth * Owner.Radio;//变化
        }


        public double CaliperWidth
        {
            get { return (double)GetValue(CaliperWidthProperty); }
            set { SetValue(CaliperWidthProperty, value); }
        }
        public static readonly DependencyProperty CaliperWidthProperty = DependencyProperty.Register("CaliperWidth",
          typeof(double), typeof(DorderixLineCaliper), new PropertyMetadata(OnCaliperWidthChanged));
        private static void OnCaliperWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // After updating TCaliperWidth it redraws, and DrawCaliper then checks the new
            // TCaliperWidth against CaliperMaxWidth.
            double TCaliperWidth = (double)e.NewValue;
            var Owner = (d as DorderixLineCaliper).owner;


            (d as DorderixLineCaliper).TCaliperWidth = TCaliperWidth / Owner.Radio;
            (d as DorderixLineCaliper).DrawCaliper();
        }


        /// <summary>
        /// Number of calipers placed between the points. At the default of 0, none are drawn.
        /// </summary>
        public uint CaliperNum
        {
            get { return (uint)GetValue(CaliperNumProperty); }
            set { SetValue(CaliperNumProperty, value); }
        }
        public static readonly DependencyProperty CaliperNumProperty = DependencyProperty.Register("CaliperNum",
          typeof(uint), typeof(DorderixLineCaliper), new PropertyMetadata(OnCaliperNumChanged));
        private static void OnCaliperNumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixLineCaliper).OnChangCaliperNum();
        }
        private void OnChangCaliperNum()
        {
            DrawCaliper();
        }
        /// <summary>
        /// Written by DrawCaliper from the endpoints and read by Child_MouseMove for the cursors.
        /// It has no changed callback.
        /// </summary>
        public double CaliperRotateAngle
        {
            get { return (double)GetValue(CaliperRotateAngleProperty); }
            set { SetValue(CaliperRotateAngleProperty, value); }
        }
        public static readonly DependencyProperty CaliperRotateAngleProperty = DependencyProperty.Register("CaliperRotateAngle",
          typeof(double), typeof(DorderixLineCaliper));




        /// <summary>
        /// Display thickness of one screen pixel, set by OnScaleChange; the default is 1.
        /// </summary>
        public double TStrokeThickness
        {
            get { return (double)GetValue(TStrokeThicknessProperty); }
            set { SetValue(TStrokeThicknessProperty, value); }
        }
        public static readonly DependencyProperty TStrokeThicknessProperty = DependencyProperty.Register("TStrokeThickness",
          typeof(double), typeof(DorderixLineCaliper), new PropertyMetadata(1.0));


        #endregion

        /// <summary>
        /// Builds the calipers as Rectangle elements on WorkView rather than as visuals. Each call
        /// first removes the rectangles added by the previous call. The middle caliper gets no
        /// rectangle; its slot positions box and the corner handles instead.
        /// </summary>
        private void DrawCaliper2()
        {
            foreach (var item in shapes)
            {
                WorkView.Children.Remove(item);
            }
            shapes.Clear();
            double Y = EndPoint.Y - StartPoint.Y;
            double X = EndPoint.X - StartPoint.X;
            double dX = X / (CaliperNum + 1);
            double dY = Y / (CaliperNum + 1);

            // For CaliperNum N, i runs 1..N and places centres at i/(N+1) of the line, so the N
            // calipers divide it into N+1 equal gaps.
            for (int i = 1; i < (CaliperNum + 1); i++)
            {
                var midX = StartPoint.X + dX * i;
                var midY = StartPoint.Y + dY * i;

                Rectangle rectangle = new Rectangle();
                Panel.SetZIndex(rectangle, -1);
                System.Windows.Data.Binding bind = new System.Windows.Data.Binding();
                bind.Source = this;
                bind.Path = new PropertyPath("TStrokeThickness");
                // Bound rather than copied, so later TStrokeThickness changes reach rectangles
                // that already exist.
                rectangle.SetBinding(Rectangle.StrokeThicknessProperty, bind);

                rectangle.Width = this.CaliperWidth;
                rectangle.Height = this.CaliperHeight;
                rectangle.Fill = System.Windows.Media.Brushes.Transparent;
                rectangle.Stroke = (System.Windows.Media.Brush)this.FindResource("ROIBaseColor");
                rectangle.Cursor = System.Windows.Input.Cursors.SizeAll;
                double top = midY - rectangle.Height / 2;
                double left = midX - rectangle.Width / 2;
                rectangle.SetValue(Canvas.TopProperty, top);
                rectangle.SetValue(Canvas.LeftProperty, left);

                CaliperRotateAngle = GetRotate(StartPoint, EndPoint);
                RotateTransform rotate = new RotateTransform();
                rotate.CenterX = rectangle.Width / 2;
                rotate.CenterY = rectangle.Height / 2;
                rotate.Angle = CaliperRotateAngle;

                rectangle.RenderTransform = rotate;

                // The middle caliper is i = ceil(N/2): 2 for N = 3 or N = 4. With N = 0, no i
                // matches.
                if (i == Math.Ceiling(CaliperNum / 2.0))
                {
                    box.Width = CaliperWidth;
                    box.Height = CaliperHeight;
                    boxRt.Angle = CaliperRotateAngle;
                    boxRt.CenterX = box.Width / 2;
                    boxRt.CenterY = box.Height / 2;
                    box.SetValue(Canvas.TopProperty, top);
                    box.SetValue(Canvas.LeftProperty, left);



                    top_left.X = left;
                    top_left.Y = top;
                    top_left.tlt.CenterX = (top_left.Width + rectangle.Width) / 2;
                    top_left.tlt.CenterY = (top_left.Height + rectangle.Height) / 2;
                    top_left.tlt.Angle = CaliperRotateAngle;

                    top_right.X = left + rectangle.Width;
                    top_right.Y = top;
                    top_right.tlt.CenterX = (top_left.Width - rectangle.Width) / 2;
                    top_right.tlt.CenterY = (top_left.Height + rectangle.Height) / 2;
                    top_right.tlt.Angle = CaliperRotateAngle;

                    bottom_left.X = left;
                    bottom_left.Y = top + rectangle.Height;
                    bottom_left.tlt.CenterX = (top_left.Width + rectangle.Width) / 2;
                    bottom_left.tlt.CenterY = (top_left.Height - rectangle.Height) / 2;
                    bottom_left.tlt.Angle = CaliperRotateAngle;
                    bottom_right.X = left + rectangle.Width;
                    bottom_right.Y = top + rectangle.Height;
                    bottom_right.tlt.CenterX = (top_left.Width - rectangle.Width) / 2;
                    bottom_right.tlt.CenterY = (top_left.Height - rectangle.Height) / 2;
                    bottom_right.tlt.Angle = CaliperRotateAngle;

                    RectCenterPoint = new Point(midX, midY);

                }
                else
                {
                    shapes.Add(rectangle);
                    WorkView.Children.Add(rectangle);
                }


            }


        }
        private void DrawCaliper()
        {
            // Redraws every caliper as a DrawingVisual on drawCanvas from StartPoint, EndPoint,
            // the size, the count and the zoom-based pen thickness. It also places box and the
            // corner handles on the middle caliper and adds one band rectangle along the whole
            // line.
            drawCanvas.ClearVisuals();
            pen.Thickness = TStrokeThickness;
            // The brush is read from the ROIBaseColor resource only on the first draw.
            if (pen.Brush == null)
            {
                pen.Brush = (System.Windows.Media.Brush)this.FindResource("ROIBaseColor");
            }
            double Y = EndPoint.Y - StartPoint.Y;
            double X = EndPoint.X - StartPoint.X;
            // Gap between caliper centres. For (0,0) to (400,0) with N = 3, dX = 100 and the
            // centres lie at 100, 200 and 300.
            double dX = X / (CaliperNum + 1);
            double dY = Y / (CaliperNum + 1);

            // Twice that gap, in image units. A gap of 200 display units with Radio 2 gives 200;
            // anything above 500 is cut to 500.
            double m = 2 * Math.Sqrt(dX * dX + dY * dY) / owner.Radio;
            CaliperMaxWidth = m > 500 ? 500 : m;
            // When the width exceeds the cap, the cap is written to the DataContext and nothing is
            // drawn in this pass, because the visuals were already cleared above. DataContext must
            // then be a DorderixLineCaliperRoiParameter, or this throws NullReferenceException.
            if (TCaliperWidth > CaliperMaxWidth)
            {
                (this.DataContext as DorderixLineCaliperRoiParameter).CaliperWidth = CaliperMaxWidth;
                return;
            }
            // Updated before the loop, so the rotations and the handle cursors use the current
            // direction.
            CaliperRotateAngle = GetRotate(StartPoint, EndPoint);

            for (int i = 1; i < (CaliperNum + 1); i++)
            {
                var midX = StartPoint.X + dX * i;
                var midY = StartPoint.Y + dY * i;
                double top = midY - CaliperHeight / 2;
                double left = midX - CaliperWidth / 2;

                // Each rectangle is drawn unrotated around its centre and then turned about that
                // centre, so it stays centred on the line.
                RotateTransform rotate = new RotateTransform();
                rotate.CenterX = left + CaliperWidth/2;
                rotate.CenterY = top + CaliperHeight/2;
                rotate.Angle = CaliperRotateAngle;
                var drawingVisual = new DrawingVisual();
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                        dc.DrawRectangle(brush, pen, new Rect(new Point(left, top), new System.Windows.Size(CaliperWidth, CaliperHeight)));
                }
                
                drawingVisual.Transform = rotate;

                // i = ceil(N/2) chooses the middle caliper. With N = 4 that is the second caliper,
                // at 2/5 of the line.
                if (i == Math.Ceiling(CaliperNum / 2.0))
                {
                    // box takes the middle caliper's size, turns about its own centre by the same
                    // angle, and is placed at that caliper's unrotated top-left.
                    box.Width = CaliperWidth;
                    box.Height = CaliperHeight;
                    boxRt.Angle = CaliperRotateAngle;
                    boxRt.CenterX = box.Width / 2;
                    boxRt.CenterY = box.Height / 2;
                    box.SetValue(Canvas.TopProperty, top);
                    box.SetValue(Canvas.LeftProperty, left);

                    top_left.X = left;
                    top_left.Y = top;
                    // The rotation centres are half of top_left's size plus or minus half the
                    // caliper size, which makes the corner handles turn by the caliper angle about
                    // a shared point. The size of top_left is used for all four.
                    top_left.tlt.CenterX = (top_left.Width + CaliperWidth) / 2;
                    top_left.tlt.CenterY = (top_left.Height + CaliperHeight) / 2;
                    top_left.tlt.Angle = CaliperRotateAngle;

                    top_right.X = left + CaliperWidth;
                    top_right.Y = top;
                    top_right.tlt.CenterX = (top_left.Width - CaliperWidth) / 2;
                    top_right.tlt.CenterY = (top_left.Height + CaliperHeight) / 2;
                    top_right.tlt.Angle = CaliperRotateAngle;

                    bottom_left.X = left;
                    bottom_left.Y = top + CaliperHeight;
                    bottom_left.tlt.CenterX = (top_left.Width + CaliperWidth) / 2;
                    bottom_left.tlt.CenterY = (top_left.Height - CaliperHeight) / 2;
                    bottom_left.tlt.Angle = CaliperRotateAngle;
                    bottom_right.X = left + CaliperWidth;
                    bottom_right.Y = top + CaliperHeight;
                    bottom_right.tlt.CenterX = (top_left.Width - CaliperWidth) / 2;
                    bottom_right.tlt.CenterY = (top_left.Height - CaliperHeight) / 2;
                    bottom_right.tlt.Angle = CaliperRotateAngle;

                    RectCenterPoint = new Point(midX, midY);
                }
                // The middle caliper is drawn as well, underneath the box placed over it.
                drawCanvas.AddVisual(drawingVisual);
            }

            // The band is a rectangle as long as the line and as high as the calipers, centred on
            // the midpoint and rotated with them. With the transparent brush and the
            // zero-thickness pen2 it shows nothing, but it covers the space between the calipers.
            double length = GetDistance(StartPoint.X , StartPoint.Y,EndPoint.X, EndPoint.Y)  ;
            double centerx = (StartPoint.X + EndPoint.X) / 2;
            double centery = (StartPoint.Y + EndPoint.Y) / 2;

        double top0 = centery- CaliperHeight/2;           
            double left0 = centerx-length/2;

            RotateTransform rotate2 = new RotateTransform();
            rotate2.CenterX = centerx;
            rotate2.CenterY = centery;
            rotate2.Angle = CaliperRotateAngle;
            var drawingVisual2 = new DrawingVisual();
            using (DrawingContext dc = drawingVisual2.RenderOpen())
            {
                dc.DrawRectangle(brush, pen2, new Rect(new Point(left0, top0), new System.Windows.Size(length, CaliperHeight)));
            }
            drawingVisual2.Transform = rotate2;
            drawCanvas.AddVisual(drawingVisual2);

        }



        /// <summary>
        /// For two distinct points, returns the line direction as a clockwise angle from +X in
        /// screen coordinates, in [0, 360), the same sense RotateTransform uses. It takes the
        /// unsigned angle to straight up (0,-10) and maps it per quadrant: (1,0) gives 90 - 90 = 0;
        /// (1,1) gives 135 - 90 = 45; (1,-1) gives 45 + 270 = 315; (-1,0) gives 270 - 90 = 180;
        /// (-1,-1) gives 270 - 45 = 225.
        /// </summary>
        private static double GetRotate(Point StartPoint, Point EndPoint)
        {
            Vector v1 = new Vector(EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
            Vector v2 = new Vector(0, -10);
            double angle = Vector.AngleBetween(v1, v2);
            double anglev = Math.Abs(angle);
            if (EndPoint.X >= StartPoint.X
                && EndPoint.Y >= StartPoint.Y)
            {
                return anglev - 90;
            }
            else if (EndPoint.X >= StartPoint.X
                && EndPoint.Y < StartPoint.Y)
            {
                return anglev + 270;
            }
            else
            {
                return 270 - anglev;
            }
        }

        public delegate void SizeChange(object Param);
        /// <summary>
        /// Called by DoCallBack at the end of each drag with the DataContext. It is a plain
        /// delegate field, so assigning it replaces any earlier handler.
        /// </summary>
        public SizeChange OnTheSizeChange;

        /// <summary>
        /// 回传绑定数
        /// </summary>
        public void DoCallBack()
        {
            // Nothing happens when no handler is assigned.
            if (OnTheSizeChange != null)
            {
                OnTheSizeChange(this.DataContext);
            }
        }

        public void Dispose()
        {
            // DoFinishSubstitute works on the static placement state, so disposing any instance
            // also cancels a new line being placed.
            DoFinishSubstitute();

            // Removes the zoom handlers added by Init and the MouseMove handler hooked on Loaded.
            if (owner != null)
            {
                foreach (IArea item in childControlList)
                {
                    owner.OnScaleChange -= item.OnScaleChange;
                }
                owner.OnScaleChange -= this.OnScaleChange;
            }

            if(parent != null)
            {
                parent.MouseMove -= zparent_MouseMove;
            }
        }
    }
}
