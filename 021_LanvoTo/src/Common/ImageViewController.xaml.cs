/*
 * A WPF grid toolbar attached to a DorderixImageView: it builds a row of tool buttons from the
 * BarInfo entries in BarList, and it offers zoom reset, full-screen display and an inline rename
 * mode. A change to either ImageView or BarList calls AddBarItems, which rebuilds every button, so
 * nothing appears until both are set. Button types are found by reflection. Each
 * ImageViewControlButton subclass is created once as a template, matched on Itemenum, and a fresh
 * instance of the matched type is made for each bar entry. IsReName is a plain property that
 * reports its changes through PropertyChanged, not a dependency property.
 */
using LanvoTo.ImageView;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;
using Stopwatch = System.Diagnostics.Stopwatch;
using Thread = System.Threading.Thread;
using Application = System.Windows.Application;
using LanvoTo.Controls;
using System.Windows.Media.Effects;

namespace LanvoTo.Common
{
    /// <summary>
    /// ImageViewController.xaml 的交互逻辑
    /// </summary>
    public partial class ImageViewController : Grid, INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged for CLR properties such as IsReName; it does nothing when no
        /// handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Property

        public static readonly DependencyProperty TitleProperty =
         DependencyProperty.Register("Title", typeof(string), typeof(ImageViewController),
         new PropertyMetadata("Title"));
        public static readonly DependencyProperty ZoomVisibleProperty =
         DependencyProperty.Register("ZoomVisible", typeof(Visibility), typeof(ImageViewController),
         new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty TitleVisibleProperty =
         DependencyProperty.Register("TitleVisible", typeof(Visibility), typeof(ImageViewController),
         new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Width of one button column: the bar's grid width is this times the entry count, so the
        /// default 34.0 with 5 entries gives 170.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthProperty =
         DependencyProperty.Register("ColumnWidth", typeof(double), typeof(ImageViewController),
         new PropertyMetadata(34.0));
        public static readonly DependencyProperty ImageViewProperty =
         DependencyProperty.Register("ImageView", typeof(DorderixImageView), typeof(ImageViewController),
         new PropertyMetadata(null, OnImageViewChanged));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Visibility ZoomVisible
        {
            get { return (Visibility)GetValue(ZoomVisibleProperty); }
            set { SetValue(ZoomVisibleProperty, value); }
        }

        public Visibility TitleVisible
        {
            get { return (Visibility)GetValue(TitleVisibleProperty); }
            set { SetValue(TitleVisibleProperty, value); }
        }

        public double ColumnWidth
        {
            get { return (double)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        public DorderixImageView ImageView
        {
            get { return (DorderixImageView)GetValue(ImageViewProperty); }
            set { SetValue(ImageViewProperty, value); }
        }
        /// <summary>
        /// Swapping the image view rebuilds the buttons so each new button gets the new view; the
        /// old buttons are dropped by g1.Children.Clear.
        /// </summary>
        private static void OnImageViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageViewController).AddBarItems();
        }

        public IList<BarItemInfo> BarList
        {
            get { return (IList<BarItemInfo>)GetValue(BarListProperty); }
            set { SetValue(BarListProperty, value); }
        }
        public static readonly DependencyProperty BarListProperty =
         DependencyProperty.Register("BarList", typeof(IList<BarItemInfo>), typeof(ImageViewController),
         new PropertyMetadata(null, OnBarListChanged));
        private static void OnBarListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageViewController).AddBarItems();
        }

        private List<ImageViewControlButton> operitions;
        public List<ImageViewControlButton> Operitions
        {
            get
            {
                if (operitions == null)
                {
                    // Built once per controller from the assembly of the runtime type. Every
                    // subclass found there must be concrete and have a public parameterless
                    // constructor, otherwise the first access throws.
                    operitions = (from itemp in Assembly.GetAssembly(this.GetType()).GetTypes()
                                  where itemp.IsSubclassOf(typeof(ImageViewControlButton))
                                  select (ImageViewControlButton)Activator.CreateInstance(type: itemp)).ToList();
                }
                return operitions;
            }
        }

        /// <summary>
        /// Button kinds, matched against ImageViewControlButton.Itemenum when the bar is built.
        /// </summary>
        public enum BarItemenum
        {
            Arrow,
            Rectangular,
            coordinates,
            Cross,
            AssistCross,
            ClearImage

        }

        /// <summary>
        /// One bar entry: GroupName is applied only to non-simple buttons, and a null ToolTip keeps
        /// the button's own tooltip.
        /// </summary>
        public class BarItemInfo
        {
            public BarItemenum Bartype { set; get; }
            public string GroupName { set; get; }
            public string ToolTip { set; get; }
        }

        #endregion

        private void AddBarItems()
        {
            if (BarList != null && this.ImageView != null)
            {
                // Each Bartype may appear at most once: [Arrow, Cross, Arrow] throws here, before
                // g1 is touched, so the previous buttons stay in place.
                List<BarItemenum> tempList1 = new List<BarItemenum>();
                foreach (var item in BarList.Select(p => p.Bartype))
                {
                    if (tempList1.Contains(item))
                    {
                        throw new Exception("item repeated");
                    }
                    tempList1.Add(item);
                }
                // Columns count every entry, including ones no subclass matches. Those are skipped
                // below and leave an empty cell.
                g1.Width = ColumnWidth * BarList.Count;
                g1.Columns = BarList.Count;
                g1.Children.Clear();
                foreach (var item in BarList)
                {
                    ImageViewControlButton btn = null;
                    var tempbtn = Operitions.FirstOrDefault(p => p.Itemenum == item.Bartype);
                    if (tempbtn != null)
                    {
                        // A new instance per entry, because a UIElement can have only one visual
                        // parent and the template instances in Operitions must stay reusable.
                        btn = (ImageViewControlButton)Activator.CreateInstance(tempbtn.GetType());
                    }
                    if (btn != null)
                    {
                        btn.ImageView = ImageView;
                        if (!btn.IsSimpleButton)
                        {
                            btn.ItemGroupName = item.GroupName;
                            // The controller's hash code is the shared GroupName, so the
                            // non-simple buttons of this bar are grouped together and apart from
                            // buttons in other bars.
                            btn.GroupName = this.GetHashCode().ToString();
                            // Subscribed on the new buttons of each rebuild; the discarded buttons
                            // keep their subscriptions until collected.
                            btn.AfterRoiCountChanged += ImageViewControlButton_AfterRoiCountChanged;
                        }
                        if (item.ToolTip != null)
                        {
                            btn.ToolTipString = item.ToolTip;
                        }
                        g1.Children.Add(btn);
                    }
                }
            }
        }

        /// <summary>
        /// After any button reports an ROI count change, the first ArrowRadioButton in the bar is
        /// checked, returning to the arrow tool. If the bar has no arrow entry, nothing happens.
        /// </summary>
        private void ImageViewControlButton_AfterRoiCountChanged(object sender, EventArgs e)
        {
            var firstButton = g1.Children.OfType<ArrowRadioButton>().FirstOrDefault();
            if (firstButton != null)
            {
                firstButton.IsChecked = true;
            }
        }

        #region Commands

        bool _IsReName;
        /// <summary>
        /// Set true by the rename command and false by Return or by focus loss; PropertyChanged
        /// fires only on a real change.
        /// </summary>
        public bool IsReName
        {
            get { return _IsReName; }
            set
            {
                if (_IsReName != value)
                {
                    _IsReName = value;
                    this.OnPropertyChanged("IsReName");
                }
            }
        }

        private void zoomOrgBtn_Click(object sender, RoutedEventArgs e)
        {
            // Resets the view through Init; no-op without an image view.
            ImageView?.Init();
        }

        private void zoomFullBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ImageView != null)
            {
                FullScreen full = new FullScreen();
                // The dialog gets the view's DataContext so the moved view's bindings resolve the
                // same way inside it.
                full.DataContext = ImageView.DataContext;
                var p = ImageView.Parent as Grid;
                // Full screen works only when the view's parent is a Grid; otherwise the click
                // does nothing.
                if (p != null)
                {
                    p.Children.Remove(ImageView);
                    full.SetChild(ImageView);
                    // ShowDialog blocks until the window closes, and only then is the view taken
                    // back. It is re-added at the end of the parent's Children, which may differ
                    // from its original position.
                    full.ShowDialog();
                    full.RemoveChild();
                    p.Children.Add(ImageView);
                }
            }
        }
        private void OnModuleRename(object sender, RoutedEventArgs e)
        {
            IsReName = true;
        }

        private void itemName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                IsReName = false;
            }
        }
        private void itemName_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // Marks the event handled so the name TextBox shows no context menu.
            e.Handled = true;
        }
        /// <summary>
        /// Fires when the TextBox's Focusable changes, such as on entering rename mode: it gets
        /// focus and all text is selected so typing replaces the name. SelectAll runs even when
        /// Focusable turns false.
        /// </summary>
        private void itemName_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                if (txt.Focusable)
                {
                    txt.Focus();
                }
                txt.SelectAll();
            }
        }

        private void itemName_LostFocus(object sender, RoutedEventArgs e)
        {
            IsReName = false;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// InitializeComponent loads the XAML that defines g1, which AddBarItems fills.
        /// </summary>
        public ImageViewController()
        {
            InitializeComponent();
        }
    }
}
