/*
 * Edits one coordinate of a point in a popup with two numeric fields and writes the change back
 * into a list of points. Setting PointSource copies its X or Y into StartValue, with IsX choosing
 * which. A later StartValue change replaces the matching entry in OriPoints and moves PointSource
 * to the new point. The fields bind two-way to StartValue and EndValue when they load. Focus in
 * the popup or a field checks ToBtn, while focus leaving, Return, or scrolling the nearest
 * ScrollViewer ancestor more than 3 units while open unchecks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LanvoTo.ListView;

namespace Apps.XmlUI.ParamTabControl
{
    /// <summary>
    /// SliderArrangePoint.xaml 的交互逻辑
    /// </summary>
    public partial class SliderArrangePoint : SliderArrangeBase
    {
        #region 依赖属性
        /// <summary>
        /// 当该点是坐标轴对应的特性点时，需设置为true
        /// </summary>
        public static readonly DependencyProperty IsXProperty =
            DependencyProperty.Register("IsX", typeof(bool), typeof(SliderArrangePoint), new PropertyMetadata(true));
        /// <summary>
        /// 当该点是坐标轴对应的特性点时，需设置为true
        /// </summary>
        public bool IsX
        {
            get { return (bool)GetValue(IsXProperty); }
            set { SetValue(IsXProperty, value); }
        }

        /// <summary>
        /// Defaults to null, which turns off the write-back in OnPropertyChanged. Entries are
        /// replaced in the list object itself, so whoever holds that list sees each replaced point.
        /// </summary>
        public static readonly DependencyProperty OriPointsProperty =
            DependencyProperty.Register("OriPoints", typeof(IList<Point>), typeof(SliderArrangePoint), new PropertyMetadata(null));
        /// <summary>
        /// 特性点双击属性对话框，在显示参数后，记录下最初的参数，待用户修改之后，与最新的参数集合比较，以确定哪些坐标值改变，推送该信息到3D组件中
        /// </summary>
        public IList<Point> OriPoints
        {
            get { return (IList<Point>)GetValue(OriPointsProperty); }
            set { SetValue(OriPointsProperty, value); }
        }

        /// <summary>
        /// The default is (0,0). The change callback runs only when the value actually changes, so
        /// assigning (0,0) at first leaves StartValue untouched.
        /// </summary>
        public static readonly DependencyProperty PointSourceProperty =
            DependencyProperty.Register("PointSource", typeof(Point), typeof(SliderArrangePoint), new PropertyMetadata(new Point(), OnPointSourceChanged));
        /// <summary>
        /// 特性点数据源，主要是为记录最初的值，以便判别特性点坐标值是否发生修改
        /// </summary>
        public Point PointSource
        {
            get { return (Point)GetValue(PointSourceProperty); }
            set { SetValue(PointSourceProperty, value); }
        }

        /// <summary>
        /// IsX is read when the change happens, so it must be set before PointSource for the right
        /// coordinate to be copied. Example: IsX false and PointSource (3,7) give StartValue 7.
        /// </summary>
        private static void OnPointSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderArrangePoint obj = d as SliderArrangePoint;
            Point p = (Point)e.NewValue;
            if (obj.IsX)
            {
                obj.StartValue = p.X;
            }
            else
            {
                obj.StartValue = p.Y;
            }
        }

        /// <summary>
        /// A StartValue change is written back into OriPoints at the entry matching PointSource.
        /// The whole point is replaced, keeping PointSource's other coordinate, and PointSource
        /// becomes the new point.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base override runs for every property; only StartValue gets extra handling here.
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                case "StartValue":// X or Y
                    // Entries are matched by Point equality, and the first matching index is
                    // used. A null OriPoints or no match gives -1, and nothing is written.
                    int index = OriPoints?.IndexOf(PointSource) ?? -1;
                    if (index >= 0)
                    {
                        if (IsX)
                        {
                            // A write happens only when the value differs from the entry. When
                            // PointSource is assigned, StartValue takes its X and the matching
                            // entry already has that X, so nothing is written. Assigning
                            // PointSource below re-enters OnPointSourceChanged, which gives
                            // StartValue the value it already holds, so the chain stops there.
                            // Example: OriPoints [(1,2),(3,4)], PointSource (3,4), IsX true,
                            // StartValue 5 gives index 1, and both the entry and PointSource
                            // become (5,4).
                            if (OriPoints[index].X != StartValue)
                            {
                                // The other coordinate comes from PointSource, not from the list
                                // entry. PointSource follows the new entry, so a later edit finds it.
                                OriPoints[index] = PointSource = new Point(StartValue, PointSource.Y);
                            }
                        }
                        else
                        {
                            if (OriPoints[index].Y != StartValue)
                            {
                                // Same as the X branch with the axes swapped. For example,
                                // PointSource (3,4) with StartValue 9 gives (3,9).
                                OriPoints[index] = PointSource = new Point(PointSource.X, StartValue);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Defaults to 2. It is read only when a field loads, so a later change does not reformat
        /// fields that are already bound.
        /// </summary>
        public static readonly DependencyProperty DecimalDigitsProperty =
            DependencyProperty.Register("DecimalDigits", typeof(int), typeof(SliderArrangePoint), new PropertyMetadata(2));
        /// <summary>
        /// 控件显示的小数位数
        /// </summary>
        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }

        public static readonly DependencyProperty NeedSliderProperty =
            DependencyProperty.Register("NeedSlider", typeof(bool), typeof(SliderArrangePoint), new PropertyMetadata(true));
        /// <summary>
        /// 设置当恢复默认值时：鼠标选中其中一个拼控件，Slider轴也跟着做出响应。
        /// </summary>
        public bool NeedSlider
        {
            get { return (bool)GetValue(NeedSliderProperty); }
            set { SetValue(NeedSliderProperty, value); }
        } 
        #endregion

        public SliderArrangePoint()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scroll offsets recorded when the popup opens and compared against on each scroll change.
        /// </summary>
        double verticalOffset;
        double horizontalOffset;

        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            // ToBtn's current width is cut to a whole number and stored before ClipSilder, so each
            // opening follows the button's width.
            this.SilderWidth = (int)ToBtn.ActualWidth;
            ClipSilder();
            try
            {
                // Attaches to the first ScrollViewer ancestor only. Removing before adding keeps
                // one subscription across repeated openings, and any exception in the walk is
                // swallowed.
                for (DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)sender); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    ScrollViewer sv = parent as ScrollViewer;
                    if (sv != null)
                    {
                        verticalOffset = sv.VerticalOffset;
                        horizontalOffset = sv.HorizontalOffset;
                        sv.ScrollChanged -= ScrollViewer_ScrollChanged;
                        sv.ScrollChanged += ScrollViewer_ScrollChanged;
                        break;
                    }
                }
            }
            catch (Exception )
            { }
        }

        private void T1_Loaded(object sender, RoutedEventArgs e)
        {
            NumericControl nud = sender as NumericControl;
            if (nud != null)
            {
                try
                {
                    // With DecimalDigits 3 the format is "0.000", so 2.5 shows as 2.500. Edits in
                    // this field flow into StartValue and from there into OriPoints.
                    nud.SetBinding(NumericControl.TextProperty, new Binding("StartValue") { Source = this, Mode = BindingMode.TwoWay, StringFormat = GetDecimalStr(DecimalDigits) });
                }
                catch { }
            }
        }

        private void T2_Loaded(object sender, RoutedEventArgs e)
        {
            NumericControl nud = sender as NumericControl;
            if (nud != null)
            {
                try
                {
                    // EndValue is bound the same way, but only StartValue changes are written into
                    // OriPoints.
                    nud.SetBinding(NumericControl.TextProperty, new Binding("EndValue") { Source = this, Mode = BindingMode.TwoWay, StringFormat = GetDecimalStr(DecimalDigits) });
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns "0." followed by n zeros, for example "0.00" for n = 2. An n outside 0 to 9
        /// gives "0.000", the same string n = 3 yields.
        /// </summary>
        private string GetDecimalStr(int n)
        {
            string result = "0.000";
            if (n != 3 && n >= 0 && n < 10)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("0.");
                while (n > 0)
                {
                    n--;
                    sb.Append('0');
                }
                return sb.ToString();
            }
            else
            {
                return result;
            }
        }

        private void PART_Popup_GotFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = true;
        }

        private void PART_Popup_LostFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = false;
        }

        private void T1_GotFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = true;
        }

        private void T1_LostFocus(object sender, RoutedEventArgs e)
        {
            // The base handling for the start field runs before ToBtn is unchecked.
            base.T1_LostFocus(sender, e);
            ToBtn.IsChecked = false;
        }

        private void T2_GotFocus(object sender, RoutedEventArgs e)
        {
            ToBtn.IsChecked = true;
        }

        private void T2_LostFocus(object sender, RoutedEventArgs e)
        {
            base.T2_LostFocus(sender, e);
            ToBtn.IsChecked = false;
        }

        private void NumericControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Focus moves to ToBtn before it is unchecked, so the field being edited loses focus
            // first.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Return))
            {
                ToBtn.Focus();
                ToBtn.IsChecked = false;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            if (sv != null)
            {
                // Example: the popup opens at horizontal offset 0. Scrolling to 5 exceeds the
                // 3-unit limit and unchecks ToBtn, while 3 does not.
                double deltaVOffset = Math.Abs(verticalOffset - sv.VerticalOffset);
                double deltaHOffset = Math.Abs(horizontalOffset - sv.HorizontalOffset);
                if ((deltaVOffset > 3 || deltaHOffset > 3) && ToBtn.IsChecked == true)
                {
                    ToBtn.Focus();
                    ToBtn.IsChecked = false;
                }
            }
        }

        private void PART_Popup_Closed(object sender, EventArgs e)
        {
            try
            {
                // Removes the handler from the first ScrollViewer ancestor, the same one Opened
                // attached to, so no subscription outlives the popup.
                for (DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)sender); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    ScrollViewer sv = parent as ScrollViewer;
                    if (sv != null)
                    {
                        sv.ScrollChanged -= ScrollViewer_ScrollChanged;
                        break;
                    }
                }
            }
            catch (Exception )
            { }
        }
    }
}
