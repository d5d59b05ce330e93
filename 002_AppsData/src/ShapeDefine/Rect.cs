/*
 * Rotated, skewable rectangle shape. Size, rotation and X skew live in float fields, each wrapped
 * by an A property that notifies only on change. IRectangle widens them to double for the renderer
 * and uses the base center as CenterPoint.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class Rect : Shape,IRectangle
    {
        /// <summary>
        /// Assigning these fields directly sends no change notification, so use the A properties
        /// when a bound view must update.
        /// </summary>
        public float Width;
        public float Height;
        public float Angle;
        public float SkewAngleX;

        #region Properties Addin

        public float WidthA
        {
            get => Width;
            set
            {
                if (Width!=value)
                {
                    Width = value;
                    OnPropertyChanged("WidthA");
                }
            }
        }
        public float HeightA
        {
            get => Height;
            set
            {
                if (Height!=value)
                {
                    Height = value;
                    OnPropertyChanged("HeightA");
                }
            }
        }
        public float AngleA
        {
            get => Angle;
            set
            {
                if (Angle!=value)
                {
                    Angle = value;
                    OnPropertyChanged("AngleA");
                }
            }
        }
        public float SkewAngleXA
        {
            get => SkewAngleX;
            set
            {
                if (SkewAngleX != value)
                {
                    SkewAngleX = value;
                    OnPropertyChanged("SkewAngleXA");
                }
            }
        }
        #endregion

        System.Windows.Point IRectangle.CenterPoint => new System.Windows.Point(CenterX,CenterY);

        double IRectangle.Width => Width;

        double IRectangle.Height => Height;

        double IRectangle.Angle => Angle;

        double IRectangle.SkewAngleX => SkewAngleX;

        /// <summary>
        /// No Y skew is stored, so the renderer always gets 0 here and only the X skew can be set.
        /// </summary>
        double IRectangle.SkewAngleY => 0;
    }
}
