/*
 * Wraps an ROI for events; an argument that is not an IROI leaves Roi null.
 */
using System;

namespace VMControls.RenderInterface
{
    public class RoiEventArgs : EventArgs
    {
        public RoiEventArgs(object roi)
        {
            Roi = roi as IROI;
        }

        public IROI Roi { get; private set; }
    }
}
