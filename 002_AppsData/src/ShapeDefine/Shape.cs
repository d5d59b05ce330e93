/*
 * Base class for each drawable shape here. It stores the center, opacity, stroke and fill colors,
 * stroke thickness, a highlight index and tooltip text as public fields, and supplies the
 * PropertyChanged plumbing that derived classes call from their A-suffixed setters. The IShape
 * members pass these fields to the renderer under its own names.
 */
using System.ComponentModel;
using System.Windows;
using Dorderix.Xml;
using VM.PlatformSDKCS;
using VMControls.RenderInterface;

namespace Apps.Data.ShapeDefine
{
    public class Shape : BaseNode,INotifyPropertyChanged,IShape
    {
        /// <summary>
        /// Derived shapes reuse CenterX and CenterY as their anchor, for example the center of a
        /// circle or the location of a point.
        /// </summary>
        public float CenterX, CenterY;
        public double Opacity;
        public string Color, FillColor;

        /// <summary>
        /// Defaults to 1.0, so a new shape has a one-unit stroke unless set otherwise.
        /// </summary>
        public double StrokeThickness = 1.0;
        public string HighLightIndex = "";
        public string Tips;

        /// <summary>
        /// Does nothing when no handler is attached. Otherwise it raises the event with this shape
        /// as sender and the given property name.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged!=null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties Addin

        public float CenterXA
        {
            get => CenterX;
            set
            {
                if (CenterX!=value)
                {
                    CenterX = value;
                    OnPropertyChanged("CenterXA");
                }
            }
        }
        public float CenterYA
        {
            get => CenterY;
            set
            {
                if (CenterY!=value)
                {
                    CenterY = value;
                    OnPropertyChanged("CenterYA");
                }
            }
        }
        public double OpacityA
        {
            get => Opacity;
            set
            {
                if (Opacity!=value)
                {
                    Opacity = value;
                    OnPropertyChanged("OpacityA");
                }
            }
        }
        public string ColorA
        {
            get => Color;
            set
            {
                if (Color!=value)
                {
                    Color = value;
                    OnPropertyChanged("ColorA");
                }
            }
        }
        public string FillColorA
        {
            get => FillColor;
            set
            {
                if (FillColor!=value)
                {
                    FillColor = value;
                    OnPropertyChanged("FillColorA");
                }
            }
        }
        public double StrokeThicknessA
        {
            get => StrokeThickness;
            set
            {
                if (StrokeThickness != value)
                {
                    StrokeThickness = value;
                    OnPropertyChanged("StrokeThicknessA");
                }
            }
        }

        /// <summary>
        /// Color becomes the stroke and FillColor the fill, so ColorA changes the outline while
        /// FillColorA changes the interior.
        /// </summary>
        string IShape.Stroke => Color;

        double IShape.Opacity => Opacity;

        string IShape.Fill => FillColor;

        double IShape.StrokeThickness => StrokeThickness;

        string IShape.ToolTip => Tips;
        #endregion
    }
}
