/*
 * Handles the image view's mouse input, zoom feedback, pixel readout, image saving and region
 * clipboard commands. Left press, move and release either pan the viewbox across mapcanvas or,
 * while a region type is armed in PrepareRoiType, hand the events to the OnDrawRoi_* handlers and
 * start that type's substitute shape. Every ROIContainer in VGrid sees each press, move and
 * release first. Changes to the sfr scale feed a two-entry history that sets EnableZoomIn and
 * EnableZoomOut, and ResizeByScale divides line widths and marker sizes by the total scale so they
 * keep one on-screen size. Pointer positions are turned into image pixel indices and reported
 * through OnPixelChange or read from the image buffer.
 */
namespace LanvoTo.ImageView
{
    using Apps.Interface;
    using Apps.Data;
    using Apps.Data.Common;
    using Apps.Localization;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using System.IO;
    using VM.Controls;
    using Mvvm.Commands;
    using DelegateCommand = Mvvm.Commands.DelegateCommand;
    using VM.Utility;
    using VMControls.RenderInterface;
	using System.Windows.Automation.Peers;
	using System.ComponentModel;
    
    
	public delegate void SubstituteDrawRoi(IRoi r);
    public delegate void DorderixImageViewResizeHandle(double width, double height);
    public delegate void PixelChange(int X, int Y);
    public partial class DorderixImageView : UserControl, INotifyPropertyChanged, IRoiOwner
	{
        /// <summary>
        /// Raised with literal property names by the zoom flag setters, alongside the calls to
        /// NotifyPropertyChanged elsewhere in the class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by sfr_Changed to whether ScaleX is above MinScale, so it is true while the view can
        /// still shrink.
        /// </summary>
        public bool EnableZoomIn 
        {
         get
         {
             return _enableZoomIn;
         }
         set
         {
             // Repeated assignments of the same value raise no PropertyChanged, because
             // sfr_Changed writes the flag on every effective scale change.
             if (value == _enableZoomIn) return;
             _enableZoomIn = value;

             PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableZoomIn"));
         }
        }

        /// <summary>
        /// Cleared by sfr_Changed once a growing scale makes one image pixel span more than 200
        /// units on screen, and set again on any other effective change.
        /// </summary>
        public bool EnableZoomOut
        {
            get
            {
                return _enableZoomOut;
            }
            set
            {
                if (value == _enableZoomOut) return;
                _enableZoomOut = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableZoomOut"));
            }
        }


        public Visibility ElementsVisibility
        {
            get { return (Visibility)GetValue(ElementsVisibilityProperty); }
            set { SetValue(ElementsVisibilityProperty, value); }
        }

        /// <summary>
        /// A right release is forwarded only while a region type is armed; in plain view mode this
        /// handler does nothing with it.
        /// </summary>
        private void sImage_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PrepareRoiType != RoiUIType.Default)
            {
                if (OnDrawRoi_RightMouseUpChange != null)
                    OnDrawRoi_RightMouseUpChange(sender, e);
            }
        }

        /// <summary>
        /// Each ROIContainer gets the release before the view decides between finishing a draw step
        /// and ending a pan.
        /// </summary>
        private void mouseLBUp(object sender, MouseButtonEventArgs e)
        {
			foreach (var item in VGrid.Children.OfType<ROIContainer>())
			{
				item.mouseLBUp(sender,e);
			}
			if (PrepareRoiType != RoiUIType.Default)
            {
                if (OnDrawRoi_MouseUpChange != null)
                    OnDrawRoi_MouseUpChange(sender, e);
            }
            else
            {
                // Clearing isDragging stops viewbox_MouseMove from panning. The capture is
                // released only in this branch, so in draw mode the capture taken by mouseLBDown
                // stays in place here.
                if (isDragging)
                {
                    isDragging = false;
                }
                (sender as FrameworkElement).ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// True from the press that starts a substitute shape until CancelRoiDraw. While it is
        /// true, later presses reach OnDrawRoi_MouseDownChange but start no new shape.
        /// </summary>
        public bool IsDrawRoi
        {
            get { return _IsDrawRoi; }
            set
            {
                _IsDrawRoi = value;
            }
        }

        /// <summary>
        /// The steps run in a fixed order: clear a multi-selection, record the press point, mark a
        /// pan, re-raise the press on mView, hand it to each ROIContainer, and only then check for
        /// an armed region type.
        /// </summary>
        private void mouseLBDown(object sender, MouseButtonEventArgs e)
        {         
            // With multi-select on, every press clears the current selection before the containers
            // see it.
            if (IsSelectMulRoiEnable)
            {
                this.SelectionService.ClearSelection();
            }
            // mouseOffset is taken in mapcanvas coordinates, and viewbox_MouseMove subtracts it
            // from later pointer positions to get the pan distance.
            mouseOffset = e.GetPosition(mapcanvas);
            isDragging = true;
            // The same event args are re-raised on mView so that its own handlers also see this
            // press.
            mView.RaiseEvent(e);
            foreach (var item in VGrid.Children.OfType<ROIContainer>())
            {
                item.mouseLBDown(sender, e);
            }
            if (PrepareRoiType != RoiUIType.Default)
            {
                // In draw mode a press never pans, even if no new shape is started.
                isDragging = false;

                if (OnDrawRoi_MouseDownChange != null)
                    OnDrawRoi_MouseDownChange(sender, e);  
                
                // Only a press with no shape in progress starts one. When IsDrawRoi is already
                // true, the press falls through to the pan setup below, with isDragging already
                // false, and only captures the mouse.
                if (!IsDrawRoi)
                {
                    // Each case passes the press point in sImage layout coordinates, not image
                    // pixels, and only DorderixCover also receives mROIView. An armed type with no
                    // case still captures and returns, and IsDrawRoi stays false.
                    switch (PrepareRoiType)
                    {
                        case RoiUIType.DorderixCoverRoi:
                            IsDrawRoi = true;
                            DorderixCover.InitSubstitute(this, mROIView, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixCoverCircleRoi:
                            IsDrawRoi = true;
                            DorderixCoverCircle.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixCoverCircleRoi2:
                            IsDrawRoi = true;
                            DorderixCoverCircle2.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixPolygonRoi:
                            IsDrawRoi = true;
                            DorderixPolygon.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixPath:
                            IsDrawRoi = true;
                            DorderixPath.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixCircleArcRoi:
                            IsDrawRoi = true;
                            DorderixCircleArc.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixIndexPointRoi:
                            IsDrawRoi = true;
                            DorderixIndexPoint.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixPointRoi:
                            IsDrawRoi = true;
                            DorderixPoint.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixLineRoi:
                            IsDrawRoi = true;
                            DorderixLine.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixCircleMesRoi:
                            IsDrawRoi = true;
                            DorderixCircleMeasure.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixXY:
                            IsDrawRoi = true;
                            DorderixXY.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixLineCaliperRoi:
                            IsDrawRoi= true;
                            DorderixLineCaliper.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                        case RoiUIType.DorderixCircleCaliperRoi:
                            IsDrawRoi = true;
                            DorderixCircleCaliper.InitSubstitute(this, e.GetPosition(sImage));
                            break;
                    }
                    (sender as FrameworkElement).CaptureMouse();
                    // Returning here skips recording theTop and theLeft, since no pan follows a
                    // press that starts a shape.
                    return;
                }
            }
         
            // theTop and theLeft hold the viewbox position at the press, and each move adds the
            // pointer's travel to them. Example: viewbox at Left 10, Top 20, press at (100,100),
            // pointer now at (130,90) gives Left 130-100+10 = 40 and Top 90-100+20 = 10.
            theTop = (double)viewbox.GetValue(Canvas.TopProperty);
            theLeft = (double)viewbox.GetValue(Canvas.LeftProperty);
            (sender as FrameworkElement).CaptureMouse();

        }

        /// <summary>
        /// Clears IsDrawRoi so the next left press starts a new shape, after the armed type's
        /// DoFinishSubstitute.
        /// </summary>
        public void CancelRoiDraw()
        {
            // With no shape in progress this does nothing, so a second call finishes nothing
            // twice.
            if (IsDrawRoi)
            {
                // The finishing call is chosen by the PrepareRoiType armed now. If that differs
                // from the type that started the shape, that type's DoFinishSubstitute runs
                // instead, and IsDrawRoi is still cleared.
                switch (PrepareRoiType)
                {
                    case RoiUIType.DorderixCoverRoi:
                        DorderixCover.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixXY:
                        DorderixXY.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixCoverCircleRoi:
                        DorderixCoverCircle.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixPolygonRoi:
                        DorderixPolygon.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixPath:
                        DorderixPath.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixCircleArcRoi:
                        DorderixCircleArc.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixIndexPointRoi:
                        DorderixIndexPoint.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixPointRoi:
                        DorderixPoint.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixLineRoi:
                        DorderixLine.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixCircleMesRoi:
                        DorderixCircleMeasure.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixCoverCircleRoi2:
                        DorderixCoverCircle2.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixLineCaliperRoi:
                        DorderixLineCaliper.DoFinishSubstitute(); break;
                    case RoiUIType.DorderixCircleCaliperRoi:
                        DorderixCircleCaliper.DoFinishSubstitute(); break;
                }
                IsDrawRoi = false;
            }
        }



        /// <summary>
        /// A size change discards all zoom and pan. The scale returns to 1, the translations and
        /// offset go to 0, above is hidden, and the viewbox is sized to the new grid and placed at
        /// the canvas origin.
        /// </summary>
        private void mainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            sfr.ScaleX = 1.0;
            sfr.ScaleY = 1.0;
            tlt.X = 0;
            tlt.Y = 0;
            above.Opacity = 0;
            offset.X = 0;
            offset.Y = 0;
            var scalex = e.NewSize.Width;
            var scaley = e.NewSize.Height;
            viewbox.Width = scalex;
            viewbox.Height = scaley;
            viewbox.SetValue(Canvas.LeftProperty, 0.0);
            viewbox.SetValue(Canvas.TopProperty, 0.0);
            // lastysfr goes back to 1 so that sfr_Changed compares the next scale against the
            // reset value.
            lastysfr = 1;
            SetImageSource();
            // The point image and point layer are flagged for redraw because their positions
            // depend on the layout that just changed.
            needFlash = true;
            needFlashPoint = true;
            LockImageShow();
        }

        /// <summary>
        /// Moves the viewbox directly. theTop and theLeft are not touched, since they are only read
        /// again at the next left press.
        /// </summary>
        public void SetViewBoxPos(double leftX,double topY)
        {
            viewbox.SetValue(Canvas.TopProperty, topY);
            viewbox.SetValue(Canvas.LeftProperty, leftX);
        }

        /// <summary>
        /// Nothing runs without a displayed image. Otherwise the move goes to the containers, then
        /// to the draw handler or the pan, and the pixel readout below runs in every mode.
        /// </summary>
        private void viewbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (sImage.Source == null)
                return;

			foreach (var item in VGrid.Children.OfType<ROIContainer>())
			{
				item.viewbox_MouseMove(sender, e);
			}
			
            if (PrepareRoiType != RoiUIType.Default)
            {
                if (OnDrawRoi_MouseMoveChange != null)
                    OnDrawRoi_MouseMoveChange(sender, e);
            }
            else if (isDragging)
            {
                // The new viewbox position is the pointer's travel since the press, in mapcanvas
                // coordinates, added to the position recorded at the press.
                var temp = e.GetPosition(mapcanvas);

                viewbox.SetValue(Canvas.TopProperty, temp.Y - mouseOffset.Y + theTop);
                viewbox.SetValue(Canvas.LeftProperty,temp.X  - mouseOffset.X + theLeft);
                // The point image is cleared during a pan and rebuilt by CreatPointK once the
                // pointer pauses.
                pointsImage.Source = null;
                //点图局部刷新
                var mark = new object();
                WaitObj = mark;
                needFlash = true;
                Task.Run(()=>
                {
                    Thread.Sleep(30);
                    if (WaitObj.Equals(mark))
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            CreatPointK();

                        }));
                    }
                });
                // OnFreshExtendContent is raised on every pan step, with null event args.
                if (OnFreshExtendContent != null)
                {
                    OnFreshExtendContent(this, null);
                }
                // If the left button is already up, for example after a release this control did
                // not receive, the pan ends here and sImage releases its capture.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    isDragging = false;
                    sImage.ReleaseMouseCapture();
                }
            }

            //roi坐标
            var ratio = GetRatio();

            // Positions are in sImage layout units. Dividing by GetRatio() and flooring gives a
            // pixel index: with a ratio of 0.5, a position of (101.4, 40.0) becomes (202, 80).
            var tp = e.GetPosition(sImage); //图片内实际点，所以必须限制范围
            tp.X = Math.Floor(tp.X / ratio);
            tp.Y = Math.Floor(tp.Y / ratio);

            // Outside the image the tracked pixel becomes (-1,-1) without any notification.
            // Inside, CallChangePixel runs only when the pixel index actually changes, not on
            // every move.
            if(tp.X < 0 || tp.X >= ImageSourceWidth || tp.Y < 0  || tp.Y >= ImageSourceHeight)
            {
                curImageX = -1;
                curImageY = -1;
            }
            else if (curImageX != tp.X || curImageY != tp.Y)
            {
                curImageX = (int)tp.X;
                curImageY = (int)tp.Y;
                CallChangePixel(curImageX, curImageY);
            }
        }

        /// <summary>
        /// An OnPixelChange subscriber takes precedence. The view reads and shows the pixel itself
        /// only when there is none and IsDisplayPixelAuto is true.
        /// </summary>
        public void CallChangePixel(int X, int Y)
        {
            if (OnPixelChange != null)
                OnPixelChange(X, Y);
            else
            {
                if (IsDisplayPixelAuto)
                {
                    ChangePixel(X, Y);
                }
            }
        }

        /// <summary>
        /// The RGB values stay 0 when the format is neither Mono8 nor Mono24 or the index is out of
        /// range, and SetPixelInfo is still called with those zeros.
        /// </summary>
        private void ChangePixel(int X, int Y)
        {
            Int32 redValue = 0;
            Int32 greenValue = 0;
            Int32 blueValue = 0;

            //使用源数据计算
            if (IsSourceDataCompressed)
            {
                if (ImageDataSource != null && ImageDataSource.ImageBuffer != null)
                {
                    // Rows are taken to be width × BitsPerPixel / 8 bytes with no padding.
                    // Example: a 640-wide Mono8 buffer has a step of 640, so pixel (3,2) is at
                    // index 1283.
                    var width = ImageDataSource.Width;
                    var step = width * ImageDataSource.PixelFormat.BitsPerPixel / 8;

                    var index = 0;
                    if (ImageData.GetPixelFormatCode(ImageDataSource.PixelFormat) == MPixelFormat.PixelFormatMono8)
                    {
                        index = Y * step + X;

                        // Only the flat index is bounds-checked, so an X past the row width would
                        // read the next row. viewbox_MouseMove already keeps X and Y inside the
                        // image.
                        if (index >= 0 && index < ImageDataSource.ImageBuffer.Length)
                        {
                            var value = ImageDataSource.ImageBuffer[index];
                            redValue = value;
                            greenValue = value;
                            blueValue = value;
                        }
                    }
                    else if (ImageData.GetPixelFormatCode(ImageDataSource.PixelFormat) == MPixelFormat.PixelFormatMono24)
                    {
                        // Example: 640 wide at 24 bits gives a step of 1920, so pixel (3,2) starts
                        // at 2×1920 + 24×3/8 = 3849. The three bytes read are 3849 to 3851.
                        index = Y * step + ImageDataSource.PixelFormat.BitsPerPixel * X / 8;
                        if (index >= 0 && index + 2 < ImageDataSource.ImageBuffer.Length)
                        {
                            // The first byte goes to red and the next two to green and blue, in
                            // buffer order.
                            redValue = ImageDataSource.ImageBuffer[index];
                            greenValue = ImageDataSource.ImageBuffer[index + 1];
                            blueValue = ImageDataSource.ImageBuffer[index + 2];
                        }
                    }
                }
            }
            else if (Source != null)
            {
                //用显示源计算
                var bmp = Source as WriteableBitmap;
                // If the displayed source is not a WriteableBitmap, the method returns before
                // SetPixelInfo, so the previous readout stays on screen.
                if (bmp == null)
                    return;
                unsafe
                {
                    byte* pSrc = (byte*)bmp.BackBuffer.ToPointer();

                    // Here the row length is BackBufferStride, which includes any row padding, so
                    // the index math matches the bitmap's real layout and len covers all rows.
                    int width = bmp.BackBufferStride;

                    int index = 0;
                    int len = width * bmp.PixelHeight;
                    if (ImageData.GetPixelFormatCode(bmp.Format) == MPixelFormat.PixelFormatMono8)
                    {
                        index = Y * width + X;
                        if (index >= 0 && index < len)
                        {
                            var value = pSrc[index];
                            redValue = value;
                            greenValue = value;
                            blueValue = value;
                        }
                    }
                    else if (ImageData.GetPixelFormatCode(bmp.Format) == MPixelFormat.PixelFormatMono24)
                    {
                        // Same layout as the buffer branch, but using the back buffer's stride.
                        index = Y * width + bmp.Format.BitsPerPixel * X / 8;

                        if (index >= 0 && index + 2 < len)
                        {
                            redValue = pSrc[index];
                            greenValue = *(pSrc + index + 1);
                            blueValue = *(pSrc + index + 2);
                        }
                    }
                }
            }

            SetPixelInfo(X, Y, redValue, greenValue, blueValue);
        }

        /// <summary>
        /// Read only by CallChangePixel, and only when OnPixelChange has no subscriber.
        /// </summary>
        public bool IsDisplayPixelAuto
        {
            get { return _IsDisplayPixelAuto; }
            set
            {
                if (_IsDisplayPixelAuto != value)
                {
                    _IsDisplayPixelAuto = value;
                }
            }
        }


        /// <summary>
        /// Leaving the image resets the tracked pixel to (-1,-1) and tells any subscriber. Without
        /// a subscriber the automatic readout keeps its last value.
        /// </summary>
        private void sImage_MouseLeave(object sender, MouseEventArgs e)
        {
            curImageX = -1;
            curImageY = -1;

            if (OnPixelChange != null)
                OnPixelChange(curImageX, curImageY);
        }

        /// <summary>
        /// Acts only when ScaleY differs from lastysfr. The scales list then keeps the last two
        /// ScaleX values: it is trimmed to one entry and the new value is appended.
        /// </summary>
        private void sfr_Changed(object sender, EventArgs e)
        {
            // Any exception in this handler is swallowed, and the zoom flags keep their previous
            // values.
            try
            {
                if (sImage.Source != null)
                {
                    if (lastysfr != sfr.ScaleY)
                    {
                        lastysfr = sfr.ScaleY;
                        //通知一下变化
                        if (OnScaleChange != null)
                        {
                            OnScaleChange(sender, viewScal);
                        }

                        // Example: scales [1.0, 1.2] with a new scale of 1.5 becomes [1.2, 1.5].
                        while (scales.Count > 1)
                        {
                            scales.RemoveAt(0);
                        }

                        scales.Add(sfr.ScaleX);

                        SetImageSource();
                        ResizeByScale();

                        // A single entry means this is the first effective change, so the source
                        // and line widths are refreshed but the zoom flags are left alone.
                        if (scales.Count == 1)
                        {
                            return;
                        }

                        if (scales[0] == scales[1])
                        {
                            return;
                        }

                        EnableZoomIn = sfr.ScaleX > MinScale;

                        // i is the image's on-screen width: the viewbox width minus the sImage
                        // offset counted once for each side, times ScaleX. ri is screen units per
                        // image pixel. Example: width 800, offset 100, ScaleX 4 gives 2400, and a
                        // 10-pixel-wide image gives 240.
                        var position = sImage.TranslatePoint(new Point(0, 0), viewbox);
                        var i = (viewbox.ActualWidth - position.X * 2) * sfr.ScaleX;
                        var ri = i / ImageSourceWidth;

                        // Only a growing scale can switch zoom-out off. Shrinking past the 200
                        // threshold switches it back on at the next line.
                        if (ri > 200 && scales[1] > scales[0])
                        {
                            EnableZoomOut = false;
                            return;
                        }

                        EnableZoomOut = true;
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// This is the total factor from image layout units to screen: ScaleX 2 with viewScal 0.5
        /// gives 1.
        /// </summary>
        public double ScaleRate
        {
            get
            {
                return sfr.ScaleX * viewScal;
            }
        }

        /// <summary>
        /// Each base width is divided by ScaleRate so that lines and markers keep one on-screen
        /// size. At a ScaleRate of 4, a plain shape gets a StrokeThickness of 0.25.
        /// </summary>
        private void ResizeByScale()
        {
            NotifyPropertyChanged("ScaleRate");

            //重新计算线宽
            foreach (var shape in shapeList)
            {
                if (shape is Shape)
                    (shape as Shape).StrokeThickness = 1.0 / (sfr.ScaleX * viewScal);
            }

			//Roi隐藏线重新计算线宽
			foreach (var shape in shapeListE)
			{
				// A double in a shape's Tag multiplies its width: Tag 3 at a scale of 2 gives 1.5,
				// and shapes without such a Tag get 1 / scale.
				if (shape is Shape)
				{
					var root = shape as Shape;
					if (root.Tag is double)
					{
						double hidetemp = 1.0;
						hidetemp = (double)root.Tag;
						var scale = (sfr.ScaleX * viewScal);
						root.StrokeThickness = 1.0 * hidetemp / scale;
					}
					else
					{
						root.StrokeThickness = 1.0 / (sfr.ScaleX * viewScal);
					}
				}
			}

			//点列表大小
			var newpointWidth = PointWidthBase / (sfr.ScaleX * viewScal);
            // Every child of these groups must be a GeometryGroup, or the foreach cast throws.
            // Each cross is resized by the difference between the old pointWidth and the new
            // width.
            foreach (GeometryGroup gp in geometryGroup.Children)
            {
                ChangeLinePoint(newpointWidth, gp);
            }

            foreach (GeometryGroup gp in greenGeometryGroup.Children)
            {
                ChangeLinePoint(newpointWidth, gp);
            }

            foreach (GeometryGroup gp in yellowGeometryGroup.Children)
            {
                ChangeLinePoint(newpointWidth, gp);
            }

            foreach (GeometryGroup gp in redGeometryGroup.Children)
            {
                ChangeLinePoint(newpointWidth, gp);
            }

            // Point paths and the three colour paths use rate as their base width instead of 1.
            foreach (var gp in pointPath)
            {
                gp.StrokeThickness = 1.0 * rate / (sfr.ScaleX * viewScal);
            }
			foreach (var gp in pointPathE)
			{
				gp.StrokeThickness = 1.0 * rate / (sfr.ScaleX * viewScal);
			}
			GreenPath.StrokeThickness = 1.0 * rate / (sfr.ScaleX * viewScal);
            RedPath.StrokeThickness = 1.0 * rate / (sfr.ScaleX * viewScal);
            YellowPath.StrokeThickness = 1.0 * rate / (sfr.ScaleX * viewScal);
            // pointWidth is updated only after every group has been adjusted, because
            // ChangeLinePoint computes its shift from the old value. Assigning it earlier would
            // make the shift zero.
            pointWidth = newpointWidth;
        }

        /// <summary>
        /// A group needs at least two children, both LineGeometry: the first is moved along Y and
        /// the second along X, and each end moves by the change in width. Example: pointWidth 5 and
        /// a new width of 2.5 move the start Y by +2.5 and the end Y by -2.5. Groups with fewer
        /// children are left unchanged.
        /// </summary>
        private void ChangeLinePoint(double newpointWidth,GeometryGroup gp)
        {
            // modify the scale of the geometry
            if (gp.Children.Count > 1)
            {
                // top
                var sp = (gp.Children[0] as LineGeometry).StartPoint;
                (gp.Children[0] as LineGeometry).StartPoint = new Point(sp.X, sp.Y - (-pointWidth + newpointWidth));
                var ep = (gp.Children[0] as LineGeometry).EndPoint;
                (gp.Children[0] as LineGeometry).EndPoint = new Point(ep.X, ep.Y + (-pointWidth + newpointWidth));
                //left
                var sp2 = (gp.Children[1] as LineGeometry).StartPoint;
                (gp.Children[1] as LineGeometry).StartPoint = new Point(sp2.X - (-pointWidth + newpointWidth), sp2.Y);
                var ep2 = (gp.Children[1] as LineGeometry).EndPoint;
                (gp.Children[1] as LineGeometry).EndPoint = new Point(ep2.X + (-pointWidth + newpointWidth), ep2.Y);
            }
        }

        /// <summary>
        /// viewScal relates the viewbox's laid-out width to sImage's declared width. A zero result
        /// stops here, before any resize or notification.
        /// </summary>
        private void viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Source == null)
                return;
            viewScal = viewbox.ActualWidth / sImage.Width; 
            if (viewScal == 0)
            {
                return;
            }
            ResizeByScale();
            // Unlike sfr_Changed, this raises OnScaleChange with sfr itself as the sender.
            if (OnScaleChange != null)
                OnScaleChange(sfr, viewScal);
            needFlashPoint = true;
        }

        private void SizePanel_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void SizePanel_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Raises a change on every assignment, including one with the same value.
        /// </summary>
        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                _imageName = value;

                NotifyPropertyChanged("ImageName");
            }
        }

        /// <summary>
        /// Detaches the weak collection-changed handlers from RoiList, ShapeList and PointsData.
        /// ShapeList is cast to INotifyCollectionChanged for this.
        /// </summary>
        public void Dispose()
        {
            if (RoiList != null)
            {
                CollectionChangedEventManager.RemoveHandler(RoiList, RoiList_CollectionChanged);
            }

            if (ShapeList != null)
            {
                CollectionChangedEventManager.RemoveHandler(ShapeList as INotifyCollectionChanged, ShapeList_CollectionChanged);
            }

            if (PointsData != null)
            {
                CollectionChangedEventManager.RemoveHandler(PointsData, PointsData_CollectionChanged);
            }
        }
        /// <summary>
        /// Each child must be a FrameworkElement or the foreach cast throws. The same args are
        /// re-raised on every child, and then the control makes itself focusable and takes keyboard
        /// focus.
        /// </summary>
        private void mView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (FrameworkElement item in mView.Children)
            {
                item.RaiseEvent(e);
            }
            this.Focusable = true;
            Keyboard.Focus(this);
        }

        private void mView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FrameworkElement item in mView.Children)
            {
                item.RaiseEvent(e);
            }
        }

        private void mView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (FrameworkElement item in mView.Children)
            {
                item.RaiseEvent(e);
            }
        }
        #region 按钮命令---保存图片

        /// <summary>
        /// The stride is taken as PixelWidth × BitsPerPixel / 8, with no padding. bufferLenth must
        /// be at least that stride times PixelHeight for CopyPixels to succeed; for a 101-wide
        /// 24-bit image the stride is 303.
        /// </summary>
        public static byte[] BitmapImageToByteArray(WriteableBitmap src, int bufferLenth)
        {
            byte[] bytes = new byte[bufferLenth];
            src.CopyPixels(bytes, src.PixelWidth * src.Format.BitsPerPixel / 8, 0);

            return bytes;
        }
        
        /// <summary>
        /// Writes the displayed Source, not the raw data, as a BMP. A cancelled dialog leaves
        /// FileName empty and nothing is written.
        /// </summary>
        public void SaveAsCommandCmdExecute()
        {
            System.Windows.Forms.SaveFileDialog fileDialog = null;
            try
            {
                fileDialog = new System.Windows.Forms.SaveFileDialog();
                fileDialog.Filter = "Bitmap Image|*.bmp";
                fileDialog.Title = AppLocalizationService.GetLang("Lang_SaveAs");
                fileDialog.ShowDialog();
                if (string.IsNullOrEmpty(fileDialog.FileName))
                {
                    return;
                }

                using (var fs = new System.IO.FileStream(fileDialog.FileName, System.IO.FileMode.Create))
                {
                    BmpBitmapEncoder beChart = new BmpBitmapEncoder();
                    // If Source is not a BitmapSource, null is passed here, the call fails, and
                    // the catch shows the message.
                    beChart.Frames.Add(BitmapFrame.Create(Source as BitmapSource));
                    beChart.Save(fs);
                    fs.Flush();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                // The dialog is disposed in every path, including the early return and a failure.
                fileDialog?.Dispose();
            }
        }


        /// <summary>
        /// Read by SaveRenderCmdExecute, which flattens only the entries that are
        /// List&lt;object&gt; and skips anything else.
        /// </summary>
        public List<object> ShapeDataList
        {
            get;
            set;
        }

        /// <summary>
        /// Does nothing without ImageDataSource. The suggested file name is the current time
        /// written as year-to-second digits, and roiDir is null when ShapeDataList is null.
        /// </summary>
        public void SaveRenderCmdExecute()
        {
            try { 
            if (ImageDataSource != null)
            {
                    var imageData = ImageDataSource;
                    // ShapeDataList holds each drawn list of shapes (DrawShapeHelper.DrawShapes); the saver takes the shapes.
                    var roiDir = ShapeDataList?.OfType<List<object>>().SelectMany(p => p).ToList();
                    var bmpSaveDialog = new SaveFileDialog();
                    bmpSaveDialog.Filter = "JPG|*.jpg|JPEG|*.jpeg|PNG|*.png|BMP|*.bmp";
                    bmpSaveDialog.Title = AppLocalizationService.GetLang("Lang_SaveAs");
                    bmpSaveDialog.FileName = DateTime.Now.ToString("yyyyMMddHHmmss");
                    var result = bmpSaveDialog.ShowDialog();
                    // ShowDialog here returns a nullable bool, so only an explicit OK continues.
                    if (result == true)
                    {
                        if (!string.IsNullOrEmpty(bmpSaveDialog.FileName))
                        {
                            ImageSaveOpenCvHelper.SaveRoiImageSyn(bmpSaveDialog.FileName, imageData, roiDir, null);
                        }
                    }
            }
            }
            catch (Exception ex)
            {
                // Failures from the dialog or the saver are shown in DorderixMessageBox and are
                // not rethrown.
                DorderixMessageBox.Show(ex.Message, MessageIcons.Error, false);
            }
          
        }

        /// <summary>
        /// The menu's texts are looked up, and its enabled states read again, each time it opens:
        /// SaveAs_Enable and Past_Enable raise no change of their own.
        /// </summary>
        private void us_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SaveAsItem.Header = AppLocalizationService.GetLang("Lang_SaveAs");
            SaveRenderItem.Header = AppLocalizationService.GetLang("Lang_SaveRender");
            SaveImageItem.Header = AppLocalizationService.GetLang("Lang_SaveImage");
            PastItem.Header = AppLocalizationService.GetLang("Lang_Paste");
            NotifyPropertyChanged("SaveAs_Enable");
            NotifyPropertyChanged("Past_Enable");
        }

        private void SaveAsItem_Click(object sender, RoutedEventArgs e)
        {
            SaveAsCommandCmdExecute();
        }

        private void SaveRenderItem_Click(object sender, RoutedEventArgs e)
        {
            SaveRenderCmdExecute();
        }

        private void SaveImageItem_Click(object sender, RoutedEventArgs e)
        {
            SaveImage();
        }

        #endregion

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command.
        /// </summary>
        public ICommand CtrlVCommand
        {
            get
            {
                if (_CtrlVCommand == null)
                    _CtrlVCommand = new DelegateCommand(CtrlVCommandCmdExecute);
                return this._CtrlVCommand;
            }
        }

        /// <summary>
        /// Each key of Past_List is cloned, moved by OffSet on both axes, and added to RoiList. The
        /// source key is moved to the pasted position too. Example with a cover region at origin
        /// (50,50) and OffSet 10: the first paste lands at (60,60), and the next one, starting from
        /// the moved key, at (70,70).
        /// </summary>
        public void CtrlVCommandCmdExecute()
        {
            if (!PastCopyEnable)
                return;
            // Pasting is off for circular-defect regions unless in multi-region mode, on top of
            // PastCopyEnable.
            if ((ROITypeUI != ROITypeUIEnum.CirDefect)|| IsMulRolModule)
            {
                if (OnPast != null)
                {
                    // OnPast fires before any clone is added, and it fires even when no clone will
                    // be added because RoiList or the image is missing.
                    OnPast(this, Past_List.Keys);
                }

                if (RoiList != null && sImage.Source != null)
                {
                    // Every key must be a RoiParameter or the foreach cast throws. Types not
                    // listed below are cloned and added at their original position.
                    foreach (RoiParameter item in Past_List.Keys)
                    {
                        RoiParameter p = item.Clone() as RoiParameter;
                        if (p is DorderixPointRoiParameter)
                        {
                            (p as DorderixPointRoiParameter).CenterPoint = new Point((p as DorderixPointRoiParameter).CenterX + OffSet, (p as DorderixPointRoiParameter).CenterY + OffSet);
                            (item as DorderixPointRoiParameter).CenterPoint = (p as DorderixPointRoiParameter).CenterPoint;
                        }
                        else if (p is DorderixCircleMesRoiParameter)
                        {
                            (p as DorderixCircleMesRoiParameter).CenterPoint = new Point((p as DorderixCircleMesRoiParameter).CenterX + OffSet, (p as DorderixCircleMesRoiParameter).CenterY + OffSet); ;
                            (item as DorderixCircleMesRoiParameter).CenterPoint = (p as DorderixCircleMesRoiParameter).CenterPoint;
                        }
                        else if (p is DorderixLineRoiParameter)
                        {
                            (p as DorderixLineRoiParameter).StartPoint = new Point((p as DorderixLineRoiParameter).StartPointX + OffSet, (p as DorderixLineRoiParameter).StartPointY + OffSet);
                            (p as DorderixLineRoiParameter).EndPoint = new Point((p as DorderixLineRoiParameter).EndPointX + OffSet, (p as DorderixLineRoiParameter).EndPointY + OffSet);

                            (item as DorderixLineRoiParameter).StartPoint = (p as DorderixLineRoiParameter).StartPoint;
                            (item as DorderixLineRoiParameter).EndPoint = (p as DorderixLineRoiParameter).EndPoint;
                        }
                        else if (p is DorderixCoverRoiParameter)
                        {
                            (p as DorderixCoverRoiParameter).OriginPoint = new Point((p as DorderixCoverRoiParameter).OriginPoint.X + OffSet, (p as DorderixCoverRoiParameter).OriginPoint.Y + OffSet);
                            (item as DorderixCoverRoiParameter).OriginPoint = (p as DorderixCoverRoiParameter).OriginPoint;
                        }
                        else if (p is DorderixCoverCircleRoiParameter)
                        {
                            (p as DorderixCoverCircleRoiParameter).CenterPoint = new Point((p as DorderixCoverCircleRoiParameter).CenterPoint.X + OffSet, (p as DorderixCoverCircleRoiParameter).CenterPoint.Y + OffSet);
                            (item as DorderixCoverCircleRoiParameter).CenterPoint = (p as DorderixCoverCircleRoiParameter).CenterPoint;
                        }
                        else if (p is DorderixPolygonRoiParameter)
                        {
                            DorderixPolygonRoiParameter temp = p as DorderixPolygonRoiParameter;
                            foreach (PolygonPoint tempItem in temp.PolygonPoints)
                            {
                                tempItem.x = tempItem.x + OffSet;
                                tempItem.y = tempItem.y + OffSet;
                            }
                            foreach (PolygonPoint tempItem in (item as DorderixPolygonRoiParameter).PolygonPoints)
                            {
                                tempItem.x = tempItem.x + OffSet;
                                tempItem.y = tempItem.y + OffSet;
                            }
                        }

                        // The clone's Tag is set from the source explicitly before it joins
                        // RoiList.
                        p.Tag = item.Tag;
                        RoiList.Add(p);
                    }
                }
            }
        }

        public ICommand CtrlCCommand
        {
            get
            {
                if (_CtrlCCommand == null)
                    _CtrlCCommand = new DelegateCommand(CtrlCCommandCmdExecute);
                return this._CtrlCCommand;
            }
        }

        /// <summary>
        /// Copying only raises OnCopy with the current Past_List keys. The view itself stores
        /// nothing here.
        /// </summary>
        public void CtrlCCommandCmdExecute()
        {
            if (!PastCopyEnable)
                return;

            if (OnCopy != null)
            {
                OnCopy(this, Past_List.Keys);
            }
        }

        /// <summary>
        /// Only a Copy drop carrying a Button is used. Its Tag must be an object array holding the
        /// RoiParameter and then the grab point. A one-element array throws on k[1], and the catch
        /// drops it silently.
        /// </summary>
        private void VGrid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Effects == DragDropEffects.Copy)
                {
                    IDataObject idata = e.Data;
                    if (idata.GetDataPresent(typeof(Button)) == true)
                    {
                        var c = idata.GetData(typeof(Button)) as Button;
                        if (c == null)
                        {
                            return;
                        }

                        System.Object[] k = c.Tag as System.Object[];
                        if (k != null && k.Count() > 0)
                        {
                            RoiParameter p = k[0] as RoiParameter;

                            //点的坐标
                            Point curP = (Point)k[1];//按键点击起始点
                            // The drop point minus the grab offset gives the region's top-left in
                            // sImage coordinates, and dividing by Radio gives image coordinates.
                            // Example: a drop at (200,150) with grab (20,10) and Radio 0.5 gives
                            // (360,280).
                            Point newP = e.GetPosition(sImage);

                            newP.X -= curP.X;
                            newP.Y -= curP.Y;

                            newP.X /= Radio;
                            newP.Y /= Radio;

                            var temp = p.Clone();

                            if (temp is DorderixCoverRoiParameter)
                            {
                                var t = temp as DorderixCoverRoiParameter;
                                t.OriginPoint = new Point(newP.X, newP.Y);
                            }

                            // The drop gives the bounding box's corner, so the radius is added on
                            // both axes to get the centre.
                            if (temp is DorderixCoverCircleRoiParameter)
                            {
                                var t = temp as DorderixCoverCircleRoiParameter;
                                t.CenterPoint = new Point(newP.X + t.Radius, newP.Y + t.Radius);
                            }

                            // The polygon is moved so that its bounding-box minimum lands on the
                            // drop point. A minimum of (5,8) dropped at (100,100) moves every
                            // point by (95,92).
                            if (temp is DorderixPolygonRoiParameter)
                            {
                                var t = temp as DorderixPolygonRoiParameter;

                                float minx = t.PolygonPoints.Min(pt => pt.x);
                                float miny = t.PolygonPoints.Min(pt => pt.y);

                                var delt = newP - new Point(minx, miny);
                                foreach (var temppoint in t.PolygonPoints)
                                {
                                    temppoint.x = temppoint.x + (float)delt.X;
                                    temppoint.y = temppoint.y + (float)delt.Y;
                                }
                            }

                            RoiList.Add(temp);

                            // The drop is marked handled only after a region has been added.
                            e.Handled = true;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the same dialog as SaveRenderCmdExecute but passes only ImageDataSource, so no
        /// drawn shapes are saved.
        /// </summary>
        public void SaveImage()//保存原始图像
        {
            try
            {
                if (ImageDataSource != null)
                {
                    var imageData = ImageDataSource;
                    var bmpSaveDialog = new SaveFileDialog();
                    bmpSaveDialog.Filter = "JPG|*.jpg|JPEG|*.jpeg|PNG|*.png|BMP|*.bmp";
                    bmpSaveDialog.Title = AppLocalizationService.GetLang("Lang_SaveAs");
                    bmpSaveDialog.FileName = DateTime.Now.ToString("yyyyMMddHHmmss");
                    var result = bmpSaveDialog.ShowDialog();

                    if (result == true)
                    {
                        if (!string.IsNullOrEmpty(bmpSaveDialog.FileName))
                        {
                            ImageSaveOpenCvHelper.SaveRawImageSyn(bmpSaveDialog.FileName, imageData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DorderixMessageBox.Show(ex.Message, MessageIcons.Error, false);
            }          
        }


        /// <summary>
        /// Created on first access for this view. mouseLBDown clears it on each press, and
        /// CtrlACommandCmdExecute selects everything through it.
        /// </summary>
        public SelectionService SelectionService
        {
            get
            {
                if (selectionService == null)
                    selectionService = new SelectionService(this);
                return selectionService;
            }
        }

        public ICommand CtrlACommand
        {
            get
            {
                if (_CtrlACommand == null)
                    _CtrlACommand = new DelegateCommand(CtrlACommandCmdExecute);
                return this._CtrlACommand;
            }
        }

        /// <summary>
        /// Select-all does nothing unless multi-selection is enabled.
        /// </summary>
        public void CtrlACommandCmdExecute()
        {
            if (IsSelectMulRoiEnable)
            {
                this.SelectionService.SelectAll();
            }
        }
        public void UpdateRoi()
        {
            // Raises UpdateRoiEvent only when it has a subscriber.
            UpdateRoiEvent?.Invoke();

          
        }
        /// <summary>
        /// Turns off hit testing for the regions. Nothing in this code turns it back on.
        /// </summary>
        public void RoiLock()
        {
            ROIHitTestVisible = false;
        }
    }
}
