/*
 * Describes a circle as the base center plus major and minor radii, with A-suffixed properties
 * that notify on change for binding.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class Circle : Shape,ICircle
    {
        public float MajorRadius;
        public float MinorRadius;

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
        #endregion

        System.Windows.Point ICircle.CenterPoint => new System.Windows.Point(CenterX,CenterY);

        /// <summary>
        /// The renderer sees only MajorRadius as the radius. MinorRadius is stored and bindable but
        /// never reaches ICircle, so radii of 10 and 4 give a radius of 10.
        /// </summary>
        double ICircle.Radius => MajorRadius;
    }
}
