/*
 * Holds an arc's two radii, its rotation angle and its start and end angles as public fields, with
 * A-suffixed properties that raise PropertyChanged for binding. It implements no render interface
 * of its own, only the base Shape.
 */
namespace Apps.Data.ShapeDefine
{
    public class Arc : Shape
    {
        public float MajorRadius;
        public float MinorRadius;
        public float Angle;
        public float StartAngle;
        public float EndAngle;

        #region Properties Addin

        public float MajorRadiusA
        {
            get => MajorRadius;
            set
            {
                if (MajorRadius!=value)
                {
                    MajorRadius = value;
                    OnPropertyChanged("MajorRadiusA");
                }
            }
        }

        public float MinorRadiusA
        {
            get => MinorRadius;
            set
            {
                if (MinorRadius!=value)
                {
                    MinorRadius = value;
                    OnPropertyChanged("MinorRadiusA");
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

        /// <summary>
        /// The start and end angle setters have no equality check, so each assignment raises
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        public float StartAngleA
        {
            get => StartAngle;
            set
            {
                StartAngle = value;
                OnPropertyChanged("StartAngleA");
            }
        }

        public float EndAngleA
        {
            get => EndAngle;
            set
            {
                EndAngle = value;
                OnPropertyChanged("EndAngleA");
            }
        }

        #endregion
    }
}
