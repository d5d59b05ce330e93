/*
 * Exposes an image event that carries an object, a call for ROI visibility, and a call that picks
 * a display image by name.
 */
using System;

namespace VMControls.RenderInterface
{
    public interface IModuleResultView
    {
        event Action<object> ImageChangedEvent;

        void SetRoiVisible();
        void ImageChanged(string strDisplayImageName);
    }
}
