/*
 * Draws a curve scaled onto a 256-unit canvas and lets the user drag a marker along it to read
 * single data points. Setting DataPoints calls DoDataPointsChanged, which rescales the points into
 * InnerData, draws them, and places the marker at StartPositionX through SetPozision. Dragging
 * starts when a child area calls Doth, which captures the mouse; MouseMove then turns the pointer
 * position into a marker position until the left button is released. The ComboBox picks a key from
 * HistogramTypes and loads the matching entry of DataPointsCollection into DataPoints. SetPozision
 * needs the label to have a measured height, so the first placement can be deferred to
 * PointLable_SizeChanged.
 */
using LanvoTo.ImageView;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using Apps.Log;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Media;
using Apps.Localization;



namespace LanvoTo.Controls
{
    /// <summary>
    /// DorderixHistogram.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixHistogram : UserControl, LanvoTo.ImageView.RectangleRoi
    {
        /// <summary>
        /// Cache written by the LangType getter on every read.
        /// </summary>
        string langType;
        public DorderixHistogram()
        {
            InitializeComponent();

            Init();
        }
        #region
        public delegate void HistogramTypeSelectionChangedHandler();
        /// <summary>
        /// Init attaches the parameterless cmbHistogramTypes_SelectionChanged, so invoking this
        /// field re-applies SelectedHistogramTypeIndex to the combo and to DataPoints.
        /// </summary>
        public HistogramTypeSelectionChangedHandler HistogramTypeSelectionChanged = null;
        #endregion

        #region 变量
        /// <summary>
        /// Largest raw X and Y of DataPoints, used to scale points onto the canvas; reset to 0 when
        /// there are fewer than two points.
        /// </summary>
        double maxX;
        double maxY;
        int _selectedHistogramTypeIndex = -1;
        private double _startPositionX = 0;
        public int SelectedHistogramTypeIndex 
        {
            get { return _selectedHistogramTypeIndex; }
            set { _selectedHistogramTypeIndex = value; }
        }
        public double StartPositionX
        {
            get { return _startPositionX; }
            set 
            {
                // Out-of-range values fall back to 0 instead of being clamped: setting 300 stores
                // 0, not 255.
                if (value >= 0 && value <= 255)
                {
                    _startPositionX = value;
                }
                else
                {
                    _startPositionX = 0;
                }                
            }
        }

        public static readonly DependencyProperty HistogramTypesProperty = DependencyProperty.Register("HistogramTypes", 
                                                                                            typeof(ObservableCollection<MultiLangItem>), 
                                                                                            typeof(DorderixHistogram), 
                                                                                            new PropertyMetadata(new ObservableCollection<MultiLangItem>()));

        public ObservableCollection<MultiLangItem> HistogramTypes
        {
            get { return (ObservableCollection<MultiLangItem>)GetValue(HistogramTypesProperty); }
            set { SetValue(HistogramTypesProperty, value); }
        }

        public static readonly DependencyProperty DataPointsCollectionProperty = DependencyProperty.Register("DataPointsCollection",
                                                                                    typeof(Dictionary<string, PointCollection>),
                                                                                    typeof(DorderixHistogram),
                                                                                    new PropertyMetadata(new Dictionary<string, PointCollection>()));

        public Dictionary<string, PointCollection> DataPointsCollection
        {
            get { return (Dictionary<string, PointCollection>)GetValue(DataPointsCollectionProperty); }
            set { SetValue(DataPointsCollectionProperty, value); }
        }

        public string LangType
        {
            get
            {
                // The language is re-read from AppLocalizationService on every get, and a blank
                // result falls back to "DefaultCH".
                langType = AppLocalizationService.GetLang("Language");
                if (string.IsNullOrWhiteSpace(langType))
                {
                    return "DefaultCH";
                }
                else
                    return langType;
            }
        }
        // title
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(DorderixHistogram), new PropertyMetadata(""));

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }
        // data
        public static readonly DependencyProperty DataPointsProperty = DependencyProperty.Register("DataPoints", typeof(PointCollection), typeof(DorderixHistogram), new PropertyMetadata(null, OnDataPointsChanged));

      
        public PointCollection DataPoints
        {
            get { return (PointCollection)GetValue(DataPointsProperty); }
            set { SetValue(DataPointsProperty, value); }
        }
        private static void OnDataPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DorderixHistogram).DoDataPointsChanged();
        }

        /// <summary>
        /// DataPoints rescaled into canvas units. It is cleared and refilled on each change rather
        /// than replaced, and polyLine.Points is set to this same collection.
        /// </summary>
        PointCollection InnerData = new PointCollection();
        #endregion

        
        /// <summary>
        /// Rebuilds the drawing whenever DataPoints is replaced; at least two points are needed to
        /// draw a curve.
        /// </summary>
        void DoDataPointsChanged() 
        {
            maxX = 0;
            maxY = 0;
            if (DataPoints != null && DataPoints.Count>1)
            {                
                maxX = DataPoints.Max(r => r.X);
                maxY = DataPoints.Max(r => r.Y);
                InnerData.Clear();
                for (int i = 0; i < DataPoints.Count; i++ )
                {
                    // Each axis is stretched so its maximum lands on 256: with maxX 255 a point at
                    // X 255 maps to 256, and with maxY 1000 a Y of 500 maps to 128.
                    InnerData.Add(new Point(DataPoints[i].X * 256/ maxX, DataPoints[i].Y * 256/ maxY));
                }
                
                pathFigure.StartPoint = InnerData[0];
                PathCirle.Center = InnerData[0];
                PointLable.Text = DataPoints[0].ToString();
                PointLable.SetValue(Canvas.TopProperty, InnerData[0].Y + 5);
                PointLable.SetValue(Canvas.LeftProperty, InnerData[0].X + 5);
                polyLine.Points = InnerData;


                // SetPozision divides by maxX / 256, so it is skipped when every X is 0.
                if (maxX > 0)
                {
                    SetPozision(StartPositionX);
                    // StartPositionX is consumed only once the label has a height, which is when
                    // SetPozision actually placed the marker; otherwise PointLable_SizeChanged
                    // applies it later.
                    if (PointLable.ActualHeight > 0)
                        StartPositionX = 0;
                }
            }
            else
            {
                // With fewer than two points everything is parked at the origin and the curve is
                // removed.
                Point p = new Point(0.0,0.0);
                pathFigure.StartPoint = p;
                PathCirle.Center = p;
                PointLable.Text = p.ToString();
                PointLable.SetValue(Canvas.TopProperty, p.Y);
                PointLable.SetValue(Canvas.LeftProperty, p.X);
                polyLine.Points = null;
                move.X = 0;
                PathLine.StartPoint = p;
                PathLine.EndPoint = new Point(0, 265);
            }
  
        }
        #region 内部方法
        int curImageX = -1;
        bool isDragging = false;
        /// <summary>
        /// Element passed to Doth; curType holds its Name, and only "move" is handled while
        /// dragging.
        /// </summary>
        IArea curControl = null;
        string curType = "";
        bool isLeft = false;
        double leftPosition = 0;
        void Init()
        {
            move.Container = this;
            oldSize = PointLable.FontSize;
            HistogramTypeSelectionChanged += new HistogramTypeSelectionChangedHandler(cmbHistogramTypes_SelectionChanged);
        }

     
        double oldSize = 5; 
        /// <summary>
        /// Keeps the label's on-screen font size steady while the Viewbox scales the canvas: with
        /// view.Width 256 and viewbox width 512, scale is 0.5, the font halves and move's left
        /// margin becomes 2.
        /// </summary>
        private void Viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {                   
            double scale = 1 / (viewbox.ActualWidth / view.Width);
            double newSize = oldSize * scale;
            PointLable.FontSize = newSize;
            move.Margin = new Thickness(1 / scale,0,0,0);
        }
        /// <summary>
        /// Called by a child area to begin a drag; capturing the mouse keeps MouseMove and
        /// MouseLeftButtonUp arriving at this control even when the pointer leaves it.
        /// </summary>
        public void Doth(System.Windows.FrameworkElement rectangleArea, System.Windows.Input.MouseEventArgs e)
        {
            isDragging = true;
            curType = rectangleArea.Name;
            curControl = rectangleArea as IArea;            
            this.CaptureMouse();
        }

        private void userControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;               
                this.ReleaseMouseCapture();
            }

        }
        private void userControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {            
            if (isDragging)
            {                
                Point p = e.GetPosition(view);
                double y = 0.0;
               
                switch (curType)
                {
                    case "move":
                        // Subtracts move.CurPoint.X and adds half of move's width, then clamps the
                        // result to the canvas range 0 to 255 before positioning.
                        y = p.X - move.CurPoint.X + move.Width / 2;
                        if (y<0)
                            y= 0;
                        if (y>255)
                            y = 255;
                        if (DataPoints != null && DataPoints.Count > 1)
                        {
                            
                            if (maxX > 0)
                            {
                                SetPozision(y);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a user choice in the ComboBox. The selected value must be a key present in
        /// DataPointsCollection, because the dictionary indexer throws on a missing key.
        /// </summary>
        private void cmbHistogramTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string key = string.Empty;
            if (cmbHistogramTypes.SelectedIndex >=0 )
            {
                SelectedHistogramTypeIndex = cmbHistogramTypes.SelectedIndex;
                key = cmbHistogramTypes.SelectedValue.ToString();
            }
            if (DataPointsCollection.Count > 0 && !string.IsNullOrWhiteSpace(key))
            {
                DataPoints = DataPointsCollection[key];
            }
        }
        /// <summary>
        /// Applies SelectedHistogramTypeIndex from code. An index past the end is pulled back to
        /// the last item: index 5 with 3 types becomes 2. A negative index, or an empty
        /// HistogramTypes, leaves the key empty, so DataPoints is unchanged.
        /// </summary>
        private void cmbHistogramTypes_SelectionChanged()
        {
            string key = string.Empty;
            if (SelectedHistogramTypeIndex > 0 && SelectedHistogramTypeIndex >= HistogramTypes.Count)
            {
                SelectedHistogramTypeIndex = HistogramTypes.Count - 1;
            }
            if (SelectedHistogramTypeIndex >= 0 && SelectedHistogramTypeIndex < HistogramTypes.Count)
            {
                key = HistogramTypes[SelectedHistogramTypeIndex].Key;
                cmbHistogramTypes.Text = HistogramTypes[SelectedHistogramTypeIndex].DisplayValue;
            }            
            if (DataPointsCollection.Count > 0 && !string.IsNullOrWhiteSpace(key))
            {
                DataPoints = DataPointsCollection[key];
            }
        }

        /// <summary>
        /// Maps a canvas x position to a data index and moves the marker, guide line, circle and
        /// label there. scale = maxX / 256 converts canvas units to data units: with maxX 255 and
        /// left 127, (127 + 1) × 0.99609375 = 127.5, which floors to index 127, and the marker is
        /// drawn at 127 / scale ≈ 127.5.
        /// </summary>
        void SetPozision(double left) 
        {
            double scale = maxX / 256;

            double cuerPointX = Math.Floor((left + 1) * scale);
            // Nothing moves until the label has been measured, because its height decides whether
            // it goes above or below the point.
            if (DataPoints != null && InnerData.Count > 0 && PointLable.ActualHeight>0 && cuerPointX >= 0 && cuerPointX <= maxX)
            {
                curImageX = (int)cuerPointX;
                
                // The index is also checked against both point lists, since maxX is a data value
                // and not a count of points.
                if (curImageX < InnerData.Count && curImageX < DataPoints.Count)
                {
                    move.X = curImageX / scale;
                    PathLine.StartPoint = new Point(curImageX / scale, 0);
                    PathLine.EndPoint = new Point(curImageX / scale, 255);
                    PathCirle.Center = InnerData[curImageX];
                    PointLable.Text = DataPoints[curImageX].ToString();

                    // Raises the label above the highest ZIndex of all other canvas children so
                    // the curve and marker never cover it.
                    int index = view.Children.OfType<UIElement>().Where(x => x != PointLable).Select(x => Panel.GetZIndex(x)).Max();
                    Panel.SetZIndex(PointLable, index + 1);

                    leftPosition = InnerData[curImageX].X;
                    PointLable.SetValue(Canvas.LeftProperty, InnerData[curImageX].X + 5);
                    isLeft = false;
                    // A label that would extend past y 250 is placed above the point instead of
                    // below it.
                    if (InnerData[curImageX].Y + PointLable.ActualHeight > 250)
                    {
                        PointLable.SetValue(Canvas.TopProperty, InnerData[curImageX].Y - PointLable.ActualHeight - 5);
                    }
                    else
                    {
                        PointLable.SetValue(Canvas.TopProperty, InnerData[curImageX].Y + 5);
                    }
                }
            }   
        }
        /// <summary>
        /// Runs once, on the label's first layout, to apply the initial StartPositionX that
        /// DoDataPointsChanged could not apply without a label height; the handler then
        /// unsubscribes itself.
        /// </summary>
        private void PointLable_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            SetPozision(StartPositionX);
            if (maxX > 0)
                StartPositionX = 0;
            PointLable.SizeChanged -= PointLable_SizeChanged;
        }
        public void DoCallBack() 
        {

        }
        /// <summary>
        /// Replaces HistogramTypes with new MultiLangItem instances built from each existing Key,
        /// so the bound ComboBox receives a new collection.
        /// </summary>
        void RefreshHistogramTypes() 
        {
            ObservableCollection<MultiLangItem> newHistogramTypes=  new ObservableCollection<MultiLangItem>();
            foreach (MultiLangItem m in HistogramTypes)
            {
                newHistogramTypes.Add(new MultiLangItem(m.Key));
            }
            HistogramTypes = newHistogramTypes;
        }
        /// <summary>
        /// Replacing the item list can clear the ComboBox selection, so the stored index is
        /// restored right afterwards.
        /// </summary>
        private void cmbHistogramTypes_DropDownOpened(object sender, EventArgs e)
        {
            RefreshHistogramTypes();
            ComboBox cmb = sender as ComboBox;
            if (cmb != null)
            {
                cmb.SelectedIndex = SelectedHistogramTypeIndex;
            }
        }
        #endregion
    }
}
