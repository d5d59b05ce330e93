using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace VMBaseControls.Base.ImageView.ROI
{
    /// <summary>
    /// Base of the previews shown on the ROIItemsPage while an ROI is drawn with the mouse; their
    /// geometry is in control units of the page.
    /// </summary>
    public class ROISubstitute : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string strPropertyInfo)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyInfo));
        }

        /// <summary>
        /// Ratio of the page at the start of the drawing; the drawn data is divided by it.
        /// </summary>
        public double ControlToImageRadio
        {
            get { return (double)GetValue(ControlToImageRadioProperty); }
            set { SetValue(ControlToImageRadioProperty, value); }
        }
        public static readonly DependencyProperty ControlToImageRadioProperty =
            DependencyProperty.Register("ControlToImageRadio", typeof(double), typeof(ROISubstitute), new PropertyMetadata(1d));
    }
}
