/*
 * A WPF control that works out frame stroke widths, handle margins, label size and arrow size from
 * selection, hover and a thickness scale, plus static GDI+ helpers that rotate a bitmap about its
 * center. ThicknessScale, IsSelected and IsMouseOver changes all go through SetStrokeThickness,
 * which writes StrokeThickness. That write raises PropertyChanged for the derived read-only
 * properties so bindings re-read them. The derived values are computed on each get and never
 * stored. GetRotateImage calls GetRotateRectangle to size the canvas that holds the rotated
 * picture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Effects;
using System.Drawing;

namespace VMBaseControls.Base.ImageView.ROI
{
    public class ROIControlFrame : Control, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises change notices for plain CLR properties that have no dependency property of their
        /// own. OnStrokeThicknessChanged calls it for every derived value.
        /// </summary>
        public void OnPropertyChanged(string strPropertyInfo)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyInfo));
            }
        }

        /// <summary>
        /// Multiplier for the move-handle margins. MoveEllipseMargin adds one to it.
        /// </summary>
        protected double dwidth = 4;
        /// <summary>
        /// Base arrow size, scaled by HotStrokeThickness in ArrowWidth.
        /// </summary>
        private double arrowWidth = 6;

        /// <summary>
        /// IsMouseOver has no callback in this class, so hover changes are caught here to restyle
        /// the stroke.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsMouseOverProperty)
            {
                SetStrokeThickness(this);
            }
        }

        public double ThicknessScale
        {
            get
            {
                return (double)this.GetValue(ThicknessScaleProperty);
            }
            set
            {
                this.SetValue(ThicknessScaleProperty, value);
            }
        }
        public static readonly DependencyProperty ThicknessScaleProperty =
            DependencyProperty.Register("ThicknessScale", typeof(double), typeof(ROIControlFrame), new PropertyMetadata(1d, new PropertyChangedCallback(OnThicknessScaleChanged)));
        private static void OnThicknessScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetStrokeThickness(d);
        }
        private static void SetStrokeThickness(DependencyObject d)
        {
            ROIControlFrame control = d as ROIControlFrame;
            // Avoids dividing by zero. StrokeThickness keeps its previous value.
            if (control.ThicknessScale == 0)
                return;
            // The base width is 2 when selected or hovered and 1 otherwise, divided by the scale.
            // With ThicknessScale 2, a selected frame gets 1 and an idle one gets 0.5.
            control.StrokeThickness = (control.IsSelected || control.IsMouseOver) ? 2 / control.ThicknessScale : 1 / control.ThicknessScale;
        }

        public double StrokeThickness
        {
            get
            {
                return (double)this.GetValue(StrokeThicknessProperty);
            }
            set
            {
                this.SetValue(StrokeThicknessProperty, value);
            }
        }
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ROIControlFrame), new PropertyMetadata(1d, new PropertyChangedCallback(OnStrokeThicknessChanged)));
        /// <summary>
        /// The derived properties below read StrokeThickness, so each one is re-announced whenever
        /// it changes.
        /// </summary>
        private static void OnStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ROIControlFrame control = d as ROIControlFrame;
            control.OnPropertyChanged("HotStrokeThickness");
            control.OnPropertyChanged("NegativeStrokeThickness");
            control.OnPropertyChanged("MoveRectMargin");
            control.OnPropertyChanged("MoveEllipseMargin");
            control.OnPropertyChanged("LabelFontSize");
            control.OnPropertyChanged("ArrowMargin");
        }

        public double ControlToImageRadio
        {
            get
            {
                return (double)this.GetValue(ControlToImageRadioProperty);
            }
            set
            {
                this.SetValue(ControlToImageRadioProperty, value);
            }
        }
        public static readonly DependencyProperty ControlToImageRadioProperty =
            DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(ROIControlFrame), new PropertyMetadata(1d));


        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(IsSelectedProperty);
            }
            set
            {
                this.SetValue(IsSelectedProperty, value);
            }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ROIControlFrame), new PropertyMetadata(false, new PropertyChangedCallback(OnIsSelectedChanged)));
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetStrokeThickness(d);
        }

        /// <summary>
        /// This halves exactly the case where SetStrokeThickness doubled the width, so it equals 1
        /// / ThicknessScale in both states. With scale 2 it is 0.5 either way.
        /// </summary>
        public double HotStrokeThickness
        {
            get
            {
                if (IsSelected || IsMouseOver)
                {
                    return StrokeThickness / 2;
                }
                else
                {
                    return StrokeThickness;
                }
            }
        }

        /// <summary>
        /// Negated so the margins below push handles outward past the control's edges.
        /// </summary>
        public double NegativeStrokeThickness
        {
            get
            {
                return -1 * HotStrokeThickness;
            }
        }

        public Thickness MoveRectMargin
        {
            get
            {
                // With HotStrokeThickness 0.5 this gives -2 on every side.
                return new Thickness(dwidth * NegativeStrokeThickness);
            }
        }

        public Thickness MoveEllipseMargin
        {
            get
            {
                // Uses one more unit than the rectangle. With HotStrokeThickness 0.5 this gives
                // -2.5.
                return new Thickness((dwidth + 1) * NegativeStrokeThickness);
            }
        }

        public double LabelFontSize
        {
            get
            {
                // 14 at HotStrokeThickness 1, so a scale of 2 gives 7.
                return 14 * HotStrokeThickness;
            }
        }

        public double ArrowWidth
        {
            get
            {
                return HotStrokeThickness * arrowWidth;
            }
        }

        public Thickness ArrowMargin
        {
            get
            {
                // Extends left, top and right by the arrow width but leaves the bottom at 0.
                return new Thickness(-ArrowWidth, -ArrowWidth, -ArrowWidth, 0);
            }
        }

        /// <summary>
        /// Returns a new bitmap large enough to hold the source rotated by angle degrees. The
        /// source is copied first, so it is left untouched. The modulo keeps the sign, so -450
        /// becomes -90.
        /// </summary>
        public static System.Drawing.Bitmap GetRotateImage(System.Drawing.Bitmap sr, int angle)
        {
            //图片的进行原位置不变的角度旋转倾斜
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(sr);
            angle %= 360;
            int w = bmp.Width;
            int h = bmp.Height;
            Rectangle rct = GetRotateRectangle(w, h, angle);

            int width = rct.Width;
            int height = rct.Height;

            Bitmap image = null;
            Graphics g = null;
            try
            {
                image = new System.Drawing.Bitmap(width, height);
                g = Graphics.FromImage(image);

                // 计算偏移量
                System.Drawing.Point Offset = new System.Drawing.Point(width / 2, height / 2);

                // Rotates about the center of the enlarged canvas rather than its top-left corner.
                g.TranslateTransform(Offset.X, Offset.Y);
                g.RotateTransform(angle);
                g.TranslateTransform(-Offset.X, -Offset.Y);

                // Centers the original image in the canvas before rotation. For 100x50 at 90
                // degrees the canvas is 50x100 and the offset is (-25, 25).
                System.Drawing.Point imageOffset = new System.Drawing.Point((width - w) / 2, (height - h) / 2);
                g.DrawImage(bmp,
                       new Rectangle(imageOffset.X, imageOffset.Y, w, h));

                g.ResetTransform();
                g.Save();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Only the Graphics is released here. The returned bitmap belongs to the caller.
                if (g != null)
                    g.Dispose();
            }
            return image;
        }

        /// <summary>  
        /// 取得图片旋转并且扩张到新范围的长方形大小  
        /// </summary>  
        public static Rectangle GetRotateRectangle(int width, int height, float angle)
        {
            // Finds the bounding box of the rotated rectangle by projecting its sides onto each
            // axis and taking the larger absolute span.
            double radian = angle * Math.PI / 180;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);

            // Casting truncates. For 100x50 at 30 degrees: cos ≈ 0.866 and sin = 0.5, so the width
            // is max(|86.6 - 25|, |86.6 + 25|) = 111.6, which truncates to 111.
            int newWidth = (int)(Math.Max(Math.Abs(width * cos - height * sin),
               Math.Abs(width * cos + height * sin)));
            int newHeight = (int)(Math.Max(Math.Abs(width * sin - height * cos),
                 Math.Abs(width * sin + height * cos)));
            return new Rectangle(0, 0, newWidth, newHeight);
        }
    }
}
