/*
 * Provides a rotatable rectangular region-of-interest overlay for an image view, plus a static
 * rubber-band rectangle that is shown while a new region is being drawn. The static side runs from
 * InitSubstitute on mouse down, through OnDrawROISubstitute_MouseMove as the pointer moves, to
 * OnDrawROISubstitute_MouseUp or DoFinishSubstitute. Mouse up removes the temporary path and, if
 * the mouse moved, adds a DorderixCoverRoiParameter in image units to the ROI list; because that
 * state lives in static fields, only one drawing can be active at a time. Each instance keeps its
 * geometry in image units in the TWidth, THeight, TOriginPoint and TAngle dependency properties,
 * and their callbacks turn these into canvas size, position and rotation, padded by a recWidth
 * band on every side for the handles. A drag starts in Doth, is driven by zparent_MouseMove on the
 * ancestor canvas, which writes new values into those properties, and ends on mouse up, which
 * raises OnTheSizeChange if any of them changed.
 */
namespace LanvoTo.ImageView
{
    using Apps.Interface;
    using Apps.Localization;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public partial class DorderixCover : DorderixROIBase, RectangleRoi, IDisposable
    {
        /// <summary>
        /// Temporary outline shown while a new rectangle is drawn. It is static, so all instances
        /// share it and only one drawing can be active at a time.
        /// </summary>
        public static System.Windows.Shapes.Path substitute;
        private static RectangleGeometry recGeometry;
        /// <summary>
        /// Working rectangle in SourceImage coordinates. It is copied into recGeometry on each move
        /// and read on mouse up to build the parameter.
        /// </summary>
        private static Rect rec;
        private System.Windows.Thickness _textThick;
        /// <summary>
        /// Cached double-arrow bitmap, loaded once by GetBiArrowImage and shared by all instances
        /// for cursor building.
        /// </summary>
        private static Bitmap image;
        /// <summary>
        /// Raised by DoCallBack with the DataContext when a drag has changed any of the T
        /// properties.
        /// </summary>
        public SizeChange OnTheSizeChange;
        /// <summary>
        /// theTemp1 and theTemp2 accumulate the x and y shift in parent coordinates during one drag
        /// move. The final position moves the centre by half of this sum.
        /// </summary>
        private double theTemp1;
        private double theTemp2;
        private const double _Min = 0.0001;

        /// <summary>
        /// Tears down in order: DeInit disposes the cursors and removes the zoom subscriptions,
        /// then the parent MouseMove subscription made on load is removed, then SignView's context
        /// menu is closed if it has one.
        /// </summary>
        public void Dispose()
        {
            this.DeInit();
            if (this.parent != null)
            {
                this.parent.MouseMove -= new MouseEventHandler(this.zparent_MouseMove);
            }
            if (SignView.ContextMenu != null)
            {
                SignView.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Static, and set only while a substitute drawing is active: InitSubstitute assigns it,
        /// and both teardown paths set it back to null.
        /// </summary>
        public static DorderixImageView Owner { get; set; }

        /// <summary>
        /// When this is a ROIContainer, the substitute path and the finished parameter go to it
        /// instead of Owner. The teardown code does not clear it.
        /// </summary>
        public static System.Windows.Controls.Canvas OwnerCanvas { get; set; }

        /// <summary>
        /// Width of the handle band around the content, read once from the "dwidth" resource. Zero
        /// marks the value as not yet loaded, so a resource value of zero would be looked up again
        /// on every call. Width and Height are padded by twice this value, and Canvas.Left/Top are
        /// offset by it.
        /// </summary>
        public double recWidth
        {
            get
            {
                if (this._recWidth == 0.0)
                {
                    this._recWidth = (double)this.FindResource("dwidth");
                }
                return this._recWidth;
            }
        }

        /// <summary>
        /// Lazily read from a resource, with zero as the not-loaded marker. The angle branch of
        /// zparent_MouseMove uses half of it to find the handle centre.
        /// </summary>
        public double angleWidth
        {
            get
            {
                if (this._angleWidth == 0.0)
                {
                    this._angleWidth = (double)this.FindResource("angleWidth");
                }
                return this._angleWidth;
            }
        }

        /// <summary>
        /// Lazily read half-width of the arrow glyphs; OnScaleChange converts it from screen pixels
        /// to control units.
        /// </summary>
        public double arrowWidth
        {
            get
            {
                if (this._arrowWidth == 0.0)
                {
                    this._arrowWidth = (double)this.FindResource("arrowHalfWidth");
                }
                return this._arrowWidth;
            }
        }

        /// <summary>
        /// Lazily read height of the angle handle; the angle branch uses half of it to find the
        /// handle centre.
        /// </summary>
        public double angleHeight
        {
            get
            {
                if (this._angleHeight == 0.0)
                {
                    this._angleHeight = (double)this.FindResource("angleHeight");
                }
                return this._angleHeight;
            }
        }

        /// <summary>
        /// Lazily read font size in screen pixels; OnScaleChange divides it by the zoom.
        /// </summary>
        public double textSize
        {
            get
            {
                if (this._textSize == 0.0)
                {
                    this._textSize = (double)this.FindResource("TextForeSize");
                }
                return this._textSize;
            }
        }

        /// <summary>
        /// Zero in Left serves as the not-loaded marker here, so a resource thickness whose Left is
        /// zero is fetched again on every call.
        /// </summary>
        public System.Windows.Thickness textThick
        {
            get
            {
                if (this._textThick.Left == 0.0)
                {
                    this._textThick = (System.Windows.Thickness)this.FindResource("TextThick");
                }
                return this._textThick;
            }
        }

        /// <summary>
        /// Fixed corner of the rubber band; the opposite corner follows the pointer.
        /// </summary>
        private static System.Windows.Point MouseDownPoint { get; set; }

        /// <summary>
        /// Set by the first move event. On mouse up a parameter is added only when this is true, so
        /// a click without movement creates nothing.
        /// </summary>
        private static bool IsMoved { get; set; }

        /// <summary>
        /// Starts a rubber-band drawing. It subscribes the three static handlers to the view's
        /// delegates and puts a zero-size rectangle path at the press point. All of its state is
        /// static, so only one drawing can be active at once.
        /// </summary>
        public static void InitSubstitute(DorderixImageView view, System.Windows.Controls.Canvas canvas, System.Windows.Point mouseDownPoint)
        {
            DorderixCover.Owner = view;
            DorderixCover.OwnerCanvas = canvas;
            // Delegate.Combine appends, so handlers already on these delegates keep running. The
            // later Delegate.Remove calls find these entries because delegates for the same static
            // method compare equal.
            DorderixCover.Owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Combine(DorderixCover.Owner.OnScaleChange, new DorderixImageView.ScaleChanged(DorderixCover.OnScaleChangeSubstitute));
            DorderixCover.Owner.OnDrawRoi_MouseMoveChange = (DorderixImageView.DrawRoi_MouseMoveChange)Delegate.Combine(DorderixCover.Owner.OnDrawRoi_MouseMoveChange, new DorderixImageView.DrawRoi_MouseMoveChange(DorderixCover.OnDrawROISubstitute_MouseMove));
            DorderixCover.Owner.OnDrawRoi_MouseUpChange = (DorderixImageView.DrawRoi_MouseUpChange)Delegate.Combine(DorderixCover.Owner.OnDrawRoi_MouseUpChange, new DorderixImageView.DrawRoi_MouseUpChange(DorderixCover.OnDrawROISubstitute_MouseUp));
            DorderixCover.MouseDownPoint = mouseDownPoint;
            DorderixCover.substitute = new System.Windows.Shapes.Path();
            DorderixCover.recGeometry = new RectangleGeometry();
            DorderixCover.substitute.Data = DorderixCover.recGeometry;
            DorderixCover.substitute.Stroke = DorderixROIBase.SubstituteBrush;
            DorderixCover.rec = new Rect(mouseDownPoint.X, mouseDownPoint.Y, 0.0, 0.0);
            // The stroke is the inverse of the total zoom, so the outline stays one screen pixel
            // wide. For example, ScaleX 2 and ViewScale 1.5 give a thickness of 1/3.
            DorderixCover.substitute.StrokeThickness = 1.0 / (DorderixCover.Owner.ScaleTransform.ScaleX * DorderixCover.Owner.ViewScale);
            DorderixCover.IsMoved = false;
            // The path goes to the ROIContainer canvas when there is one, otherwise to the view.
            // Both teardown paths remove it from the same place by the same test.
            if (DorderixCover.OwnerCanvas is ROIContainer)
            {
                (DorderixCover.OwnerCanvas as ROIContainer).AddROIChild(DorderixCover.substitute);
            }
            else
            {
                DorderixCover.Owner.AddROIChild(DorderixCover.substitute);
            }
        }

        /// <summary>
        /// Ends a drawing without creating a parameter. It is the same teardown as the mouse-up
        /// handler without the IsMoved branch. It reads Owner without a null check, so it is valid
        /// only while a drawing is active.
        /// </summary>
        public static void DoFinishSubstitute()
        {
            DorderixCover.Owner.IsDrawRoi = false;
            if (DorderixCover.OwnerCanvas is ROIContainer)
            {
                (DorderixCover.OwnerCanvas as ROIContainer).RemoveROIChild(DorderixCover.substitute);
            }
            else
            {
                DorderixCover.Owner.RemoveROIChild(DorderixCover.substitute);
            }
            // Releases the pointer capture held by the view's SourceImage, so later input returns
            // to normal routing.
            DorderixCover.Owner.SourceImage.ReleaseMouseCapture();
            // The handlers are removed before substitute is nulled below; OnScaleChangeSubstitute
            // dereferences substitute and must not run after that.
            DorderixCover.Owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Remove(DorderixCover.Owner.OnScaleChange, new DorderixImageView.ScaleChanged(DorderixCover.OnScaleChangeSubstitute));
            DorderixCover.Owner.OnDrawRoi_MouseUpChange = (DorderixImageView.DrawRoi_MouseUpChange)Delegate.Remove(DorderixCover.Owner.OnDrawRoi_MouseUpChange, new DorderixImageView.DrawRoi_MouseUpChange(DorderixCover.OnDrawROISubstitute_MouseUp));
            DorderixCover.Owner.OnDrawRoi_MouseMoveChange = (DorderixImageView.DrawRoi_MouseMoveChange)Delegate.Remove(DorderixCover.Owner.OnDrawRoi_MouseMoveChange, new DorderixImageView.DrawRoi_MouseMoveChange(DorderixCover.OnDrawROISubstitute_MouseMove));
            // Clearing the statics marks the drawing as over, and OnDrawROISubstitute_MouseUp
            // returns early when Owner is null.
            DorderixCover.Owner = null;
            DorderixCover.substitute = null;
            DorderixCover.recGeometry = null;
        }

        /// <summary>
        /// Grows the rubber band to the pointer. The pointer is clamped to the image first. The
        /// rectangle is then spanned between the pointer and MouseDownPoint, taking the smaller
        /// coordinate on each axis as the corner so that width and height stay non-negative.
        /// </summary>
        public static void OnDrawROISubstitute_MouseMove(object sender, MouseEventArgs e)
        {

			// Without an image source the move is ignored, and IsMoved stays false.
			if (DorderixCover.Owner.SourceImage.Source == null) { return; }
			if (!DorderixCover.IsMoved)
            {
                DorderixCover.IsMoved = true;
            }
            System.Windows.Point position = e.GetPosition(DorderixCover.Owner.SourceImage);
            // Clamping keeps the rectangle on the image: x to [0, SourceImage.Width] and y to [0,
            // SourceImage.ActualHeight].
            if (position.X < 0.0)
            {
                position.X = 0.0;
            }
            if (position.Y < 0.0)
            {
                position.Y = 0.0;
            }
            if (position.X > DorderixCover.Owner.SourceImage.Width)
            {
                position.X = DorderixCover.Owner.SourceImage.Width;
            }
            if (position.Y > DorderixCover.Owner.SourceImage.ActualHeight)
            {
                position.Y = DorderixCover.Owner.SourceImage.ActualHeight;
            }
            // Example: with a press at (50, 40) and the pointer at (20, 60), the corner becomes
            // (20, 40), the width |20 - 50| = 30 and the height |60 - 40| = 20.
            double cornerX = 0.0;
            double cornerY = 0.0;
            if (position.X < DorderixCover.MouseDownPoint.X)
            {
                cornerX = position.X;
            }
            else
            {
                cornerX = DorderixCover.MouseDownPoint.X;
            }
            if (position.Y < DorderixCover.MouseDownPoint.Y)
            {
                cornerY = position.Y;
            }
            else
            {
                cornerY = DorderixCover.MouseDownPoint.Y;
            }
            DorderixCover.rec.X = cornerX;
            DorderixCover.rec.Y = cornerY;
            DorderixCover.rec.Width = Math.Abs((double)(position.X - DorderixCover.MouseDownPoint.X));
            DorderixCover.rec.Height = Math.Abs((double)(position.Y - DorderixCover.MouseDownPoint.Y));
            // Rect is a struct, so changing the static copy has no visible effect until it is
            // assigned back to the geometry, which redraws the path.
            DorderixCover.recGeometry.Rect = DorderixCover.rec;
        }

        /// <summary>
        /// Finishes a drawing on mouse up. It removes the temporary path, releases capture and
        /// unsubscribes the static handlers. If the pointer moved, it also converts the rectangle
        /// to image units and appends a new parameter to the ROI list.
        /// </summary>
        public static void OnDrawROISubstitute_MouseUp(object sender, MouseEventArgs e)
        {

			// Returns when no drawing is active, for example after DoFinishSubstitute has already
			// run.
			if (DorderixCover.Owner == null) { return; }
			DorderixCover.Owner.IsDrawRoi = false;
            if (DorderixCover.OwnerCanvas is ROIContainer)
            {
                (DorderixCover.OwnerCanvas as ROIContainer).RemoveROIChild(DorderixCover.substitute);
            }
            else
            {
                DorderixCover.Owner.RemoveROIChild(DorderixCover.substitute);
            }
            DorderixCover.Owner.SourceImage.ReleaseMouseCapture();
            DorderixCover.Owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Remove(DorderixCover.Owner.OnScaleChange, new DorderixImageView.ScaleChanged(DorderixCover.OnScaleChangeSubstitute));
            DorderixCover.Owner.OnDrawRoi_MouseUpChange = (DorderixImageView.DrawRoi_MouseUpChange)Delegate.Remove(DorderixCover.Owner.OnDrawRoi_MouseUpChange, new DorderixImageView.DrawRoi_MouseUpChange(DorderixCover.OnDrawROISubstitute_MouseUp));
            DorderixCover.Owner.OnDrawRoi_MouseMoveChange = (DorderixImageView.DrawRoi_MouseMoveChange)Delegate.Remove(DorderixCover.Owner.OnDrawRoi_MouseMoveChange, new DorderixImageView.DrawRoi_MouseMoveChange(DorderixCover.OnDrawROISubstitute_MouseMove));
            if (DorderixCover.IsMoved)
            {
                // The container or view is asked for an extension parameter first. If it does not
                // return a DorderixCoverRoiParameter, a new one is created.
                DorderixCoverRoiParameter param = null;
                if (DorderixCover.OwnerCanvas is ROIContainer)
                {
                    param = (DorderixCover.OwnerCanvas as ROIContainer).DoGetExtendROIParam(RoiUIType.DorderixCoverRoi) as DorderixCoverRoiParameter;
                }
                else
                {
                    param = DorderixCover.Owner.DoGetExtendROIParam(RoiUIType.DorderixCoverRoi) as DorderixCoverRoiParameter;
                }
                if (param == null)
                {
                    param = new DorderixCoverRoiParameter();
                }
                param.Name = "矩形";
                // Dividing by Radio converts canvas units to image units, and OnChangOriginPoint
                // undoes the -0.5 on the origin with its +0.5. Example: rec.X 41 with Radio 2
                // gives 41 / 2 - 0.5 = 20, which maps back to (20 + 0.5) * 2 = 41 before recWidth
                // is subtracted.
                param.Width = DorderixCover.rec.Width / DorderixCover.Owner.Radio;
                param.Height = DorderixCover.rec.Height / DorderixCover.Owner.Radio;
                param.OriginPoint = new System.Windows.Point((DorderixCover.rec.X / DorderixCover.Owner.Radio) - 0.5, (DorderixCover.rec.Y / DorderixCover.Owner.Radio) - 0.5);
                param.Sign = true;
                // Adding to RoiList is the step that hands the new region on. It uses the same
                // container-or-view choice as the path.
                if (DorderixCover.OwnerCanvas is ROIContainer)
                {
                    (DorderixCover.OwnerCanvas as ROIContainer).RoiList.Add(param);
                }
                else
                {
                    DorderixCover.Owner.RoiList.Add(param);
                }
            }
            // Owner is cleared only after the parameter is built, because the conversion above
            // reads Owner.Radio.
            DorderixCover.Owner = null;
            DorderixCover.substitute = null;
            DorderixCover.recGeometry = null;
        }

        /// <summary>
        /// Plain bound flag with default false. It has no change callback, so setting it triggers
        /// nothing in this class.
        /// </summary>
        public static readonly DependencyProperty IsHorizonDirectionOfArrowProperty =
            DependencyProperty.Register("IsHorizonDirectionOfArrow", typeof(bool), typeof(DorderixCover),
            new PropertyMetadata(false));

        public bool IsHorizonDirectionOfArrow
        {
            get
            {
                return (bool)(GetValue(IsHorizonDirectionOfArrowProperty));
            }
            set
            {
                SetValue(IsHorizonDirectionOfArrowProperty, value);
            }
        }

        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(DorderixCover),
            new PropertyMetadata(""));

        public string DisplayName
        {
            get
            {
                return (string)GetValue(DisplayNameProperty);
            }
            set
            {
                SetValue(DisplayNameProperty, value);
            }
        }

        /// <summary>
        /// Rotation in degrees. Its callback applies the value to tlt about the control centre and
        /// sets IsParamChanged. Both zparent_MouseMove and the mouse wheel write it.
        /// </summary>
        public static readonly DependencyProperty TAngleProperty =
            DependencyProperty.Register("TAngle",
            typeof(double), typeof(DorderixCover), new PropertyMetadata(0d, OnTAngleChanged));

        public double TAngle
        {
            get
            {
                return (double)GetValue(TAngleProperty);
            }
            set
            {
                SetValue(TAngleProperty, value);
            }
        }

        private static void OnTAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCover).OnChangeAngle();
        }

        /// <summary>
        /// tlt is re-centred before the angle is set, because Width and Height may have changed
        /// since the last rotation.
        /// </summary>
        private void OnChangeAngle()
        {
            this.IsParamChanged = true;
            this.tlt.CenterX = this.Width / 2.0;
            this.tlt.CenterY = this.Height / 2.0;
            this.tlt.Angle = this.TAngle;
        }

        /// <summary>
        /// Content width in image units. The control's Width is this value times owner.Radio plus a
        /// recWidth band on each side.
        /// </summary>
        public static readonly DependencyProperty TWidthProperty =
            DependencyProperty.Register("TWidth",
            typeof(double), typeof(DorderixCover), new PropertyMetadata(0d, OnTWidthChanged));

        public double TWidth
        {
            get
            {
                return (double)GetValue(TWidthProperty);
            }
            set
            {
                SetValue(TWidthProperty, value);
            }
        }

        private static void OnTWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCover).OnChangeWidth();
        }

        /// <summary>
        /// Example: TWidth 100, Radio 0.5 and recWidth 8 give Width 50 + 16 = 66. A negative value
        /// leaves the size unchanged but still sets IsParamChanged.
        /// </summary>
        private void OnChangeWidth()
        {
            this.IsParamChanged = true;
            if (this.TWidth >= 0.0)
            {
                this.Width = (this.TWidth * this.owner.Radio) + (this.recWidth * 2.0);
                this.tlt.CenterX = this.Width / 2.0;
            }
        }

        /// <summary>
        /// Content height in image units. It is mapped like TWidth, with owner.GetRatio() as the
        /// factor and the same 2 * recWidth padding.
        /// </summary>
        public static readonly DependencyProperty THeightProperty =
            DependencyProperty.Register("THeight",
            typeof(double), typeof(DorderixCover), new PropertyMetadata(0d, OnTHeightChanged));

        public double THeight
        {
            get
            {
                return (double)GetValue(THeightProperty);
            }
            set
            {
                SetValue(THeightProperty, value);
            }
        }

        private static void OnTHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCover).OnChangHeight();
        }

        /// <summary>
        /// A negative THeight leaves Height unchanged, but IsParamChanged is still set.
        /// </summary>
        private void OnChangHeight()
        {
            this.IsParamChanged = true;
            if (this.THeight >= 0.0)
            {
                this.Height = (this.THeight * this.owner.GetRatio()) + (this.recWidth * 2.0);
                this.tlt.CenterY = this.Height / 2.0;
            }
        }

        /// <summary>
        /// Top-left of the content in image units, with a half-unit offset. Its callback places the
        /// control on the canvas.
        /// </summary>
        public static readonly DependencyProperty TOriginPointProperty =
            DependencyProperty.Register("TOriginPoint",
            typeof(System.Windows.Point), typeof(DorderixCover), new PropertyMetadata(new System.Windows.Point(0, 0), OnTOriginPointChanged));

        public System.Windows.Point TOriginPoint
        {
            get
            {
                return (System.Windows.Point)GetValue(TOriginPointProperty);
            }
            set
            {
                SetValue(TOriginPointProperty, value);
            }
        }

        private static void OnTOriginPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCover).OnChangOriginPoint();
        }

        /// <summary>
        /// The canvas position is (coordinate + 0.5) * Radio - recWidth, which puts the handle band
        /// outside the content. Example: X 19.5, Radio 2 and recWidth 8 give Left 20 * 2 - 8 = 32.
        /// An infinite result is skipped and leaves that axis where it was.
        /// </summary>
        private void OnChangOriginPoint()
        {
            this.IsParamChanged = true;
            double canvasPos = ((this.TOriginPoint.X + 0.5) * this.owner.Radio) - this.recWidth;
            if (!double.IsInfinity(canvasPos))
            {
                base.SetValue(System.Windows.Controls.Canvas.LeftProperty, canvasPos);
            }
            canvasPos = ((this.TOriginPoint.Y + 0.5) * this.owner.Radio) - this.recWidth;
            if (!double.IsInfinity(canvasPos))
            {
                base.SetValue(System.Windows.Controls.Canvas.TopProperty, canvasPos);
            }
        }

        /// <summary>
        /// Loads the embedded arrow bitmap once and caches it in a static field. The image read
        /// from the stream is copied into a new Bitmap, because a GDI+ image created from a stream
        /// needs that stream open for its whole lifetime; the copy lets both the stream and the
        /// original be disposed.
        /// </summary>
        public static Bitmap GetBiArrowImage()
        {
            if (DorderixCover.image == null)
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VM.PcUI.Resources.鼠标双向箭头.png");
                using (System.Drawing.Image loaded = System.Drawing.Image.FromStream(stream))
                {
                    DorderixCover.image = new Bitmap(loaded);
                }
                stream.Dispose();
            }
            return DorderixCover.image;
        }

        /// <summary>
        /// Holds all handles in the order the constructor adds them: move, the eight resize
        /// handles, then angle. The list drives opacity changes, zoom subscriptions and the
        /// Container assignment.
        /// </summary>
        private List<System.Windows.Controls.Control> childControlList = new List<System.Windows.Controls.Control>();
        /// <summary>
        /// Name of the element passed to Doth; zparent_MouseMove picks its branch by this string.
        /// </summary>
        private string curType = "";
        /// <summary>
        /// The pressed element as IArea. Its CurPoint is the press offset inside that handle and is
        /// read by the move, resize and angle branches. It is null when the element passed to Doth
        /// is not an IArea.
        /// </summary>
        private IArea curControl = null;
        /// <summary>
        /// oldHeight and oldWeight snapshot the size at drag start; JudgeBorderAngle reads them.
        /// </summary>
        private double oldHeight = 0.0;
        private double oldWeight = 0.0;
        private double _recWidth = 0.0;
        private double _angleWidth = 0.0;
        private double _arrowWidth = 0.0;
        private double _angleHeight = 0.0;
        private double _textSize = 0.0;
        /// <summary>
        /// Scratch point shared by the drag helpers. It holds a rotated offset in the move and
        /// resize paths, and the control centre in the angle path.
        /// </summary>
        private System.Windows.Point CPoint = new System.Windows.Point(0.0, 0.0);
        /// <summary>
        /// Rotation about the control centre in parent coordinates. Its inverse maps the pointer
        /// into the unrotated layout box.
        /// </summary>
        private System.Windows.Media.RotateTransform hu = new System.Windows.Media.RotateTransform();
        /// <summary>
        /// Same angle but about the origin. It turns offsets measured in the unrotated frame into
        /// offsets in parent space.
        /// </summary>
        private System.Windows.Media.RotateTransform hu2 = new System.Windows.Media.RotateTransform();

        public static readonly DependencyProperty FindOrientProperty =
            DependencyProperty.Register("FindOrient",
            typeof(int), typeof(DorderixCover), new PropertyMetadata(1, OnFindOrientChanged));

        public int FindOrient
        {
            get
            {
                return (int)GetValue(FindOrientProperty);
            }
            set
            {
                SetValue(FindOrientProperty, value);
            }
        }

        private static void OnFindOrientChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixCover).OnFindOrient();
        }

        private void OnFindOrient()
        {
        }

        /// <summary>
        /// Registers all handles, hooks cursor updates on the eight resize handles only, and makes
        /// this control the Container of every handle. The initial Canvas.Left/Top of -recWidth and
        /// size of 2 * recWidth describe an empty content area at the canvas origin.
        /// </summary>
        public DorderixCover()
        {
            this.InitializeComponent();
            this.childControlList.Add(this.move);
            this.childControlList.Add(this.top_left);
            this.top_left.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.top);
            this.top.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.top_right);
            this.top_right.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.left);
            this.left.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.right);
            this.right.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.bottom_left);
            this.bottom_left.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.bottom);
            this.bottom.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.bottom_right);
            this.bottom_right.MouseMove += new MouseEventHandler(this.Child_MouseMove);
            this.childControlList.Add(this.angle);
            // The foreach casts each Control to IArea, so every element added above must implement
            // IArea, or construction throws InvalidCastException.
            foreach (IArea area in this.childControlList)
            {
                area.Container = this;
            }
            base.SetValue(System.Windows.Controls.Canvas.LeftProperty, -this.recWidth);
            base.SetValue(System.Windows.Controls.Canvas.TopProperty, -this.recWidth);
            this.Width = this.recWidth * 2.0;
            this.Height = this.recWidth * 2.0;
        }

        /// <summary>
        /// Subscribes every handle, then this control, to owner.OnScaleChange so they rescale on
        /// zoom. It does nothing when owner is null, and each call adds another set of
        /// subscriptions.
        /// </summary>
        public void Init()
        {
            if (this.owner != null)
            {
                foreach (IArea area in this.childControlList)
                {
                    this.owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Combine(this.owner.OnScaleChange, new DorderixImageView.ScaleChanged(area.OnScaleChange));
                }
                this.owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Combine(this.owner.OnScaleChange, new DorderixImageView.ScaleChanged(this.OnScaleChange));
            }
        }

        /// <summary>
        /// Disposes and clears the cursors built by Child_MouseMove, then removes the same zoom
        /// subscriptions that Init added.
        /// </summary>
        public void DeInit()
        {
            if (this.top_left.Cursor != null)
            {
                this.top_left.Cursor.Dispose();
                this.top_left.Cursor = null;
            }
            if (this.top.Cursor != null)
            {
                this.top.Cursor.Dispose();
                this.top.Cursor = null;
            }
            if (this.top_right.Cursor != null)
            {
                this.top_right.Cursor.Dispose();
                this.top_right.Cursor = null;
            }
            if (this.left.Cursor != null)
            {
                this.left.Cursor.Dispose();
                this.left.Cursor = null;
            }
            if (this.right.Cursor != null)
            {
                this.right.Cursor.Dispose();
                this.right.Cursor = null;
            }
            if (this.bottom_left.Cursor != null)
            {
                this.bottom_left.Cursor.Dispose();
                this.bottom_left.Cursor = null;
            }
            if (this.bottom.Cursor != null)
            {
                this.bottom.Cursor.Dispose();
                this.bottom.Cursor = null;
            }
            if (this.bottom_right.Cursor != null)
            {
                this.bottom_right.Cursor.Dispose();
                this.bottom_right.Cursor = null;
            }
            if (this.owner != null)
            {
                foreach (IArea area in this.childControlList)
                {
                    this.owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Remove(this.owner.OnScaleChange, new DorderixImageView.ScaleChanged(area.OnScaleChange));
                }
                this.owner.OnScaleChange = (DorderixImageView.ScaleChanged)Delegate.Remove(this.owner.OnScaleChange, new DorderixImageView.ScaleChanged(this.OnScaleChange));
            }
        }

        /// <summary>
        /// Zoom handler used while drawing. The sender must be the view's ScaleTransform. Tag, when
        /// it is a double, is an extra view factor; otherwise the factor is 1. The handler keeps
        /// the rubber-band stroke one screen pixel wide.
        /// </summary>
        public static void OnScaleChangeSubstitute(object sender, object Tag)
        {
            double viewFactor = 1.0;
            if (Tag is double)
            {
                viewFactor = (double)Tag;
            }
            DorderixCover.substitute.StrokeThickness = 1.0 / ((((ScaleTransform)sender).ScaleX) * viewFactor);
        }

        /// <summary>
        /// onePixel is one screen pixel expressed in control units. Borders, text and arrows are scaled
        /// by it so they look the same at any zoom.
        /// </summary>
        public void OnScaleChange(object sender, object Tag)
        {
            double viewFactor = 1.0;
            if (Tag is double)
            {
                viewFactor = (double)Tag;
            }
            // Example: ScaleX 2 with Tag 1.5 gives onePixel 1/3, so a text size of 12 becomes 4
            // control units, which the zoom renders as 12 screen pixels.
            double onePixel = 1.0 / ((((ScaleTransform)sender).ScaleX) * viewFactor);
            this.subText.FontSize = this.textSize * onePixel;
            this.subText.Margin = new System.Windows.Thickness(this.textThick.Left * onePixel, this.textThick.Top * onePixel, 0.0, 0.0);
            this.bottomText.FontSize = this.textSize * onePixel;
            this.bd.BorderThickness = new System.Windows.Thickness(onePixel);
            // A negative margin equal to the border width pushes the border outward, so it does
            // not cover the content.
            this.bd.Margin = new System.Windows.Thickness(-onePixel);
            // Corner handles use the unclamped view factor; the side bands further down use a
            // clamped one.
            double bandSize = this.recWidth / (((((ScaleTransform)sender).ScaleX) * viewFactor));
            double halfBand = bandSize / 2.0;
            this.top_left.view.Margin = new System.Windows.Thickness(0.0, 0.0, -halfBand, -halfBand);
            this.top_right.view.Margin = new System.Windows.Thickness(-halfBand, 0.0, 0.0, -halfBand);
            this.bottom_left.view.Margin = new System.Windows.Thickness(0.0, -halfBand, -halfBand, 0.0);
            this.bottom_right.view.Margin = new System.Windows.Thickness(-halfBand, -halfBand, 0.0, 0.0);
            this.TarrowView0.StrokeThickness = onePixel * 2.0;
            // arrowView0 and arrowView1 are twice as wide as they are tall, and arrowView2 and
            // arrowView3 twice as tall as they are wide. All four are sized from arrowWidth in
            // screen pixels.
            this.arrowView0.Height = this.arrowWidth / (((((ScaleTransform)sender).ScaleX) * viewFactor));
            this.arrowView0.Width = this.arrowView0.Height * 2.0;
            this.TarrowView2.StrokeThickness = onePixel * 2.0;
            this.arrowView2.Width = this.arrowWidth / (((((ScaleTransform)sender).ScaleX) * viewFactor));
            this.arrowView2.Height = this.arrowView2.Width * 2.0;
            this.TarrowView3.StrokeThickness = onePixel * 2.0;
            this.arrowView3.Width = this.arrowWidth / (((((ScaleTransform)sender).ScaleX) * viewFactor));
            this.arrowView3.Height = this.arrowView3.Width * 2.0;
            this.TarrowView1.StrokeThickness = onePixel * 2.0;
            this.arrowView1.Height = this.arrowWidth / (((((ScaleTransform)sender).ScaleX) * viewFactor));
            this.arrowView1.Width = this.arrowView1.Height * 2.0;
            // From here on the view factor is at least 1, so the side bands never get wider than
            // recWidth / ScaleX. Example: recWidth 8, ScaleX 2 and Tag 0.5 give corners 8 / 1 = 8
            // and sides 8 / 2 = 4.
            if (viewFactor < 1.0)
            {
                viewFactor = 1.0;
            }
            bandSize = this.recWidth / (((((ScaleTransform)sender).ScaleX) * viewFactor));
            halfBand = bandSize / 2.0;
            this.left.view.Width = bandSize;
            // Each side band is inset by half a band at both ends and gets a negative margin of
            // half a band toward the content.
            this.left.view.Margin = new System.Windows.Thickness(0.0, halfBand, -halfBand, halfBand);
            this.top.view.Height = bandSize;
            this.top.view.Margin = new System.Windows.Thickness(halfBand, 0.0, halfBand, -halfBand);
            this.right.view.Width = bandSize;
            this.right.view.Margin = new System.Windows.Thickness(-halfBand, halfBand, 0.0, halfBand);
            this.bottom.view.Height = bandSize;
            this.bottom.view.Margin = new System.Windows.Thickness(halfBand, -halfBand, halfBand, 0.0);
        }

        /// <summary>
        /// Reads tlt.Angle directly. The setter ignores values outside [-180, 180] without error.
        /// Because it writes tlt rather than TAngle, it neither updates TAngle nor sets
        /// IsParamChanged.
        /// </summary>
        public double Angle
        {
            get
            {
                return this.tlt.Angle;
            }
            set
            {
                if ((value >= -180.0) && (value <= 180.0))
                {
                    this.tlt.CenterX = this.Width / 2.0;
                    this.tlt.CenterY = this.Height / 2.0;
                    this.tlt.Angle = value;
                }
            }
        }

        /// <summary>
        /// Shows the move, corner and angle handles on hover, while the four side bands stay
        /// transparent. WPF still hit-tests elements at opacity 0, so the bands remain usable for
        /// resizing.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            foreach (System.Windows.Controls.Control control in this.childControlList)
            {
                if ((control != this.left) && (control != this.top) && (control != this.right) && (control != this.bottom))
                {
                    control.Opacity = 1.0;
                }
            }
        }

        /// <summary>
        /// Hides every handle, including the side bands.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            foreach (System.Windows.Controls.Control control in this.childControlList)
            {
                control.Opacity = 0.0;
            }
        }

        /// <summary>
        /// Starts a drag with rectangleArea as the pressed element. IsParamChanged is cleared here,
        /// so the mouse-up handler raises OnTheSizeChange only for changes made during this drag.
        /// Capturing the mouse keeps move and button-up events coming to this control after the
        /// pointer leaves it.
        /// </summary>
        public void Doth(FrameworkElement rectangleArea, MouseEventArgs e)
        {
            this.isDragging = true;
            this.curType = rectangleArea.Name;
            this.curControl = rectangleArea as IArea;
            this.oldHeight = this.Height;
            this.oldWeight = this.Width;
            this.IsParamChanged = false;
            this.CaptureMouse();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.parent == null)
            {
                DependencyObject ancestor = VisualTreeHelper.GetParent(this);
                // This walks up to the first Canvas that is not a DorderixDoubleCover. Such an
                // ancestor must exist.
                while (!((ancestor is System.Windows.Controls.Canvas) && !(ancestor is DorderixDoubleCover)))
                {
                    ancestor = VisualTreeHelper.GetParent(ancestor);
                }
                this.parent = ancestor as System.Windows.Controls.Canvas;
                // This subscription drives all dragging; Dispose removes it.
                this.parent.MouseMove += new MouseEventHandler(this.zparent_MouseMove);
            }
        }

        /// <summary>
        /// Gives each resize handle a double-arrow cursor rotated to match the control. Each
        /// handle's Tag caches the angle its cursor was built for, so the cursor is rebuilt only
        /// when the rotation changes, and the old cursor is disposed before it is replaced. Left
        /// and right use the angle itself, top and bottom add 90 degrees, top_left and bottom_right
        /// add 45, and top_right and bottom_left subtract 45.
        /// </summary>
        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            switch ((sender as FrameworkElement).Name)
            {
                case "top_left":
                    if ((this.top_left.Tag == null) || ((double)this.top_left.Tag != this.tlt.Angle))
                    {
                        this.top_left.Tag = this.tlt.Angle;
                        // The (int) cast truncates the angle toward zero before the offset is
                        // added; for example, 30.7 gives 30 + 45 = 75 degrees.
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), (int)this.Angle + 0x2d);
                        if (this.top_left.Cursor != null)
                        {
                            this.top_left.Cursor.Dispose();
                        }
                        this.top_left.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "top":
                    if ((this.top.Tag == null) || ((double)this.top.Tag != this.tlt.Angle))
                    {
                        this.top.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), ((int)this.Angle) + 90);
                        if (this.top.Cursor != null)
                        {
                            this.top.Cursor.Dispose();
                        }
                        this.top.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "top_right":
                    if ((this.top_right.Tag == null) || ((double)this.top_right.Tag != this.tlt.Angle))
                    {
                        this.top_right.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), ((int)this.Angle) - 0x2d);
                        if (this.top_right.Cursor != null)
                        {
                            this.top_right.Cursor.Dispose();
                        }
                        this.top_right.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "left":
                    if ((this.left.Tag == null) || ((double)this.left.Tag != this.tlt.Angle))
                    {
                        this.left.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), (int)this.Angle);
                        if (this.left.Cursor != null)
                        {
                            this.left.Cursor.Dispose();
                        }
                        this.left.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "right":
                    if ((this.right.Tag == null) || ((double)this.right.Tag != this.tlt.Angle))
                    {
                        this.right.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), (int)this.Angle);
                        if (this.right.Cursor != null)
                        {
                            this.right.Cursor.Dispose();
                        }
                        this.right.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "bottom_left":
                    if ((this.bottom_left.Tag == null) || ((double)this.bottom_left.Tag != this.tlt.Angle))
                    {
                        this.bottom_left.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), ((int)this.Angle) - 0x2d);
                        if (this.bottom_left.Cursor != null)
                        {
                            this.bottom_left.Cursor.Dispose();
                        }
                        this.bottom_left.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "bottom":
                    if ((this.bottom.Tag == null) || ((double)this.bottom.Tag != this.tlt.Angle))
                    {
                        this.bottom.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), ((int)this.Angle) + 90);
                        if (this.bottom.Cursor != null)
                        {
                            this.bottom.Cursor.Dispose();
                        }
                        this.bottom.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;

                case "bottom_right":
                    if ((this.bottom_right.Tag == null) || ((double)this.bottom_right.Tag != this.tlt.Angle))
                    {
                        this.bottom_right.Tag = this.tlt.Angle;
                        Bitmap rotateImage = LanvoTo.ImageView.DorderixCover.GetRotateImage(LanvoTo.ImageView.DorderixCover.GetBiArrowImage(), ((int)this.Angle) + 0x2d);
                        if (this.bottom_right.Cursor != null)
                        {
                            this.bottom_right.Cursor.Dispose();
                        }
                        this.bottom_right.Cursor = BitmapCursor.CreateBmpCursor(rotateImage);
                    }
                    break;
            }
        }

        /// <summary>
        /// Core of the drag. The pointer is mapped into the control's unrotated frame, and the
        /// branch chosen by curType computes the new size, the angle and the accumulated centre
        /// shift. The results are written back through TWidth, THeight, TAngle and TOriginPoint,
        /// and the angle and origin deltas go to owner.SelectionService.
        /// </summary>
        private void zparent_MouseMove(object sender, MouseEventArgs e)
        {
            double offsetX = 0.0;
            double offsetY = 0.0;
            double newWidth = 0.0;
            double newHeight = 0.0;
            double angle = 0.0;
            double newLeft = 0.0;
            double newTop = 0.0;
            // The handler stays subscribed for the control's lifetime, so events outside a drag
            // are ignored here.
            if (this.isDragging)
            {
                System.Windows.Point position = e.GetPosition(this.parent);
                // canvasOrigin is the unrotated layout position; the render rotation in tlt does
                // not change Canvas.Left/Top.
                System.Windows.Point canvasOrigin = new System.Windows.Point((double)base.GetValue(System.Windows.Controls.Canvas.LeftProperty), (double)base.GetValue(System.Windows.Controls.Canvas.TopProperty));
                double sinAngle = System.Math.Sin(((this.tlt.Angle) * System.Math.PI) / 180.0);
                double cosAngle = System.Math.Cos(((this.tlt.Angle) * System.Math.PI) / 180.0);
                // hu applies in parent coordinates the same rotation that tlt applies about the
                // local centre, so its inverse turns the pointer into a point in the unrotated
                // layout box.
                this.hu.Angle = this.tlt.Angle;
                this.hu.CenterX = canvasOrigin.X + (this.Width / 2.0);
                this.hu.CenterY = canvasOrigin.Y + (this.Height / 2.0);
                position = this.hu.Inverse.Transform(position);
                newWidth = this.Width;
                newHeight = this.Height;
                angle = this.tlt.Angle;
                this.hu2.Angle = this.tlt.Angle;
                this.hu2.CenterX = 0.0;
                this.hu2.CenterY = 0.0;
                // Both accumulators restart at zero on every event. Each branch adds the
                // parent-space shift it needs.
                this.theTemp1 = 0.0;
                this.theTemp2 = 0.0;
                string handleType = this.curType;
                // Pressing the body or one of the named boxes moves the control. The offset is the
                // pointer minus the press point CurPoint, rotated into parent space.
                if ((handleType != null) && ((((handleType == "userControl") || (handleType == "box1")) || ((handleType == "box2") || (handleType == "box3"))) || (handleType == "box4")))
                {
                    offsetX = (position.X - canvasOrigin.X) - this.CurPoint.X;
                    offsetY = (position.Y - canvasOrigin.Y) - this.CurPoint.Y;
                    this.CPoint = this.hu2.Transform(new System.Windows.Point(offsetX, offsetY));
                    this.theTemp1 += this.CPoint.X;
                    this.theTemp2 += this.CPoint.Y;
                }
                // The move handle works like a body drag, corrected by half the size difference
                // between the handle and the control. The centre is then kept inside the parent,
                // and the size shrinks so the rotated content corners stay inside too.
                if ((handleType != null) && (handleType == "move"))
                {
                    offsetX = ((position.X - canvasOrigin.X) - this.curControl.CurPoint.X) + ((this.move.Width - this.Width) / 2.0);
                    offsetY = ((position.Y - canvasOrigin.Y) - this.curControl.CurPoint.Y) + ((this.move.Height - this.Height) / 2.0);
                    this.CPoint = this.hu2.Transform(new System.Windows.Point(offsetX, offsetY));
                    System.Windows.Point newCenter = new System.Windows.Point(0.0, 0.0);
                    // Only half of CPoint is applied to the position, so newCenter is the centre the
                    // control would move to.
                    newCenter.X = canvasOrigin.X + (this.CPoint.X / 2.0) + (this.Width / 2.0);
                    newCenter.Y = canvasOrigin.Y + (this.CPoint.Y / 2.0) + (this.Height / 2.0);
                    // Only half of CPoint moves the centre, so an overshoot is added twice.
                    // Example: canvasOrigin.X -20, Width 30 and CPoint.X -20 give a centre at -15;
                    // the overshoot of 15 makes CPoint.X 10, and the centre lands exactly on 0.
                    double overshoot = 0.0;
                    if (newCenter.X < 0.0)
                    {
                        overshoot = 0.0 - newCenter.X;
                        this.CPoint.X = this.CPoint.X + (overshoot * 2.0);
                    }
                    if (newCenter.X > this.parent.ActualWidth)
                    {
                        overshoot = this.parent.ActualWidth - newCenter.X;
                        this.CPoint.X = this.CPoint.X + (overshoot * 2.0);
                    }
                    if (newCenter.Y < 0.0)
                    {
                        overshoot = 0.0 - newCenter.Y;
                        this.CPoint.Y = this.CPoint.Y + (overshoot * 2.0);
                    }
                    if (newCenter.Y > this.parent.ActualHeight)
                    {
                        overshoot = this.parent.ActualHeight - newCenter.Y;
                        this.CPoint.Y = this.CPoint.Y + (overshoot * 2.0);
                    }
                    this.hu.CenterX = (canvasOrigin.X + (this.CPoint.X / 2.0)) + (this.Width / 2.0);
                    this.hu.CenterY = (canvasOrigin.Y + (this.CPoint.Y / 2.0)) + (this.Height / 2.0);
                    newLeft = canvasOrigin.X + (this.CPoint.X / 2.0);
                    newTop = canvasOrigin.Y + (this.CPoint.Y / 2.0);
                    // Each of the four content corners, inset by recWidth, is rotated about the
                    // new centre. Every corner outside the parent adds to the width and height
                    // excess through JudgeBorderM.
                    double defHMax = 0.0;
                    double defWMax = 0.0;
                    System.Windows.Point newframePoint = new System.Windows.Point(newLeft + this.recWidth, newTop + this.recWidth);
                    newframePoint = this.hu.Transform(newframePoint);
                    if (!this.JudgeBorderByPoint(newframePoint))
                    {
                        this.JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                    }
                    newframePoint = new System.Windows.Point((newLeft + this.Width) - this.recWidth, newTop + this.recWidth);
                    newframePoint = this.hu.Transform(newframePoint);
                    if (!this.JudgeBorderByPoint(newframePoint))
                    {
                        this.JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                    }
                    newframePoint = new System.Windows.Point(newLeft + this.recWidth, (newTop + this.Height) - this.recWidth);
                    newframePoint = this.hu.Transform(newframePoint);
                    if (!this.JudgeBorderByPoint(newframePoint))
                    {
                        this.JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                    }
                    newframePoint = new System.Windows.Point((newLeft + this.Width) - this.recWidth, (newTop + this.Height) - this.recWidth);
                    newframePoint = this.hu.Transform(newframePoint);
                    if (!this.JudgeBorderByPoint(newframePoint))
                    {
                        this.JudgeBorderM(newframePoint, ref defHMax, ref defWMax);
                    }
                    // The excess is removed on both sides, hence the factor of two. The floor of 2
                    // * recWidth means an empty content area.
                    newHeight = ((this.Height - (defHMax * 2.0)) < (this.recWidth * 2.0)) ? (this.recWidth * 2.0) : (this.Height - (defHMax * 2.0));
                    newWidth = ((this.Width - (defWMax * 2.0)) < (this.recWidth * 2.0)) ? (this.recWidth * 2.0) : (this.Width - (defWMax * 2.0));
                    this.theTemp1 += this.CPoint.X;
                    this.theTemp2 += this.CPoint.Y;
                }
                // Corner handles combine two edge helpers, and their shifts add up in theTemp1 and
                // theTemp2.
                if ((handleType != null) && (handleType == "top_left"))
                {
                    this.InitTop(position, canvasOrigin, ref offsetY, ref newHeight, 0.5);
                    this.InitLeft(position, canvasOrigin, ref offsetX, ref newWidth, 0.5);
                }
                if ((handleType != null) && (handleType == "top"))
                {
                    this.InitTop(position, canvasOrigin, ref offsetY, ref newHeight, 1.0);
                }
                if ((handleType != null) && (handleType == "top_right"))
                {
                    this.InitTop(position, canvasOrigin, ref offsetY, ref newHeight, 0.5);
                    this.InitRight(position, canvasOrigin, ref offsetX, ref newWidth, 0.5);
                }
                if ((handleType != null) && (handleType == "left"))
                {
                    this.InitLeft(position, canvasOrigin, ref offsetX, ref newWidth, 1.0);
                }
                if ((handleType != null) && (handleType == "right"))
                {
                    this.InitRight(position, canvasOrigin, ref offsetX, ref newWidth, 1.0);
                }
                if ((handleType != null) && (handleType == "bottom_left"))
                {
                    this.InitBottom(position, canvasOrigin, ref offsetY, ref newHeight, 0.5);
                    this.InitLeft(position, canvasOrigin, ref offsetX, ref newWidth, 0.5);
                }
                if ((handleType != null) && (handleType == "bottom"))
                {
                    this.InitBottom(position, canvasOrigin, ref offsetY, ref newHeight, 1.0);
                }
                if ((handleType != null) && (handleType == "bottom_right"))
                {
                    this.InitBottom(position, canvasOrigin, ref offsetY, ref newHeight, 0.5);
                    this.InitRight(position, canvasOrigin, ref offsetX, ref newWidth, 0.5);
                }
                // For the angle handle, the angle is measured from the control centre to the
                // handle centre in parent space, plus 90 degrees, so a handle straight above the
                // centre gives 0.
                if ((handleType != null) && (handleType == "angle"))
                {
                    this.CPoint = new System.Windows.Point(canvasOrigin.X + (this.Width / 2.0), canvasOrigin.Y + (this.Height / 2.0));
                    System.Windows.Point handleCenter = new System.Windows.Point((position.X - this.curControl.CurPoint.X) + (this.angleWidth / 2.0), (position.Y - this.curControl.CurPoint.Y) + (this.angleHeight / 2.0));
                    handleCenter = this.hu.Transform(handleCenter);
                    // Example: a handle straight right of the centre gives atan2 0, so 90 degrees.
                    // A handle below-left, at (-1, 1), gives 135 + 90 = 225, which wraps to -135.
                    double radians = System.Math.Atan2(handleCenter.Y - this.CPoint.Y, handleCenter.X - this.CPoint.X);
                    angle = ((radians * 180.0) / System.Math.PI) + 90.0;
                    if (angle > 180.0)
                    {
                        angle -= 360.0;
                    }
                    if (angle < -180.0)
                    {
                        angle += 360.0;
                    }
                }
                // These are the values before the update; the deltas sent to the selection service
                // are measured from them.
                double tAngle = this.TAngle;
                System.Windows.Point tOriginPoint = this.TOriginPoint;
                // The new layout corner puts the centre at the old centre plus half the
                // accumulated shift: newLeft + newWidth / 2 = canvasOrigin.X + (Width + theTemp1)
                // / 2. Example: with the right handle at 90 degrees dragged by 10 and Width 66,
                // hu2 turns (10, 0) into (0, 10). That gives newLeft = canvasOrigin.X - 5 and
                // newTop = canvasOrigin.Y + 5, so the opposite edge stays fixed on screen.
                newLeft = canvasOrigin.X + ((this.Width + this.theTemp1) - newWidth) / 2.0;
                newTop = canvasOrigin.Y + ((this.Height + this.theTemp2) - newHeight) / 2.0;
                // Only changed sizes are written back, converted to image units as the inverse of
                // OnChangeWidth. Each write fires the callback that resizes the control and sets
                // IsParamChanged.
                if (newWidth != this.Width)
                {
                    this.TWidth = (newWidth - (this.recWidth * 2.0)) / this.owner.Radio;
                }
                if (newHeight != this.Height)
                {
                    this.THeight = (newHeight - (this.recWidth * 2.0)) / this.owner.Radio;
                }
                if (angle != this.tlt.Angle)
                {
                    this.TAngle = angle;
                }
                if ((newLeft != ((double)base.GetValue(System.Windows.Controls.Canvas.LeftProperty))) || (newTop != ((double)base.GetValue(System.Windows.Controls.Canvas.TopProperty))))
                {
                    // This converts the new canvas corner back to image coordinates. It is the
                    // exact inverse of OnChangOriginPoint, so setting TOriginPoint lands the
                    // control on (newLeft, newTop).
                    this.TOriginPoint = new System.Windows.Point(((newLeft + this.recWidth) / this.owner.Radio) - 0.5, ((newTop + this.recWidth) / this.owner.Radio) - 0.5);
                }
                // Re-centring after a possible resize keeps the rotation about the middle of the
                // new size.
                this.tlt.CenterX = this.Width / 2.0;
                this.tlt.CenterY = this.Height / 2.0;
                double angleDelta = this.TAngle - tAngle;
                double originDeltaX = this.TOriginPoint.X - tOriginPoint.X;
                double originDeltaY = this.TOriginPoint.Y - tOriginPoint.Y;
                // Deltas rather than absolute values are passed on, together with this control's
                // DataContext.
                this.owner.SelectionService.ChangeSelectedCoverRoiAngle(angleDelta, this.DataContext);
                this.owner.SelectionService.ChangeSelectedCoverRoiPosition(originDeltaX, originDeltaY, this.DataContext);
            }
        }

        /// <summary>
        /// Raises OnTheSizeChange with the DataContext. The mouse-up handler calls it only when a
        /// property callback set IsParamChanged during the drag.
        /// </summary>
        public void DoCallBack()
        {
            if (this.OnTheSizeChange != null)
            {
                this.OnTheSizeChange(this.DataContext);
            }
        }

        /// <summary>
        /// True when the point lies in the half-open box [0, ActualWidth) x [0, ActualHeight) of
        /// the parent canvas. A point exactly on the right or bottom edge counts as outside.
        /// </summary>
        private bool JudgeBorderByPoint(System.Windows.Point newframePoint)
        {
            return !(((newframePoint.X < 0.0) || (newframePoint.X >= this.parent.ActualWidth)) || ((newframePoint.Y < 0.0) || (newframePoint.Y >= this.parent.ActualHeight)));
        }

        /// <summary>
        /// The right edge follows the pointer. temp is the growth in width, measured in the
        /// unrotated frame as the pointer x minus the press offset in the handle, plus recWidth,
        /// minus the current width. The new width is floored at 2 * recWidth. The rotated growth is
        /// added to the centre shift, so when the width is not floored the left edge stays put.
        /// </summary>
        private void InitRight(System.Windows.Point point, System.Windows.Point framePoint, ref double temp, ref double tempWidth, double component)
        {
            temp = ((point.X - framePoint.X) - this.curControl.CurPoint.X) + this.recWidth - this.Width;
            tempWidth = ((temp + this.Width) < (this.recWidth * 2.0)) ? (this.recWidth * 2.0) : (temp + this.Width);
            this.CPoint = this.hu2.Transform(new System.Windows.Point(temp, 0.0));
            this.theTemp1 += this.CPoint.X;
            this.theTemp2 += this.CPoint.Y;
        }

        /// <summary>
        /// Same as InitRight on the vertical axis: the bottom edge follows the pointer and the top
        /// edge stays put.
        /// </summary>
        private void InitBottom(System.Windows.Point point, System.Windows.Point framePoint, ref double temp, ref double tempHeight, double component)
        {
            temp = ((point.Y - framePoint.Y) - this.curControl.CurPoint.Y) + this.recWidth - this.Height;
            tempHeight = ((temp + this.Height) < (this.recWidth * 2.0)) ? (this.recWidth * 2.0) : (temp + this.Height);
            this.CPoint = this.hu2.Transform(new System.Windows.Point(0.0, temp));
            this.theTemp1 += this.CPoint.X;
            this.theTemp2 += this.CPoint.Y;
        }

        /// <summary>
        /// The left edge follows the pointer. temp is how far the pointer, less its press offset,
        /// lies from the layout left, and the width shrinks by that amount. Example at angle 0:
        /// temp 6 with Width 66 gives width 60 and newLeft = canvasOrigin.X + (66 + 6 - 60) / 2,
        /// which is 6 to the right, so the right edge stays fixed.
        /// </summary>
        private void InitLeft(System.Windows.Point point, System.Windows.Point framePoint, ref double temp, ref double tempWidth, double component)
        {
            temp = (point.X - framePoint.X) - this.curControl.CurPoint.X;
            tempWidth = (this.Width - temp) < (this.recWidth * 2.0) ? (this.recWidth * 2.0) : (this.Width - temp);
            this.CPoint = this.hu2.Transform(new System.Windows.Point(temp, 0.0));
            this.theTemp1 += this.CPoint.X;
            this.theTemp2 += this.CPoint.Y;
        }

        /// <summary>
        /// Same as InitLeft on the vertical axis: the top edge follows the pointer and the bottom
        /// edge stays put.
        /// </summary>
        private void InitTop(System.Windows.Point point, System.Windows.Point framePoint, ref double temp, ref double tempHeight, double component)
        {
            temp = (point.Y - framePoint.Y) - this.curControl.CurPoint.Y;
            tempHeight = (this.Height - temp) < (this.recWidth * 2.0) ? (this.recWidth * 2.0) : (this.Height - temp);
            this.CPoint = this.hu2.Transform(new System.Windows.Point(0.0, temp));
            this.theTemp1 += this.CPoint.X;
            this.theTemp2 += this.CPoint.Y;
        }

        /// <summary>
        /// For a rotated content corner outside the parent, splits the overshoot onto the control's
        /// own axes using the sine and cosine of tlt.Angle. The largest height and width excess
        /// seen so far is kept in defHMax and defWMax. Example at angle 0: a corner at x = -6 gives
        /// a width excess of 6 and no height excess, so the caller cuts the width by 12, moving
        /// each side in by 6.
        /// </summary>
        private void JudgeBorderM(System.Windows.Point newframePoint, ref double defHMax, ref double defWMax)
        {
            double sinAngle = System.Math.Sin(((this.tlt.Angle) * System.Math.PI) / 180.0);
            double cosAngle = System.Math.Cos(((this.tlt.Angle) * System.Math.PI) / 180.0);
            double heightExcess = 0.0;
            double widthExcess = 0.0;
            if (newframePoint.X < 0.0)
            {
                heightExcess = System.Math.Abs((double)(newframePoint.X * sinAngle));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)(newframePoint.X * cosAngle));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
            if (newframePoint.X > this.parent.ActualWidth)
            {
                heightExcess = System.Math.Abs((double)((this.parent.ActualWidth - newframePoint.X) * sinAngle));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)((this.parent.ActualWidth - newframePoint.X) * cosAngle));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
            if (newframePoint.Y < 0.0)
            {
                heightExcess = System.Math.Abs((double)(newframePoint.Y * cosAngle));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)(newframePoint.Y * sinAngle));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
            if (newframePoint.Y > this.parent.ActualHeight)
            {
                heightExcess = System.Math.Abs((double)((this.parent.ActualHeight - newframePoint.Y) * cosAngle));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)((this.parent.ActualHeight - newframePoint.Y) * sinAngle));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
        }

        /// <summary>
        /// Like JudgeBorderM, but the excess is a fraction of half the content size at drag start.
        /// The fraction is the overshoot divided by the distance from CPoint to the point along
        /// that axis. Example: x = -5 with CPoint.X 45 gives 5 / 50 = 0.1, so the height excess is
        /// 0.1 * (oldHeight - 2 * recWidth) / 2.
        /// </summary>
        private void JudgeBorderAngle(System.Windows.Point newframePoint, ref double defHMax, ref double defWMax)
        {
            double sinAngle = System.Math.Sin(((this.tlt.Angle) * System.Math.PI) / 180.0);
            double cosAngle = System.Math.Cos(((this.tlt.Angle) * System.Math.PI) / 180.0);
            double heightExcess = 0.0;
            double widthExcess = 0.0;
            if (newframePoint.X < 0.0)
            {
                heightExcess = System.Math.Abs((double)((-newframePoint.X * (this.oldHeight - (this.recWidth * 2.0))) / (2.0 * (-newframePoint.X + this.CPoint.X))));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)((-newframePoint.X * (this.oldWeight - (this.recWidth * 2.0))) / (2.0 * (-newframePoint.X + this.CPoint.X))));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
            if (newframePoint.X > this.parent.ActualWidth)
            {
                heightExcess = System.Math.Abs((double)(((newframePoint.X - this.parent.ActualWidth) * (this.oldHeight - (this.recWidth * 2.0))) / (2.0 * ((newframePoint.X - this.parent.ActualWidth) + (this.parent.ActualWidth - this.CPoint.X)))));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)(((newframePoint.X - this.parent.ActualWidth) * (this.oldWeight - (this.recWidth * 2.0))) / (2.0 * ((newframePoint.X - this.parent.ActualWidth) + (this.parent.ActualWidth - this.CPoint.X)))));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
            if (newframePoint.Y < 0.0)
            {
                heightExcess = System.Math.Abs((double)((-newframePoint.Y * (this.oldHeight - (this.recWidth * 2.0))) / (2.0 * (-newframePoint.Y + this.CPoint.Y))));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)((-newframePoint.Y * (this.oldWeight - (this.recWidth * 2.0))) / (2.0 * (-newframePoint.Y + this.CPoint.Y))));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
            if (newframePoint.Y > this.parent.ActualHeight)
            {
                heightExcess = System.Math.Abs((double)(((newframePoint.Y - this.parent.ActualHeight) * (this.oldHeight - (this.recWidth * 2.0))) / (2.0 * ((newframePoint.Y - this.parent.ActualHeight) + (this.parent.ActualHeight - this.CPoint.Y)))));
                if (heightExcess > defHMax)
                {
                    defHMax = heightExcess;
                }
                widthExcess = System.Math.Abs((double)(((newframePoint.Y - this.parent.ActualHeight) * (this.oldWeight - (this.recWidth * 2.0))) / (2.0 * ((newframePoint.Y - this.parent.ActualHeight) + (this.parent.ActualHeight - this.CPoint.Y)))));
                if (widthExcess > defWMax)
                {
                    defWMax = widthExcess;
                }
            }
        }

        /// <summary>
        /// Rotates the point with hu. For each parent side the point crosses, it divides the signed
        /// overshoot by the sine or cosine that dir selects, then updates the running maximum and
        /// minimum. Left and Right negate both overshoots and divide x by cos and y by sin; Top and
        /// Bottom keep the sign of x, negate y and swap the divisors. Any other dir keeps both
        /// signs positive and both divisors at 1.
        /// </summary>
        private void JudgeBorder(System.Windows.Point newframePoint, ref double defMax, ref double defMin, string dir)
        {
            double sinAngle = System.Math.Sin(((this.tlt.Angle) * System.Math.PI) / 180.0);
            double cosAngle = System.Math.Cos(((this.tlt.Angle) * System.Math.PI) / 180.0);
            int signX = 1;
            int signY = 1;
            double divisorX = 1.0;
            double divisorY = 1.0;
            string direction = dir;
            switch (direction)
            {
                case "Right":
                case "Left":
                    signX = -1;
                    signY = -1;
                    divisorX = cosAngle;
                    divisorY = sinAngle;
                    break;

                case "Bottom":
                case "Top":
                    signX = 1;
                    signY = -1;
                    divisorX = sinAngle;
                    divisorY = cosAngle;
                    break;
            }
            newframePoint = this.hu.Transform(newframePoint);
            if (!(((newframePoint.X >= 0.0) && (newframePoint.X < this.parent.ActualWidth)) && ((newframePoint.Y >= 0.0) && (newframePoint.Y < this.parent.ActualHeight))))
            {
                double projected = 0.0;
                if (newframePoint.X < 0.0)
                {
                    projected = (signX * newframePoint.X) / divisorX;
                    // The quotient is discarded when the divisor is within 0.0001 of zero, where
                    // it would grow without bound.
                    if (System.Math.Abs(divisorX) > 0.0001)
                    {
                        if (projected > defMax)
                        {
                            defMax = projected;
                        }
                        if (projected < defMin)
                        {
                            defMin = projected;
                        }
                    }
                }
                if (newframePoint.X >= this.parent.ActualWidth)
                {
                    projected = (signX * (newframePoint.X - this.parent.ActualWidth)) / divisorX;
                    if (System.Math.Abs(divisorX) > 0.0001)
                    {
                        if (projected > defMax)
                        {
                            defMax = projected;
                        }
                        if (projected < defMin)
                        {
                            defMin = projected;
                        }
                    }
                }
                if (newframePoint.Y < 0.0)
                {
                    projected = (signY * newframePoint.Y) / divisorY;
                    if (System.Math.Abs(divisorY) > 0.0001)
                    {
                        if (projected > defMax)
                        {
                            defMax = projected;
                        }
                        if (projected < defMin)
                        {
                            defMin = projected;
                        }
                    }
                }
                if (newframePoint.Y >= this.parent.ActualHeight)
                {
                    projected = (signY * (newframePoint.Y - this.parent.ActualHeight)) / divisorY;
                    if (System.Math.Abs(divisorY) > 0.0001)
                    {
                        if (projected > defMax)
                        {
                            defMax = projected;
                        }
                        if (projected < defMin)
                        {
                            defMin = projected;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Press position in mainGrid when the body is pressed; the body-drag branch measures
        /// movement from it.
        /// </summary>
        public System.Windows.Point CurPoint { get; set; }

        /// <summary>
        /// DoDragROI gets the first chance to handle the press. Otherwise this region is selected
        /// through the container's or view's selection service and takes focus. Unless a drag is
        /// already running, a body drag then starts from the press point.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

			if (DoDragROI(e)) { return; }
			if ((this.ownerCanvas != null) && (this.ownerCanvas is ROIContainer))
            {
                (this.ownerCanvas as ROIContainer).SelectionService.RoiSelected(this.DataContext);
            }
            else
            {
                this.owner.SelectionService.RoiSelected(this.DataContext);
            }
            base.Focus();
            if (!this.isDragging)
            {
                this.CurPoint = e.GetPosition(this.mainGrid);
                this.Doth(this, e);
                this.owner.DoRoiClick(this, e);
            }

		}

		/// <summary>
		/// Ends the drag. It clears the pressed state of the handle, raises the size callback only
		/// if a property changed, and releases the capture taken in Doth.
		/// </summary>
		private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isDragging)
            {
                this.isDragging = false;
                if (this.curControl != null)
                {
                    this.curControl.IsPressed = false;
                }
                if (this.IsParamChanged)
                {
                    this.DoCallBack();
                }
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// During a drag, each wheel notch of 120 turns the region by 0.5 degree, wrapping into
        /// [-180, 180]. Delta is rounded to whole notches away from zero, so 60 counts as one notch
        /// and 40 as none. Example: TAngle 179.8 plus 0.5 gives 180.3, which is stored as -179.7.
        /// </summary>
        private void userControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.isDragging)
            {
                double angleStep = System.Math.Round((double)(((double)e.Delta) / 120.0), MidpointRounding.AwayFromZero) * 0.5;
                double newAngle = this.TAngle + angleStep;
                if (newAngle < -180.0)
                {
                    this.TAngle = 360.0 + newAngle;
                }
                else if (newAngle > 180.0)
                {
                    this.TAngle = newAngle - 360.0;
                }
                else
                {
                    this.TAngle = newAngle;
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Signature of OnTheSizeChange; DoCallBack passes the control's DataContext as the
        /// argument.
        /// </summary>
        public delegate void SizeChange(object Param);
    }
}
