/*
 * Describes a ring sector for drawing: the center comes from the base Shape's CenterX and CenterY,
 * the ring from an outer and an inner radius, and the arc from a start angle plus an angular
 * range. Public float fields hold the data, and the A-suffixed properties wrap them for binding,
 * raising PropertyChanged only when a value changes. The explicit IAnnularSector members widen the
 * floats to double for the renderer.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class AnnularSector : Shape, IAnnularSector
    {
        public float OuterRadius;
        public float InnerRadius;
        public float StartAngle;
        public float AngleRange;

        #region Properties Addin

        public float OuterRadiusA
        {
            get => OuterRadius;
            set
            {
                if (OuterRadius != value)
                {
                    OuterRadius = value;
                    OnPropertyChanged("OuterRadiusA");
                }
            }
        }

        public float InnerRadiusA
        {
            get => InnerRadius;
            set
            {
                if (InnerRadius != value)
                {
                    InnerRadius = value;
                    OnPropertyChanged("InnerRadiusA");
                }
            }
        }

        public float StartAngleA
        {
            get => StartAngle;
            set
            {
                if (StartAngle != value)
                {
                    StartAngle = value;
                    OnPropertyChanged("StartAngleA");
                }
            }
        }

        public float AngleRangeA
        {
            get => AngleRange;
            set
            {
                if (AngleRange != value)
                {
                    AngleRange = value;
                    OnPropertyChanged("AngleRangeA");
                }
            }
        }

        #endregion

        /// <summary>
        /// Built fresh from the inherited center fields on each read, so it reflects the current
        /// CenterX and CenterY.
        /// </summary>
        System.Windows.Point IAnnularSector.CenterPoint => new System.Windows.Point(CenterX, CenterY);

        double IAnnularSector.OuterRadius => OuterRadius;

        double IAnnularSector.InnerRadius => InnerRadius;

        double IAnnularSector.StartAngle => StartAngle;

        double IAnnularSector.AngleRange => AngleRange;
    }
}
