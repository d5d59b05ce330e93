/*
 * Describes a line segment by its start and end coordinates plus dashed and through-line flags.
 * Public fields hold the data, and A-suffixed properties wrap each one, raising PropertyChanged
 * under their own name only when the value changes. The explicit ILine members build Points from
 * the fields on each read.
 */
using System.Windows;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class Line : Shape,ILine
    {
        public float StartLineX;
        public float StartLineY;
        public float EndLineX;
        public float EndLineY;
        public bool IsDashed; /// 虚线
        public bool IsThroughLine;
        
        #region Properties Addin

        /// <summary>
        /// Assigning the public field directly, as in StartLineX = 3, changes the value with no
        /// notification. Assign through these A properties when a bound view must update.
        /// </summary>
        public float StartLineXA
        {
            get => StartLineX;
            set
            {
                if (StartLineX!=value)
                {
                    StartLineX = value;
                    OnPropertyChanged("StartLineXA");
                }
            }
        }
        public float StartLineYA
        {
            get => StartLineY;
            set
            {
                if (StartLineY!=value)
                {
                    StartLineY = value;
                    OnPropertyChanged("StartLineYA");
                }
            }
        }
        public float EndLineXA
        {
            get => EndLineX;
            set
            {
                if (EndLineX!=value)
                {
                    EndLineX = value;
                    OnPropertyChanged("EndLineXA");
                }
            }
        }
        public float EndLineYA
        {
            get => EndLineY;
            set
            {
                if (EndLineY!=value)
                {
                    EndLineY = value;
                    OnPropertyChanged("EndLineYA");
                }
            }
        }
        /// <summary>
        /// IsDashed has no ILine member, so of the two flags only IsThroughLine reaches the
        /// renderer through the interface.
        /// </summary>
        public bool IsDashedA
        {
            get => IsDashed;
            set
            {
                if (IsDashed!=value)
                {
                    IsDashed = value;
                    OnPropertyChanged("IsDashedA");
                }
            }
        }
        public bool IsThroughLineA
        {
            get => IsThroughLine;
            set
            {
                if (IsThroughLine!=value)
                {
                    IsThroughLine = value;
                    OnPropertyChanged("IsThroughLineA");
                }
            }
        }
        #endregion

        /// <summary>
        /// The float coordinates are widened to double, so StartLineX 1.5 and StartLineY 2 give
        /// Point(1.5, 2).
        /// </summary>
        System.Windows.Point ILine.StartPoint => new System.Windows.Point(StartLineX, StartLineY);

        System.Windows.Point ILine.EndPoint => new System.Windows.Point(EndLineX, EndLineY);

        bool ILine.IsThroughLine => IsThroughLine;
    }
}
