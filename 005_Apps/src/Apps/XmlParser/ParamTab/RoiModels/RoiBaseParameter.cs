using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using VMControls.RenderInterface;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Base of the ROI shapes a ROI selecter draws and stores: the common IROI state, and RoiType,
    /// the shape's name ("Rect", "Circle", "CircleCaliper"...), which the selecter maps to a
    /// record type. Positions and sizes are in image pixels.
    /// </summary>
    public abstract class RoiBaseParameter : IROI
    {
        private string label;
        private ROIUseType useType;
        private bool isSelected;
        private bool isVisible = true;
        private string fillColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public string RoiType
        {
            get { return GetType().Name.Replace("ROIModel", ""); }
        }

        public ICommand DataChangedCommand { get; set; }

        public string Label { get => label; set => SetProperty(ref label, value); }

        public ROIUseType UseType { get => useType; set => SetProperty(ref useType, value); }

        public bool IsSelected { get => isSelected; set => SetProperty(ref isSelected, value); }

        public bool IsVisible { get => isVisible; set => SetProperty(ref isVisible, value); }

        public string FillColor { get => fillColor; set => SetProperty(ref fillColor, value); }

        /// <summary>Moves the shape so that its centre is at center.</summary>
        public abstract void PastROI(Point center);

        /// <summary>A copy of the shape, with no listeners of its own.</summary>
        public virtual IROI Clone()
        {
            var clone = (RoiBaseParameter)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
