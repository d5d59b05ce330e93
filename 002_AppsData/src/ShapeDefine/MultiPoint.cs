/*
 * Composite point shape that bundles three collections, outline points, micro points and
 * rectangles, each exposed as an ObservableCollection property that notifies on change.
 */
using System.Collections.ObjectModel;
using VMControls.RenderInterface;
using Dorderix.Xml;
using System.Xml.Serialization;

namespace Apps.Data.ShapeDefine
{
    /// <summary>
    /// 复合点
    /// </summary>
    public class MultiPoint : Shape, IMultiPoint
    {
        /// <summary>
        /// The XmlArrayItem attributes name the concrete element types Outlinepoint, MicroPoint and
        /// Rect, because the collections are typed by interface.
        /// </summary>
        [XmlArray(ElementName = "OutlinePoints"), XmlArrayItem(typeof(Outlinepoint))]
        private ObservableCollection<IOutlinePoint> outlinePoints;

        [XmlArray(ElementName = "MicroPoints"), XmlArrayItem(typeof(MicroPoint))]
        private ObservableCollection<IMicroPoint> microPoints;

        [XmlArray(ElementName = "Rectangles"), XmlArrayItem(typeof(Rect))]
        private ObservableCollection<IRectangle> rectangles;

        /// <summary>
        /// This class creates no collection, so each starts null. The setter raises PropertyChanged
        /// only when a different collection instance is assigned; items added to the current
        /// collection are reported by the collection itself.
        /// </summary>
        public ObservableCollection<IOutlinePoint> OutlinePoints
        {
            get => outlinePoints;
            set
            {
                if (outlinePoints != value)
                {
                    outlinePoints = value; OnPropertyChanged("OutlinePoints");
                }
            }
        }
        public ObservableCollection<IMicroPoint> MicroPoints
        {
            get => microPoints;
            set
            {
                if (microPoints != value)
                {
                    microPoints = value; OnPropertyChanged("MicroPoints");
                }
            }
        }
        public ObservableCollection<IRectangle> Rectangles
        {
            get => rectangles;
            set
            {
                if (rectangles != value)
                {
                    rectangles = value; OnPropertyChanged("Rectangles");
                }
            }
        }
    }
}
