/*
 * Draws and clears overlay shapes on a WPF image canvas, and handles image source changes, zooming
 * and saved-view restoring for this image view. The draw methods take image pixel coordinates.
 * They add 0.5 to reach the pixel centre, multiply by GetRatio() to get canvas units, and divide
 * stroke thickness by the current zoom (sfr.ScaleX * viewScal). Each drawn shape goes into mView
 * and into one tracking list: shapeList, which ClearShapes empties, or shapeListE, which
 * ClearShapesE empties along with every other child of mView. A new ImageDataSource runs
 * SetImageSource, which may build a smaller bitmap and set DataFlag to 0 before assigning Source.
 * SourceChanged reads that flag to pick where the true image size comes from, then resets it.
 * ChangeSize keeps the point under the cursor fixed while zooming, and LockImageShow replays a
 * saved zoom and pan through Init and ChangeSize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Apps.Data.ShapeDefine;
using Apps.Interface;
using Apps.Log;
using Apps.Localization;
using LanvoTo.Controls;
using VMBaseControls.Base.ImageView.Shape;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Thickness = System.Windows.Thickness;
using Apps.Data;
using System.Windows.Markup;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// 图像界面类
    /// 继承于ROI类
    /// 提供图片加载、放缩、移动功能
    /// 显示鼠标所在位置的图像坐标
    /// </summary>
    public partial class DorderixImageView : INotifyPropertyChanged, IRoiOwner
    {

        /// <summary>
        /// Builds a tooltip: a bold blue title made of the name plus a fixed suffix, a
        /// 200-unit-wide wrapping body with the name and remark separated by a carriage return, a
        /// 200-unit horizontal rule, and a bold hint label.
        /// </summary>
        private ToolTip GetToolTip(string name, string remark)
        {
            var stackPanel = new StackPanel();
            var titleLabel = new Label();
            titleLabel.FontWeight = FontWeights.Bold;
            titleLabel.Background = Brushes.Blue;
            titleLabel.Foreground = Brushes.White;
            titleLabel.Content = name + "检测结果";
            stackPanel.Children.Add(titleLabel);

            var body = new TextBlock();
            body.Padding = new Thickness(10);
            body.TextWrapping = TextWrapping.WrapWithOverflow;
            body.Width = 200;
            body.Text = name + '\r' + remark;
            stackPanel.Children.Add(body);

            var line = new Line();
            line.Stroke = Brushes.Black;
            line.StrokeThickness = 1;
            line.X2 = 200;
            stackPanel.Children.Add(line);

            // A horizontal row that holds only the hint label.
            var stackPanel2 = new StackPanel();
            stackPanel2.Orientation = Orientation.Horizontal;
            var right = new Label();
            right.FontWeight = FontWeights.Bold;
            right.Content = "右键菜单显示路由信息";
            stackPanel2.Children.Add(right);
            stackPanel.Children.Add(stackPanel2);

            var toolTip = new ToolTip();
            toolTip.Content = stackPanel;
            return toolTip;
        }
        /// <summary>
        /// Draws a line between two image pixel positions, or nothing at all while no image is
        /// shown. Example with ratio 0.5: pixel (10,20) becomes canvas (5.25,10.25). The line goes
        /// into shapeListE, so ClearShapesE removes it and ClearShapes does not.
        /// </summary>
        public void CreateLineE(double fStartX, double fStartY, double fEndX, double fEndY, string nColor, string tips, bool needTips, bool needLabel, double opacity, bool singleDir = false, bool IsThroughLine = false, double strokeThickness = 1, bool isDashed = false)
        {
            if (sImage.Source == null) { return; }

            double ratio = GetRatio();
            Line line = new Line();
            // A through-line is stretched to the image edges using the ImageDataSource size. When
            // CalBoderPoint returns false because both points are the same, the plain segment is
            // drawn instead.
            if (IsThroughLine && ImageDataSource != null)
            {
                bool blnRst;
                Point ptBorderPoint1, ptBorderPoint2;
                blnRst = CalBoderPoint(new Point(fStartX, fStartY), new Point(fEndX, fEndY), ImageDataSource.Width, ImageDataSource.Height, out ptBorderPoint1, out ptBorderPoint2);
                if (blnRst)
                {
                    line.X1 = (ptBorderPoint1.X + 0.5) * ratio;
                    line.Y1 = (ptBorderPoint1.Y + 0.5) * ratio;
                    line.X2 = (ptBorderPoint2.X + 0.5) * ratio;
                    line.Y2 = (ptBorderPoint2.Y + 0.5) * ratio;
                }
                else
                {
                    line.X1 = (fStartX + 0.5) * ratio;
                    line.Y1 = (fStartY + 0.5) * ratio;
                    line.X2 = (fEndX + 0.5) * ratio;
                    line.Y2 = (fEndY + 0.5) * ratio;
                }
            }
            else
            {
                line.X1 = (fStartX + 0.5) * ratio;
                line.Y1 = (fStartY + 0.5) * ratio;
                line.X2 = (fEndX + 0.5) * ratio;
                line.Y2 = (fEndY + 0.5) * ratio;
            }
            line.Stroke = GetBrushByString(nColor);
            line.IsHitTestVisible = true;
            line.Opacity = opacity;
            if (needTips)
            {
                line.ToolTip = tips;
            }
            // scale_ is the total zoom. WPF measures StrokeDashArray entries in multiples of
            // StrokeThickness, so the dashes come out as 2 * strokeThickness and 3 *
            // strokeThickness canvas units at any zoom.
            double scale_ = sfr.ScaleX * viewScal;
            if (isDashed)
            {
                line.StrokeDashArray = new DoubleCollection() { 2 * scale_, 3 * scale_ };
            }
            // Tag keeps the requested, unscaled thickness, while StrokeThickness holds the
            // zoom-compensated value. For example, thickness 2 at scale_ 4 gives StrokeThickness
            // 0.5.
            line.Tag = strokeThickness;
            line.StrokeThickness = 1.0 * strokeThickness / scale_;
            line.Tag = strokeThickness;
            mView.Children.Add(line);
            shapeListE.Add(line);

            // The arrow is drawn with exactly the same arguments, so it matches the line's colour,
            // opacity, thickness and dash style.
            if (needLabel)
            {
                CreateArrowE(fStartX, fStartY, fEndX, fEndY, nColor, tips, needLabel, opacity, singleDir, IsThroughLine, strokeThickness, isDashed);
            }
        }

        /// <summary>
        /// Draws a rectangle from its centre and size in image pixels, with an integer colour. It
        /// is skipped when no image is shown or either size is negative. Example at ratio 1: centre
        /// (10,10) and size 4x2 give left 8.5 and top 9.5. The rectangle ignores the mouse and is
        /// tracked in shapeList.
        /// </summary>
        public void CreatRectangle(double fCenterX, double fCenterY, double fWidth, double fHeight, double fAngle, int nColor)
        {
            if (sImage.Source == null)
            {
                return;
            }
            if (fWidth < 0 || fHeight < 0) return;
            double ratio = GetRatio();
            Rectangle rectangle = new Rectangle();
            double x = fCenterX - fWidth / 2 + 0.5;//逻辑划分不能与显示图像坐标冲突
            double y = fCenterY - fHeight / 2 + 0.5;//逻辑划分不能与显示图像坐标冲突
            rectangle.Width = fWidth * ratio;
            rectangle.Height = fHeight * ratio;
            x *= ratio;
            y *= ratio;
            rectangle.Stroke = GetColorFromInt(nColor);
            rectangle.SetValue(Canvas.TopProperty, y);
            rectangle.SetValue(Canvas.LeftProperty, x);
            rectangle.IsHitTestVisible = false;
            rectangle.Opacity = 1;
            rectangle.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            // The rotation is applied only for angles from -180 to 180, about the rectangle's own
            // centre; any other angle leaves it unrotated.
            if (fAngle >= -180 && fAngle <= 180)
            {
                RotateTransform ratato = new RotateTransform(fAngle);
                ratato.CenterX = rectangle.Width / 2;
                ratato.CenterY = rectangle.Height / 2;
                rectangle.RenderTransform = ratato;
            }
            mView.Children.Add(rectangle);
            shapeList.Add(rectangle);
        }

        //投影视差测量专用函数
        public void CreatRectangleE(double fCenterX, double fCenterY, double fWidth, double fHeight, double fAngle, string nColor, string tips, double opacity, double fSkewAngleX = 0, double strokeThickness = 1, double fSkewAngleY = 0, string fill = null)
        {
            //detail 画矩形
            Rectangle rectangle = new Rectangle();
            // The rectangle object is created before these early returns, but it is only added to
            // the canvas once the image is shown and both sizes are non-negative. The position
            // maths is the same as in CreatRectangle.
            if (sImage.Source == null)
            {
                return;
            }
            if (fWidth < 0 || fHeight < 0) return;
            double ratio = GetRatio();
          
            double x = fCenterX - fWidth / 2 + 0.5;//逻辑划分不能与显示图像坐标冲突
            double y = fCenterY - fHeight / 2 + 0.5;//逻辑划分不能与显示图像坐标冲突
            rectangle.Width = fWidth * ratio;
            rectangle.Height = fHeight * ratio;
            x *= ratio;
            y *= ratio;
            rectangle.Stroke = GetBrushByString(nColor);
            rectangle.SetValue(Canvas.TopProperty, y);
            rectangle.SetValue(Canvas.LeftProperty, x);
            rectangle.IsHitTestVisible = true;
            rectangle.Opacity = opacity;
          
            rectangle.ToolTip = tips;
            rectangle.StrokeThickness = 1 * strokeThickness / (sfr.ScaleX * viewScal);
            rectangle.Tag = strokeThickness;
            // TransformGroup applies its children in order, so the skew is applied first and the
            // rotation second, both about the rectangle's centre. Unlike CreatRectangle, the angle
            // is used without a range check.
            TransformGroup tlGroup = new TransformGroup
            {
                Children = new TransformCollection
                {
                    new SkewTransform
                    {
                        AngleX = fSkewAngleX,
                        AngleY = fSkewAngleY,
                        CenterX = rectangle.Width / 2,
                        CenterY = rectangle.Height / 2
                    },
                    new RotateTransform
                    {
                        Angle = fAngle,
                        CenterX = rectangle.Width / 2,
                        CenterY = rectangle.Height / 2
                    }
                }
            };
            rectangle.RenderTransform = tlGroup;
            // This overrides the earlier true: the rectangle takes mouse hits only when it has a
            // tooltip text, so rectangles without tips let clicks pass through.
            rectangle.IsHitTestVisible = string.IsNullOrEmpty(tips) ? false : true;
            rectangle.Fill = GetBrushByString(fill);
            mView.Children.Add(rectangle);
            shapeListE.Add(rectangle);
        }
        /// <summary>
        /// Same geometry, rotation rule and shapeList tracking as CreatRectangle, but with a fixed
        /// orange stroke and no colour argument.
        /// </summary>
        public void CreatHeighLightRectangle(double fCenterX, double fCenterY, double fWidth, double fHeight, double fAngle)
        {
            if (sImage.Source == null)
            {
                return;
            }
            if (fWidth < 0 || fHeight < 0) return;
            double ratio = GetRatio();
            Rectangle rectangle = new Rectangle();
            double x = fCenterX - fWidth / 2 + 0.5;//逻辑划分不能与显示图像坐标冲突
            double y = fCenterY - fHeight / 2 + 0.5;//逻辑划分不能与显示图像坐标冲突
            rectangle.Width = fWidth * ratio;
            rectangle.Height = fHeight * ratio;
            x *= ratio;
            y *= ratio;
            rectangle.SetValue(Canvas.TopProperty, y);
            rectangle.SetValue(Canvas.LeftProperty, x);
            // The fixed highlight colour, fully opaque.
            rectangle.Stroke = new SolidColorBrush(Color.FromArgb(255, 238, 140, 74));
            rectangle.IsHitTestVisible = false;
            rectangle.Opacity = 1;
            rectangle.StrokeThickness = 1 / (sfr.ScaleX * viewScal);
            if (fAngle >= -180 && fAngle <= 180)
            {
                RotateTransform ratato = new RotateTransform(fAngle);
                ratato.CenterX = rectangle.Width / 2;
                ratato.CenterY = rectangle.Height / 2;
                rectangle.RenderTransform = ratato;
            }
            mView.Children.Add(rectangle);
            shapeList.Add(rectangle);
        }

        /// <summary>
        /// Creates a LineAndAngle control whose points and angle come from the given shape through
        /// bindings, and whose scale follows this view's ScaleRate. It is added to mView but not to
        /// either tracking list, so ClearShapes leaves it in place and only ClearShapesE removes
        /// it.
        /// </summary>
        public void CreatAngle(LineAngle shape, string tips, string nColor, double opacity)
        {
            if (sImage.Source == null)
            {
                return;
            }
            LineAndAngle lineAndAngle = new LineAndAngle();
            // These bindings have no Source, so they resolve against the DataContext set further
            // down, which is the shape.
            lineAndAngle.SetBinding(LineAndAngle.Line1Point1XProperty, "StartLine1XA");
            lineAndAngle.SetBinding(LineAndAngle.Line1Point1YProperty, "StartLine1YA");
            lineAndAngle.SetBinding(LineAndAngle.Line1Point2XProperty, "EndLine1XA");
            lineAndAngle.SetBinding(LineAndAngle.Line1Point2YProperty, "EndLine1YA");
            lineAndAngle.SetBinding(LineAndAngle.IntersectionXProperty, "IntersectionXA");
            lineAndAngle.SetBinding(LineAndAngle.IntersectionYProperty, "IntersectionYA");
            lineAndAngle.SetBinding(LineAndAngle.Line2Point1XProperty, "StartLine2XA");
            lineAndAngle.SetBinding(LineAndAngle.Line2Point1YProperty, "StartLine2YA");
            lineAndAngle.SetBinding(LineAndAngle.Line2Point2XProperty, "EndLine2XA");
            lineAndAngle.SetBinding(LineAndAngle.Line2Point2YProperty, "EndLine2YA");
            lineAndAngle.SetBinding(LineAndAngle.AngleProperty, "AngleA");
            lineAndAngle.SetBinding(LineAndAngle.ScaleRatioProperty, new Binding("ScaleRate")
            {
                Source = this
            });

            lineAndAngle.Stroke = GetBrushByString(nColor);
            lineAndAngle.StrokeThickness = 1;
            lineAndAngle.Opacity = opacity;
            lineAndAngle.Ratio = GetRatio();
            lineAndAngle.DataContext = shape;
            // SetCurrentValue pushes the current ScaleRate at once without replacing the binding
            // set above.
            lineAndAngle.SetCurrentValue(LineAndAngle.ScaleRatioProperty, ScaleRate);
            mView.Children.Add(lineAndAngle);
        }

        /// <summary>
        /// Removes only the elements listed in shapeList, leaving shapeListE shapes and any other
        /// mView children in place, then empties shapeList and pointPath.
        /// </summary>
        public void ClearShapes()
        {
            foreach (FrameworkElement frameworkElement in shapeList)
            {
                mView.Children.Remove(frameworkElement);
            }
            shapeList.Clear();
            pointPath.Clear();
        }

        /// <summary>
        /// Clears every child of mView, not just the shapeListE entries, including shapes from
        /// CreatAngle and AddChild. It then resets the large point set, the geometry group,
        /// ShapeList and ShapeDataList.
        /// </summary>
        public void ClearShapesE()
        {
            mView.Children.Clear();
            shapeListE.Clear();
            pointPathE.Clear();

            //detail 清除
            ClearLargePointSet();

            geometryGroup.Children.Clear();
            if (ShapeList != null)
            {
                ShapeList.Clear();
            }
            ShapeDataList = null;
        }

        /// <summary>
        /// 清除大量点图片中的点信息
        /// </summary>
        private void ClearLargePointSet()
        {
            // Dispatcher.Invoke runs the reset on the control's thread and waits for it to finish,
            // so the point image and buffers are empty before ClearShapesE continues.
            this.Dispatcher.Invoke(() =>
            {
                pointsImage.Source = null;
                PointLenth = 0;
                ExternPoint_Buffer = null;
                ExternPoint_Buffer_OkColor.Clear();
                ExternPoint_Buffer_NgColor.Clear();
                ExternPoint_Buffer_Opacity.Clear();
            });

        }

        #region 方法
        //绘制直线, 对于经过的图像边框的直线需要自动伸长到边框

        /// <summary>
        ///  直线段获取图像边沿的2个交点
        ///  图像边界无法绘制图形
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        private static bool CalBoderPoint(Point pt1, Point pt2, int Width, int Height, out Point borderPoint1, out Point borderPoint2)
        {
            // Returns false only when the two points coincide. A vertical line spans y from 0 to
            // Height at its x, and a horizontal line spans x from 0 to Width at its y.
            borderPoint1 = new Point();
            borderPoint2 = new Point();
            if (pt1.X == pt2.X && pt1.Y == pt2.Y)
            {
                return false;
            }

            if (pt1.X == pt2.X)
            {
                borderPoint1.X = pt1.X;
                borderPoint1.Y = 0;

                borderPoint2.X = pt1.X;
                borderPoint2.Y = Height;

            }
            else if (pt1.Y == pt2.Y)
            {
                borderPoint1.X = 0;
                borderPoint1.Y = pt1.Y;

                borderPoint2.X = Width;
                borderPoint2.Y = pt1.Y;

            }
            else
            {
                Point[] bp = new Point[4];
                int[] isIn = { 1, 1, 1, 1 };
                double k = 0;
                double b = 0;

                // For any other line y = k * x + b is intersected with all four edges, and the
                // first two distinct hits in the order left, right, top, bottom are kept (a corner
                // lies on two edges). Example: k = 1, b = 0 in a 100x100 image hits left at (0,0),
                // right at (100,100) and top at (0,0), so the result is (0,0) to (100,100).
                k = (pt1.Y - pt2.Y) / (pt1.X - pt2.X);
                b = pt2.Y - k * pt2.X;

                // Each edge candidate is kept only when it lies on that edge, bounds included: the
                // left and right hits need y in [0, Height], and the top and bottom hits need x in
                // [0, Width].
                bp[0].X = 0;
                bp[0].Y = b;
                if (bp[0].Y < 0 || bp[0].Y > Height)
                {
                    isIn[0] = 0;
                }

                bp[1].X = Width;
                bp[1].Y = k * bp[1].X + b;
                if (bp[1].Y < 0 || bp[1].Y > Height)
                {
                    isIn[1] = 0;
                }

                bp[2].Y = 0;
                bp[2].X = (bp[2].Y - b) / k;
                if (bp[2].X < 0 || bp[2].X > Width)
                {
                    isIn[2] = 0;
                }

                bp[3].Y = Height;
                bp[3].X = (bp[3].Y - b) / k;
                if (bp[3].X < 0 || bp[3].X > Width)
                {
                    isIn[3] = 0;
                }

                // The second point must differ from the first, so a corner counted on two edges is
                // used once. If no edge is hit, both points stay at (0,0) and the method still
                // returns true.
                int addNum = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (isIn[i] == 1)
                    {
                        if (addNum == 0)
                        {
                            borderPoint1.X = bp[i].X;
                            borderPoint1.Y = bp[i].Y;
                            addNum++;
                        }
                        else if (addNum == 1 && bp[i] != borderPoint1)
                        {
                            borderPoint2.X = bp[i].X;
                            borderPoint2.Y = bp[i].Y;
                            addNum++;
                        }
                    }
                }
            }

            return true;
        }
        #endregion

        #region 获取画板对象
        #endregion
        /// <summary>
        /// Exposes the canvas that holds the drawn overlay shapes.
        /// </summary>
        public Canvas theCanvas
        {
            get { return mView; }
        }

        /// <summary>
        /// 测试鼠标是否有方块、圈、点在它上方
        /// </summary>
        /// <returns></returns>
        public bool AnyROIIsMouseOver()
        {
            // Only children that are UserControls are tested. Any other child of mROIView never
            // counts as being under the mouse.
            IEnumerator enumerator = GetROIChildViewList();
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                if ((enumerator.Current as UserControl)?.IsMouseOver ?? false)
                {
                    return true;
                }
            }
            return false;
        }
        public IEnumerator GetROIChildViewList()
        {
            return mROIView.Children.GetEnumerator();
        }
        public void AddROIChild(FrameworkElement frameworkElement)
        {
            // Any exception from Add is caught and ignored, for example WPF's error for an element
            // that already has a parent, so the call then quietly does nothing.
            try
            {
                mROIView.Children.Add(frameworkElement);
            }
            catch (Exception ex)
            {
            }
        }
        public void AddChild(FrameworkElement frameworkElement)
        {
            try
            {
                mView.Children.Add(frameworkElement);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Adding a layer that is already present is ignored, and removing a missing one does
        /// nothing.
        /// </summary>
        public void AddImageLayer(Image layer)
        {
            if (ImageLayers.Children.Contains(layer))
                return;
            ImageLayers.Children.Add(layer);
        }

        public void RemoveImageLayer(Image layer)
        {
            if(ImageLayers.Children.Contains(layer))
                ImageLayers.Children.Remove(layer);
        }

        /// <summary>
        /// 添加控件到上层Extend Above中
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void AddAboveChild(FrameworkElement frameworkElement)
        {
            try
            {
                ExtenAbove.Children.Add(frameworkElement);
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// 从上层Extend Above中移除控件
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void RemoveAboveChild(FrameworkElement frameworkElement)
        {
            try
            {
                ExtenAbove.Children.Remove(frameworkElement);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 添加控件到主Grid中
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void AddGridChild(FrameworkElement frameworkElement)
        {
            try
            {
                mainGrid.Children.Add(frameworkElement);
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// 从主Grid中移除控件
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void RemoveGridChild(FrameworkElement frameworkElement)
        {
            try
            {
                mainGrid.Children.Remove(frameworkElement);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 从图像界面上移除控件
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void RemoveROIChild(FrameworkElement frameworkElement)
        {
            // An element is disposed only if it was actually a child and implements IDisposable,
            // so the caller must not reuse it after removal. RemoveChild below never disposes.
            if (mROIView.Children.Contains(frameworkElement))
            {
                mROIView.Children.Remove(frameworkElement);
                if (frameworkElement is System.IDisposable)
                {
                    (frameworkElement as System.IDisposable).Dispose();
                }
            }
        }
        /// <summary>
        /// 从图像界面上移除控件
        /// </summary>
        /// <param name="frameworkElement"></param>
        public void RemoveChild(FrameworkElement frameworkElement)
        {
            if (mView.Children.Contains(frameworkElement))
            {
                mView.Children.Remove(frameworkElement);
            }

        }

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public int PixelX
        {
            get
            {
                // Negative coordinates read as 0, so CoorInfo never shows a negative X or Y.
                if (_pixelX > 0)
                {
                    return _pixelX;
                }
                return 0;
            }
            set
            {
                _pixelX = value;
                // CoorInfo is built from all the pixel fields, so every setter also announces
                // CoorInfo.
                NotifyPropertyChanged("PixelX");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public int PixelY
        {
            get
            {
                if (_pixelY > 0)
                {
                    return _pixelY;
                }
                return 0;
            }
            set
            {
                _pixelY = value;
                NotifyPropertyChanged("PixelY");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public int PixelR
        {
            get { return _pixelR; }
            set
            {
                _pixelR = value;
                NotifyPropertyChanged("PixelR");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public int PixelG
        {
            get { return _pixelG; }
            set
            {
                _pixelG = value;
                NotifyPropertyChanged("PixelG");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public int PixelB
        {
            get { return _pixelB; }
            set
            {
                _pixelB = value;
                NotifyPropertyChanged("PixelB");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public string PixelInfoLabel
        {
            get
            {
                return _pixelInfoLabel;
            }
            set
            {
                _pixelInfoLabel = value;
                NotifyPropertyChanged("PixelInfoLabel");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public string PixelInfo
        {
            get
            {
                return _pixelInfo;
            }
            set
            {
                _pixelInfo = value;
                NotifyPropertyChanged("PixelInfo");
                NotifyPropertyChanged("CoorInfo");
            }
        }
        public string CoorInfo
        {
            get
            {
                // Example: X 5, Y 123, R 7, G 80, B 255 gives " X,0005  Y,0123  |  R:007  G:080
                // B:255" after the label and info text.
                return (PixelInfoLabel + PixelInfo + " X," + String.Format("{0:D4}", PixelX) + "  Y," + String.Format("{0:D4}", PixelY) + "  |  R:" + String.Format("{0:D3}", PixelR) + "  G:" + String.Format("{0:D3}", PixelG) + "  B:" + String.Format("{0:D3}", PixelB));
            }
        }

        /// <summary>
        /// Stores the cursor pixel and colour, and copies the image's label. PixelInfo is changed
        /// here only for Gray8 images that carry an extra-info table; otherwise it keeps its
        /// current value.
        /// </summary>
        public void SetPixelInfo(int X, int Y, int R, int G, int B)
        {
            PixelX = X;
            PixelY = Y;
            PixelG = G;
            PixelR = R;
            PixelB = B;
            PixelInfoLabel = ImageDataSource.PixelInfoLabel;
            if (ImageDataSource.PixelFormat == PixelFormats.Gray8)
            {
                if (ImageDataSource.PixelExtraInfo.Keys.Count != 0)
                {
                    if (ImageDataSource.ImageBuffer != null)
                    {
                        try
                        {
                            // The buffer is read row-major: at width 100, pixel (3,2) is index
                            // 203. That byte value, as text, is the lookup key, and an unknown key
                            // clears PixelInfo. An out-of-range index is caught and leaves
                            // PixelInfo unchanged.
                            String key = ImageDataSource.ImageBuffer[Y * ImageDataSource.Width + X].ToString();
                            if (ImageDataSource.PixelExtraInfo.ContainsKey(key))
                            {
                                PixelInfo = ImageDataSource.PixelExtraInfo[key];
                            }
                            else
                            {
                                PixelInfo = "";
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same value as GetRatio(), exposed as a property.
        /// </summary>
        public double Radio
        {
            get
            {
                return GetRatio();
            }
        }

        public int ImageSourceWidth
        {
            get
            {
                return _ImageSourceWidth;
            }
            set
            {
                // Change notifications are raised only when the value actually changes.
                if (_ImageSourceWidth != value)
                {
                    _ImageSourceWidth = value;
                    NotifyPropertyChanged("ImageSourceWidth");
                }
            }
        }

        public int ImageSourceHeight
        {
            get
            {
                return _ImageSourceHeight;
            }
            set
            {
                if (_ImageSourceHeight != value)
                {
                    _ImageSourceHeight = value;
                    NotifyPropertyChanged("ImageSourceHeight");
                }
            }
        }
        /// <summary>
        /// 是密梓还是ImageData控制数据源
        /// </summary>
        public bool IsBindSource
        {
            get { return (bool)GetValue(IsBindSourceProperty); }
            set { SetValue(IsBindSourceProperty, value); }
        }
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// Reacts to a new Source. It updates the stored image size, shows the new image, clears
        /// the pixel info text, and refreshes the readout if the cursor lies inside the new image.
        /// </summary>
        public static void SourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DorderixImageView dorderixImageView = sender as DorderixImageView;
            if (dorderixImageView == null) return;

            ImageSource oldimgSrc = e.OldValue as ImageSource;
            ImageSource imgSrc = e.NewValue as ImageSource;


            // 图像宽高刷新
            if (e.NewValue == null)
            {
                // SetCurrentValue clears ImageDataSource without removing any binding on it.
                dorderixImageView.SetCurrentValue(ImageDataSourceProperty, null);
                dorderixImageView.ImageSourceWidth = 0;
                dorderixImageView.ImageSourceHeight = 0;
            }
            // DataFlag 0 means SetImageSource has just assigned a downscaled bitmap. In that case
            // the real size is read from ImageDataSource, because the bitmap is smaller. Otherwise
            // the bitmap's own pixel size is used; an ImageSource that is neither WriteableBitmap
            // nor BitmapImage gives size 0.
            dorderixImageView.IsSourceDataCompressed = dorderixImageView.DataFlag == 0;
            if(dorderixImageView.IsSourceDataCompressed)
            {
                if (dorderixImageView.ImageDataSource != null)
                {
                    dorderixImageView.ImageSourceWidth = dorderixImageView.ImageDataSource.Width;
                    dorderixImageView.ImageSourceHeight = dorderixImageView.ImageDataSource.Height;
                }
            }
            else
            {
                WriteableBitmap writeableBitmap = null;
                BitmapImage bmi = null;
                if ((writeableBitmap = (dorderixImageView.Source as WriteableBitmap)) != null)
                {
                    dorderixImageView.ImageSourceWidth = writeableBitmap.PixelWidth;
                    dorderixImageView.ImageSourceHeight = writeableBitmap.PixelHeight;
                }
                else if((bmi=(dorderixImageView.Source as BitmapImage))!=null)
                {
                    dorderixImageView.ImageSourceWidth = bmi.PixelWidth;
                    dorderixImageView.ImageSourceHeight = bmi.PixelHeight;
                }
                else
                {
                    dorderixImageView.ImageSourceWidth = 0;
                    dorderixImageView.ImageSourceHeight = 0;
                }
            }

            // Resets the flag so that a later Source set from elsewhere is not treated as
            // downscaled.
            dorderixImageView.DataFlag = -1;
            dorderixImageView.lastysfr = dorderixImageView.sfr.ScaleY;
            dorderixImageView.sImage.Source = e.NewValue as ImageSource;
            dorderixImageView.needFlash = true;
            dorderixImageView.PixelInfoLabel = "";
            dorderixImageView.PixelInfo = "";
            //显示左下角的图像像素信息
            if (dorderixImageView.curImageX >= 0 && dorderixImageView.curImageY >= 0 &&
                dorderixImageView.curImageX < dorderixImageView.ImageSourceWidth && dorderixImageView.curImageY < dorderixImageView.ImageSourceHeight)
            {
                // Refreshes the pixel readout for the cursor's last image position, but only when
                // it lies within the new width and height.
                dorderixImageView.CallChangePixel(dorderixImageView.curImageX, dorderixImageView.curImageY);
            }
        }


        public ImageData ImageDataSource
        {
            get { return (ImageData)GetValue(ImageDataSourceProperty); }
            set { SetValue(ImageDataSourceProperty, value); }
        }
        /// <summary>
        /// Rebuilds the displayed image first, then raises ImageSourceChangeEvent with the old and
        /// new data.
        /// </summary>
        private static void ImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DorderixImageView ctrl = d as DorderixImageView;
            ctrl.DoImageSourceChanged();
            ctrl.ImageSourceChangeEvent?.Invoke(e.OldValue as ImageData, e.NewValue as ImageData);
        }

        private void DoImageSourceChanged()
        {
            try
            {
                SetImageSource();
            }
            catch (Exception ex)
            {
            }

            finally
            {
                // OnSetImageEnd is raised even when building the image throws.
                OnSetImageEnd?.Invoke(this, null);
            }
        }


        public void SetImageDataSource(ImageData imageData)
        {
            ImageDataSource = imageData;
        }

        /// <summary>
        /// 设置图像资源
        /// </summary>
        private void SetImageSource()
        {
            try
            {
                // The fitted image size depends on the viewbox size, so it is recomputed only once
                // the control is loaded.
                if (IsLoaded)
                {
                    UpdateImageSize();
                }

                // With no data and no bound source, the displayed image is cleared.
                if (ImageDataSource == null && !IsBindSource)
                {
                    Source = null;
                    return;
                }

                // Before the first fit, _imageSize can be NaN; nothing is built until it is known.
                if (double.IsNaN(_imageSize.Width) || double.IsNaN(_imageSize.Height)) return;
                double scal = sfr.ScaleX;
                Size tmpsize = new Size((int)(_imageSize.Width * scal), (int)(_imageSize.Height * scal));
                // scaleview is the displayed width over the source width, and anything above 0.5
                // becomes 1. A downscaled bitmap is therefore built only when the source is at
                // least twice as wide as its display. Example: source width 4000 shown at 1500
                // gives 0.375, so it is downscaled; shown at 2500 gives 0.625, so full size is
                // used.
                double scaleview = (double)tmpsize.Width / ImageDataSource.Width;
                if (scaleview > 0.5)
                {
                    scaleview = 1;
                }
                if (scaleview < 1 && tmpsize.Width != 0 && tmpsize.Height != 0)
                {
                    // DataFlag must be set before Source is assigned so that SourceChanged reads
                    // the real size from ImageDataSource.
                    DataFlag = 0;
                    Source = _byte2Image.BuiltImageSourceA(ImageDataSource, (int)tmpsize.Width, (int)tmpsize.Height);
                    _imageViewWidth = tmpsize.Width;
                    _imageViewHeight = tmpsize.Height;
                }
                else
                {
                    //也算压缩完成了, 因为图像本身就没有那么大
                    Source = ImageDataSource == null ? null : _byte2Image.BuiltImageSourceA(ImageDataSource);
                    // Records the pixel size of the bitmap actually built, as returned by
                    // GetImageViewWidth and GetImageViewHeight.
                    _imageViewWidth = ImageDataSource == null ? 0 : ImageDataSource.Width;
                    _imageViewHeight = ImageDataSource == null ? 0 : ImageDataSource.Height;

                }
            }
            catch
            {
            }

        }

        public double GetImageViewWidth()
        {
            return _imageViewWidth;
        }

        public double GetImageViewHeight()
        {
            return _imageViewHeight;
        }
        /// <summary>
        /// Fits the image's aspect ratio into the viewbox and stores the result in _imageSize.
        /// </summary>
        private void UpdateImageSize()
        {
            if (ImageDataSource == null) return;
            try
            {
                double scaleImg = ImageDataSource.Width / (double)ImageDataSource.Height;
                double scaleMaxView = viewbox.Width / viewbox.Height;

                // Example: a 4000x2000 image (ratio 2.0) in an 800x600 viewbox (ratio 1.33) is
                // limited by width, giving 800x400.
                if (scaleImg > scaleMaxView)
                {
                    double w = viewbox.Width;
                    double h = w / scaleImg;
                    _imageSize = new Size(w, h);
                }
                else
                {
                    double h = viewbox.Height;
                    double w = scaleImg * h;
                    _imageSize = new Size(w, h);
                }
            }
            catch
            { }
        }

        public void SetImageLockData(ImageLockData imageLockData)
        {
            _imageLockData = imageLockData;
        }

        /// <summary>
        /// Replays a saved zoom and pan when the lock is on and the saved data is valid.
        /// </summary>
        public void LockImageShow()
        {
            if (_imageLockData._bLocked)
            {
                if (double.IsNaN(_imageSize.Width) || double.IsNaN(_imageSize.Height)) return;
                if (!_imageLockData.CheckDataValid()) return;
                Size tmpsize = new Size((int)_imageSize.Width, (int)_imageSize.Height);
                if (tmpsize.Width != 0 && tmpsize.Height != 0)
                {
                    double x = (double)viewbox.GetValue(Canvas.LeftProperty);
                    double y = (double)viewbox.GetValue(Canvas.TopProperty);
                    double cx = curPoint.X;
                    double cy = curPoint.Y;
                    // Skips the replay when the current scale, the viewbox position and the zoom
                    // centre all match the saved values within 0.01 and the fitted size has not
                    // changed since the last replay.
                    if (sfr.ScaleX == _imageLockData._dScale &&
                        Math.Abs(x - _imageLockData._offsetPoint.X) <= 0.01 &&
                        Math.Abs(y - _imageLockData._offsetPoint.Y) <= 0.01 &&
                        Math.Abs(cx - _imageLockData._centerPonit.X) <= 0.01 &&
                        Math.Abs(cy - _imageLockData._centerPonit.Y) <= 0.01 &&
                        tmpsize.Width == _lastImageSize.Width && tmpsize.Height == _lastImageSize.Height)
                    {
                        return;
                    }

                    if (!double.IsNaN(_imageLockData._offsetPoint.X) && !double.IsNaN(_imageLockData._offsetPoint.Y) &&
                        !double.IsNaN(_imageLockData._centerPonit.X) && !double.IsNaN(_imageLockData._centerPonit.Y))
                    {
                        // Init resets scale to 1 and offset to 0, so the saved state is rebuilt
                        // from a clean view.
                        Init();
                        var offsetPoint = _imageLockData._offsetPoint;
                        var tltOffset = _imageLockData._tltOffset;
                        // Saved positions are scaled by the ratio of current to saved image width,
                        // applied to both axes. Example: saved width 800, current width 400,
                        // offset (100,40) and tlt (10,0) give (55,20).
                        offsetPoint.X = (offsetPoint.X + tltOffset.X) * _imageSize.Width / _imageLockData._imageSize.Width;
                        offsetPoint.Y = (offsetPoint.Y + tltOffset.Y) * _imageSize.Width / _imageLockData._imageSize.Width;
                        viewbox.SetValue(Canvas.LeftProperty, offsetPoint.X);
                        viewbox.SetValue(Canvas.TopProperty, offsetPoint.Y);

                        double scale = _imageLockData._dScale;
                        // Because Init left the scale at 1, ChangeSize adds (centre - 0) * (1 - 1)
                        // = 0 to the offset, and multiplying by the saved scale reproduces it,
                        // unless zoom is disabled, the MinScale clamp applies or the saved scale
                        // is exactly 1.
                        curPoint = new Point(0, 0);

                        var centerPonit = new Point(_imageLockData._centerPonit.X * _imageSize.Width / _imageLockData._imageSize.Width,
                            _imageLockData._centerPonit.Y * _imageSize.Width / _imageLockData._imageSize.Width);
                        ChangeSize(centerPonit, scale);
                        _lastImageSize = tmpsize;
                    }
                }
            }
        }

        public ImageLockData GetImageLockData()
        {
            // Captures the current scale, viewbox position, zoom centre, accumulated offset and
            // fitted image size as an unlocked snapshot.
            Point tltOffset = new Point((double)viewbox.GetValue(Canvas.LeftProperty), (double)viewbox.GetValue(Canvas.TopProperty));
            Size viewSize = new Size(viewbox.Width, viewbox.Height);
            return new ImageLockData(false, sfr.ScaleX, tltOffset, curPoint, offset, _imageSize);
        }

        public void Init()
        {
            // Returns the view to scale 1, no translation, no offset and the viewbox at the
            // origin. It also hides the above overlay and marks the points for redraw.
            sfr.ScaleX = 1;
            sfr.ScaleY = 1;

            tlt.X = 0;
            tlt.Y = 0;

            offset.X = 0;
            offset.Y = 0;

            above.Opacity = 0;
            gridWidth = 0;

            viewbox.SetValue(Canvas.LeftProperty, 0.0);
            viewbox.SetValue(Canvas.TopProperty, 0.0);


            needFlashPoint = true;
        }

        public void ClearAuxiliaryLine()
        {
            above.Opacity = 0;
        }


        private void Viewbox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sImage.Source == null) return;
            Point point = e.GetPosition(viewbox);
            // One wheel notch (Delta 120) gives a factor of 1.5, one notch back gives 0.5, and two
            // notches give 2.0. A delta of 40 rounds to 0, giving factor 1, which ChangeSize
            // ignores. Three notches back give -0.5, which the MinScale clamp then replaces.
            double val = Math.Round(e.Delta / 120d, MidpointRounding.AwayFromZero) * 0.5;
            double newval = 1 + val;
            ChangeSize(point, newval);
        }

        public void ChangeSize(Point centerPoint, double val)
        {
            // A factor above 1 needs EnableZoomOut and a factor below 1 needs EnableZoomIn. The
            // scale is then clamped so that ScaleX never falls below MinScale.
            if (val == 1) return;
            if (val > 1 && !EnableZoomOut) return;
            if (val < 1 && !EnableZoomIn) return;
            //缩放到最小状态不能再缩小
            if (sfr.ScaleX * val < MinScale)
            { val = MinScale / sfr.ScaleX; }

            //图像偏移 1px不加偏移，正常缩放就行
            if (Math.Abs(curPoint.X - centerPoint.X) > 0.001 || Math.Abs(curPoint.Y - centerPoint.Y) > 0.001)
            {
                // When the zoom centre moves, the offset absorbs (new - old) * (scale - 1), so the
                // picture does not jump to match the new anchor.
                offset = new Point(offset.X + (centerPoint.X - curPoint.X) * (sfr.ScaleX - 1),
                    offset.Y + (centerPoint.Y - curPoint.Y) * (sfr.ScaleY - 1));
            }
            curPoint.X = centerPoint.X;
            curPoint.Y = centerPoint.Y;
            Point originalPoint = TG.Inverse.Transform(centerPoint);
            sfr.ScaleX *= val;
            sfr.ScaleY *= val;

            //保持鼠标位置不变 固定缩放点处的量保持不变
            tlt.X = -1 * (centerPoint.X * sfr.ScaleX - centerPoint.X) + offset.X;
            // Scaling about the origin moves point c to c * s. Subtracting c * s - c puts it back
            // under the cursor. Example: c.X 100, scale 1 to 2 gives tlt.X = -(200 - 100) +
            // offset.X = -100 + offset.X.
            tlt.Y = -1 * (centerPoint.Y * sfr.ScaleY - centerPoint.Y) + offset.Y;
            SetAboveCanvas();
            needFlashPoint = true;
        }


    }
}
