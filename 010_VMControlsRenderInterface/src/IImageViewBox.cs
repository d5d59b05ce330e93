/*
 * Defines a view that holds an image source, its width and height, and a collection of IROI items.
 * It reports ROI additions, deletions and selection through RoiEventArgs events. It reports an
 * image source change through an event that carries two IImageData values.
 */
using System;
using System.Collections.ObjectModel;

namespace VMControls.RenderInterface
{
    public interface IImageViewBox
    {
        event EventHandler<RoiEventArgs> RoiAddEvent;
        event EventHandler<RoiEventArgs> RoiDeleteEvent;
        event EventHandler<RoiEventArgs> RoiSelectedEvent;
        event Action<IImageData, IImageData> ImageSourceChangeEvent;
        event Action UpdateRoiEvent;
        event Action RoiVisibleChangedEvent;

        ObservableCollection<IROI> ROIList
        { get; set; }

        int ImageSourceWidth
        { get; set; }

        int ImageSourceHeight
        { get; set; }

        /// <summary>
        /// When this is called through the interface without a use type, ROIUseType.Other is
        /// passed, whatever default the implementing class declares; UnPrepareRawRoi is its
        /// counterpart.
        /// </summary>
        void PrepareRawRoi(Type roiType, ROIUseType useType = ROIUseType.Other);

        void UnPrepareRawRoi();

        IImageData ImageDataSource
        { get; set; }

        /// <summary>
        /// ROI显示状态
        /// </summary>
        bool ROIVisible
        { get; set; }

        /// <summary>
        /// 多ROI匹配检测模块标识—UI区分
        /// </summary>
        bool IsMulRolModule { get; set; }
    }
}
