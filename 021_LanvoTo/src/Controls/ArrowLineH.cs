/*
 * Gray, focusable arrow line whose Fill follows its Stroke. Its StartObj and EndObj can be bound
 * one-way to properties of the same names on any source object. NowX, BaseX and LineSpan are plain
 * stored values with no logic here.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace LanvoTo.Controls
{
    public class ArrowLineH : ArrowLine
    {
        public ArrowLineH()
        {
            Focusable = true;

            Stroke = Brushes.Gray;
            StrokeThickness = 2;

            //绑定颜色 
            SetBinding(FillProperty, new Binding("Stroke") { Source = this, Mode = BindingMode.OneWay });
        }

        public void BindingDataContext(object dataContext)
        {
            // Bound updates set the dependency property directly and do not go through the CLR
            // setters below. OnPropertyChanged is therefore called only when StartObj or EndObj is
            // assigned in code.
            SetBinding(StartObjProperty, new Binding("StartObj") { Source = dataContext, Mode = BindingMode.OneWay });
            SetBinding(EndObjProperty, new Binding("EndObj") { Source = dataContext, Mode = BindingMode.OneWay });

        }

        public static readonly DependencyProperty StartObjProperty = DependencyProperty.Register("StartObj", typeof(object), typeof(ArrowLineH), new PropertyMetadata(null));
        public static readonly DependencyProperty EndObjProperty = DependencyProperty.Register("EndObj", typeof(object), typeof(ArrowLineH), new PropertyMetadata(null));

        public object StartObj
        {
            get { return GetValue(StartObjProperty); }
            set
            {
                SetValue(StartObjProperty, value);
                OnPropertyChanged("StartObj");
            }
        }
        public object EndObj
        {
            get { return GetValue(EndObjProperty); }
            set
            {
                SetValue(EndObjProperty, value);
                OnPropertyChanged("EndObj");
            }
        }

        public double NowX { get; set; }
        public double BaseX { get; set; }

        private double _lineSpan;

        public double LineSpan
        {
            get
            {
                return _lineSpan;
            }
            set
            {
                if (_lineSpan != value)
                {
                    _lineSpan = value;
                }
            }
        }

    }
}
