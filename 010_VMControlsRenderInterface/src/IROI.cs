/*
 * The base ROI contract: change notification, a settable data-changed command, label, use type,
 * selection, visibility and fill color, plus pasting at a center point and cloning into another
 * IROI.
 */
using System.ComponentModel;
using System.Windows;

namespace VMControls.RenderInterface
{
    public interface IROI : INotifyPropertyChanged
    {
        System.Windows.Input.ICommand DataChangedCommand { get; set; }

        string Label { get; set; }

        /// <summary>
        /// ROI 使用类型,是否可复制粘贴
        /// </summary>
        ROIUseType UseType { get; set; }

        bool IsSelected { get; set; }

        bool IsVisible { get; set; }

        string FillColor { get; set; }

        void PastROI(Point center);

        IROI Clone();
    }


}
