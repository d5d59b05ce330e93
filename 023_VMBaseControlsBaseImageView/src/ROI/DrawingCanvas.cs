/*
 * A canvas that keeps its own list of Visual objects and reports that list as its visual children,
 * so the visual tree sees only visuals added through AddVisual.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace VMBaseControls.Base.ImageView.ROI
{
    public class DrawingCanvas : Canvas
    {
        List<Visual> visuals = new List<Visual>();

        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        /// <summary>
        /// The list and the visual tree must stay in step, so every add and every remove changes
        /// both.
        /// </summary>
        public void AddVisual(Visual visual)
        {
            visuals.Add(visual);

            AddVisualChild(visual);
        }

        public void DeleteVisual(Visual visual)
        {
            visuals.Remove(visual);

            RemoveVisualChild(visual);
        }

        public void ClearVisuals()
        {
            // Each child is detached first and the list is cleared afterwards, because removing
            // items from the list inside the loop would break the enumeration.
            foreach (var item in visuals)
            {
                RemoveVisualChild(item);
            }
            visuals.Clear();
        }

    }
}
