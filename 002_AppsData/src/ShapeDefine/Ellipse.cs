using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    /// <summary>
    /// Ellipse overlay rotated by Angle about (CenterX, CenterY). The interface members widen the
    /// float fields to double on each read, so they always show the current field values.
    /// </summary>
    public class Ellipse: Shape,IEllipse
    {
        public float MajorRadius;
        public float MinorRadius;
        public float Angle;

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

        #endregion

        System.Windows.Point IEllipse.CenterPoint => new System.Windows.Point(CenterX, CenterY);

        double IEllipse.MajorRadius => MajorRadius;

        double IEllipse.MinorRadius => MinorRadius;

        double IEllipse.Angle => Angle;
    }
}
