/*
 * Describes an angle drawn from two line segments. Each line is given by its start and end,
 * together with their intersection point and the angle value. The float fields carry the data, and
 * each paired A property raises PropertyChanged under its own name only when the new value
 * differs. The explicit IAngleShape members give the renderer Points and a double built from those
 * fields on every read. Nothing in this class computes the intersection or the angle from the line
 * endpoints; all values are stored as given.
 */
using Dorderix.Xml;
using VMControls.RenderInterface;
using System.Windows;

namespace Apps.Data.ShapeDefine
{
    public class LineAngle : Shape, IAngleShape
    {
        #region Fields
        public float StartLine1X;
        public float StartLine1Y;
        public float EndLine1X;
        public float EndLine1Y;
        public float IntersectionX;
        public float IntersectionY;
        public float StartLine2X;
        public float StartLine2Y;
        public float EndLine2X;
        public float EndLine2Y;
        /// <summary>
        /// Stored as given and passed through IAngleShape.Angle unchanged apart from widening to
        /// double. Its unit is not fixed by this class.
        /// </summary>
        public float Angle;

        #endregion


        #region Properties Addin

        /// <summary>
        /// The comparison uses float equality, so writing 1.0f over 1.0f raises nothing, while NaN
        /// over NaN counts as a change and raises the event.
        /// </summary>
        public float StartLine1XA
        {
            get => StartLine1X;
            set
            {
                if (StartLine1X!=value)
                {
                    StartLine1X = value;
                    OnPropertyChanged("StartLine1XA");
                }
            }
        }
        public float StartLine1YA
        {
            get => StartLine1Y;
            set
            {
                if (StartLine1Y!=value)
                {
                    StartLine1Y = value;
                    OnPropertyChanged("StartLine1YA");
                }
            }
        }
        public float EndLine1XA
        {
            get => EndLine1X;
            set
            {
                if (EndLine1X!=value)
                {
                    EndLine1X = value;
                    OnPropertyChanged("EndLine1XA");
                }
            }
        }
        public float EndLine1YA
        {
            get => EndLine1Y;
            set
            {
                if (EndLine1Y!=value)
                {
                    EndLine1Y = value;
                    OnPropertyChanged("EndLine1YA");
                }
            }
        }
        /// <summary>
        /// Setting the intersection through these properties does not update Angle or the line
        /// fields, so keep them consistent when editing by hand.
        /// </summary>
        public float IntersectionXA
        {
            get => IntersectionX;
            set
            {
                if (IntersectionX!=value)
                {
                    IntersectionX = value;
                    OnPropertyChanged("IntersectionXA");
                }
            }
        }
        public float IntersectionYA
        {
            get => IntersectionY;
            set
            {
                if (IntersectionY!=value)
                {
                    IntersectionY = value;
                    OnPropertyChanged("IntersectionYA");
                }
            }
        }
        public float StartLine2XA
        {
            get => StartLine2X;
            set
            {
                if (StartLine2X!=value)
                {
                    StartLine2X = value;
                    OnPropertyChanged("StartLine2XA");
                }
            }
        }
        public float StartLine2YA
        {
            get => StartLine2Y;
            set
            {
                if (StartLine2Y!=value)
                {
                    StartLine2Y = value;
                    OnPropertyChanged("StartLine2YA");
                }
            }
        }
        public float EndLine2XA
        {
            get => EndLine2X;
            set
            {
                if (EndLine2X!=value)
                {
                    EndLine2X = value;
                    OnPropertyChanged("EndLine2XA");
                }
            }
        }
        public float EndLine2YA
        {
            get => EndLine2Y;
            set
            {
                if (EndLine2Y!=value)
                {
                    EndLine2Y = value;
                    OnPropertyChanged("EndLine2YA");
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

        System.Windows.Point IAngleShape.InitialLineStartPoint => new System.Windows.Point(StartLine1X, StartLine1Y);

        System.Windows.Point IAngleShape.InitialLineEndPoint => new System.Windows.Point(EndLine1X, EndLine1Y);

        System.Windows.Point IAngleShape.TerminalLineStartPoint => new System.Windows.Point(StartLine2X, StartLine2Y);

        System.Windows.Point IAngleShape.TerminalLineEndPoint => new System.Windows.Point(EndLine2X, EndLine2Y);

        /// <summary>
        /// The intersection is read from its own fields, not derived from the two lines.
        /// </summary>
        System.Windows.Point IAngleShape.Intersection => new System.Windows.Point(IntersectionX, IntersectionY);

        double IAngleShape.Angle => Angle;
    }
}
