/*
 * Declares the image view's bindable settings, its callback delegate types and its shared
 * constants, plus a helper class that holds zoom and pan state. It also defines a selection
 * service and a bitmap cursor wrapper. The selection service keeps no list of its own: it reads
 * and writes the IsSelected flag on each RoiParameter in its owner's RoiList. When the owner is a
 * DorderixImageView, the service reports the base selection back to it through
 * ChangeSelectedBaseROI. The cursor wrapper turns a GDI bitmap into a WPF Cursor and destroys the
 * native icon when the handle is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Apps.Data;
using Apps.Interface;
using Apps.Log;
using Apps.Localization;
using Microsoft.Win32;
using Point = System.Windows.Point;

namespace LanvoTo.ImageView
{
    /// <summary>
    /// DorderixImageView.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixImageView : UserControl, INotifyPropertyChanged, IRoiOwner
    {
        #region UI可编辑的属性
        /// <summary>
        /// 显示下方信息框的高度 ，传负值则隐藏
        /// </summary>
        public static readonly DependencyProperty SizePanelHeightProperty =
            DependencyProperty.Register("SizePanelHeight", typeof(double), typeof(DorderixImageView), new PropertyMetadata(30.0));

        /// <summary>
        /// 显示下方信息框的字大小
        /// </summary>
        public static readonly DependencyProperty SizePanelFontSizeProperty =
            DependencyProperty.Register("SizePanelFontSize", typeof(double), typeof(DorderixImageView), new PropertyMetadata(14.0));
        /// <summary>
        /// 图像上方自由放的内容
        /// </summary>
        public static readonly DependencyProperty TopContentProperty =
            DependencyProperty.Register("TopContent", typeof(object), typeof(DorderixImageView), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false. IsShowAssistCrossChanged runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsShowAssistCrossProperty =
            DependencyProperty.Register("IsShowAssistCross", typeof(bool), typeof(DorderixImageView), 
                new PropertyMetadata(false,IsShowAssistCrossChanged));

        /// <summary>
        /// ROI参数发生变化时命令
        /// </summary>
        public static readonly DependencyProperty ROIChangedCommandProperty =
            DependencyProperty.Register("ROIChangedCommand", typeof(ICommand), typeof(DorderixImageView), new PropertyMetadata(null));


        /// <summary>
        /// 绘制ROI的样式
        /// </summary>
        public static readonly DependencyProperty DrawRoiUITypeProperty =
            DependencyProperty.Register("DrawRoiUIType", typeof(RoiUIType), typeof(DorderixImageView), new PropertyMetadata(RoiUIType.Default, OnDrawRoiUITypeCahnged));
        /// <summary>
        /// 是否显示ROI
        /// </summary>
        public static readonly DependencyProperty ROIVisibleProperty =
            DependencyProperty.Register("ROIVisible", typeof(bool), typeof(DorderixImageView), new PropertyMetadata(true));

        /// <summary>
        /// ROI是否能被鼠标选中
        /// </summary>
        public static readonly DependencyProperty ROIHitTestVisibleProperty =
            DependencyProperty.Register("ROIHitTestVisible", typeof(bool), typeof(DorderixImageView), new PropertyMetadata(true, ROIHitTestVisibleChanged));
        /// <summary>
        /// Makes the ROIs selectable by mouse again by setting the hit-test property back to true.
        /// WPF calls ROIHitTestVisibleChanged only if the value was false before, so calling this
        /// while it is already true does nothing further.
        /// </summary>
        public void RoiUnLock()
        {
            ROIHitTestVisible = true;
        }

        /// <summary>
        /// 图像上粘贴打开关
        /// </summary>
        public static readonly DependencyProperty PastCopyEnableProperty =
            DependencyProperty.Register("PastCopyEnable", typeof(bool), typeof(DorderixImageView), new PropertyMetadata(true));
        /// <summary>
        /// 拖拽能否换ROI
        /// </summary>
        public static readonly DependencyProperty DragCopyEanbleProperty =
            DependencyProperty.Register("DragCopyEanble", typeof(bool), typeof(DorderixImageView), new PropertyMetadata(false));

        /// <summary>
        /// 跳点数据与取点图的图片源绑定
        /// </summary>
        public static readonly DependencyProperty PointsDataProperty =
            DependencyProperty.Register("PointsData", typeof(ObservableCollection<MVBPATMATCH_EDGEPOINT_OUT>), typeof(DorderixImageView),
                new PropertyMetadata(null, OnPointsDataChanged));
        #endregion

        #region UI可以引用的属性

        /// <summary>
        /// 绘制的图形类表
        /// </summary>
        public static readonly DependencyProperty ShapeListProperty =
            DependencyProperty.Register("ShapeList", typeof(IList), typeof(DorderixImageView), new PropertyMetadata(null, OnShapeListChanged));


        /// <summary>
        /// 当前ROI列表
        /// </summary>
        public static readonly DependencyProperty RoiListProperty =
            DependencyProperty.Register("RoiList", typeof(ObservableCollection<object>), typeof(DorderixImageView), new PropertyMetadata(new ObservableCollection<object>(), OnRoiListChanged));
        #endregion

        #region 公共数据

        /// <summary>
        /// 展示图像时绑定图像数据为图像源还是imagesource
        /// </summary>
        public static readonly DependencyProperty IsBindSourceProperty =
            DependencyProperty.Register("IsBindSource", typeof(bool), typeof(DorderixImageView), new PropertyMetadata(false));



        /// <summary>
        /// Holds a plain ImageSource. SourceChanged runs when it changes, and IsBindSource tells
        /// which of Source and ImageDataSource is the one in use.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(DorderixImageView), new PropertyMetadata(null, SourceChanged));

        /// <summary>
        /// 绑定图像数据为图像源
        /// </summary>
        public static readonly DependencyProperty ImageDataSourceProperty =
            DependencyProperty.Register("ImageDataSource", typeof(ImageData), typeof(DorderixImageView), new PropertyMetadata(null, ImageSourceChanged));

        /// <summary>
        /// 设置图片用的"提示标"的可见性。显示或者隐藏
        /// </summary>
        public static readonly DependencyProperty ElementsVisibilityProperty =
            DependencyProperty.Register("ElementsVisibility", typeof(Visibility), typeof(DorderixImageView), new PropertyMetadata(Visibility.Visible));
        #endregion

        #region 事件列表

        /// <summary>
        /// 图像缩放大小发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Tag"></param>
        public delegate void ScaleChanged(object sender, object Tag);

        /// <summary>
        /// 刷新扩展的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Tag"></param>
        public delegate void FreshExtendContent(object sender, object Tag);

        /// <summary>
        /// Lets the host supply a RoiParameter for a requested RoiUIType. The delegate returns the
        /// parameter object instead of only being notified.
        /// </summary>
        public delegate RoiParameter GetExtendROIParam(object sender, RoiUIType ROIType);

        #endregion


        #region 大小框移动变化的回调
        /// <summary>
        /// 当ROI的大小发生变化时
        /// </summary>
        public delegate void RoiSizeChange(RoiDate Date);
        /// <summary>
        /// 当ROI的参数发生变化时，将返回参数对象
        /// </summary>
        public delegate void RoiParamChange(object Date);
        /// <summary>
        /// 当图像控件中增加ROI时
        /// </summary>
        public delegate void RoiCountChanged(object Roi, EventArgs e=null);
        /// <summary>
        /// 当图像控件中有ROI删除时
        /// </summary>
        public delegate void RoiDeCountChanged(object Roi);
        /// <summary>
        /// 绘制ROI时鼠标按下触发的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void DrawRoi_MouseDownChange(object sender, MouseEventArgs e);
        /// <summary>
        /// 绘制ROI时鼠标移动触发的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void DrawRoi_MouseMoveChange(object sender, MouseEventArgs e);
        /// <summary>
        /// 绘制ROI时松开鼠标触发的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void DrawRoi_MouseUpChange(object sender, MouseEventArgs e);

        /// <summary>
        /// 绘制ROI时鼠标右键松开出发的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void DrawRoi_RightMouseUpChange(object sender, MouseEventArgs e);

        /// <summary>
        /// 当鼠标点击Roi区域时触发此函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void Roi_Click(object sender, MouseEventArgs e);
        #endregion

        #region 像素值变化的委托
        /// <summary>
        /// 当界面上鼠标所在点的像素值发生变化时，将调用此函数，并把像素信息返回给调用的对象
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public delegate void PixelChange(int X, int Y);
        #endregion

        #region 控件消息提示
        /// <summary>
        /// 控件消息提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        public delegate void ControlAlert(object sender, string msg);
        #endregion

        /// <summary>
        /// 加载图片处理信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        public delegate void SetImageEnd(object sender, string msg);

        /// <summary>
        /// Signature for notifying listeners that the selected base ROI has changed, passing the
        /// new data object.
        /// </summary>
        public delegate void SelectedBaseROIChange(object sender,object Data);

        #region Roi

        /// <summary>
        /// 黑白框的尺寸大小
        /// </summary>
        private static int OffSet = 4;
        #endregion

        /// <summary>
        /// 图像缩放和移动的对象，是否锁的目的是当两太机有相同的数据时可以锁住图像，两个控件一起动
        /// </summary>
        public class ImageLockData
        {

            /// <summary>
            /// Zoom and pan state that can be copied between two views. The fields are public so a
            /// locked partner view can read and overwrite them directly.
            /// </summary>
            public bool _bLocked;
            public double _dScale;
            public Point _tltOffset;
            public Point _offsetPoint;
            public Point _centerPonit;
            public System.Windows.Size _imageSize;

            /// <summary>
            /// Starts unlocked at scale 1 with zero offsets and a 0x0 image size, so CheckDataValid
            /// returns false until a real size is stored.
            /// </summary>
            public ImageLockData()
            {
                _bLocked = false;
                _dScale = 1d;
                _tltOffset = new Point();
                _offsetPoint = new Point();
                _centerPonit = new Point();
                _imageSize = new System.Windows.Size(0, 0);
            }
            /// <summary>
            /// The parameters come in a different order from the fields: offsetPoint, centerPoint,
            /// tltOffset. Callers must pass the points in this order or they will land in the wrong
            /// fields.
            /// </summary>
            public ImageLockData(bool bLocked, double dScale, Point offsetPoint, Point centerPoint, Point tltOffset, System.Windows.Size imageSize)
            {
                _bLocked = bLocked;
                _dScale = dScale;
                _tltOffset = tltOffset;
                _offsetPoint = offsetPoint;
                _centerPonit = centerPoint;
                _imageSize = imageSize;
            }

            /// <summary>
            /// Both dimensions must be positive. For example, 640x0 is invalid and 640x480 is
            /// valid.
            /// </summary>
            public bool CheckDataValid()
            {
                if (_imageSize.Width > 0 && _imageSize.Height > 0)
                    return true;
                else return false;
            }
        }



        /// <summary>
        /// Colors are packed as 0xRRGGBB integers, so 0x00FF00 is red 0, green 255, blue 0.
        /// </summary>
        public static int DefaultOkColor = 0x00FF00;   //默认的绿色
        public static int DefaultNgColor = 0xFFFF00;   //默认的黄色

        /// <summary>
        /// One converter shared by every instance, used to turn color values into brushes.
        /// </summary>
        private static BrushConverter brushConverter = new BrushConverter();
    }

    /// <summary>
    /// Selection here means the IsSelected flag on each RoiParameter in the owner's RoiList. Items
    /// of other types in that list are ignored by CurrentSelection.
    /// </summary>
    public class SelectionService
    {

        #region Public Methods
        /// <summary>
        /// Fails at once on a null owner, because every other member reads owner.RoiList.
        /// </summary>
        public SelectionService(IRoiOwner canvas)
        {
            if (canvas == null)
            {
                throw new Exception("canvas is null");
            }
            this.owner = canvas;
        }
        //选中 防止太机照片被选中
        public void SelectItem(object item)
        {

            RoiParameter child;
            // Single selection: every current flag is cleared before the item is added. Items that
            // are not RoiParameter leave the selection untouched.
            if ((child = item as RoiParameter) != null)
            {
                this.ClearSelection();
                this.AddToSelection(child);
            }
        }
        /// <summary>
        /// Sets the flag and then tells the owning view that this item is the new base selection.
        /// Other selected items stay selected.
        /// </summary>
        public void AddToSelection(object item)
        {
            RoiParameter child;
            if ((child = item as RoiParameter) != null)
            {
                child.IsSelected = true;
                DorderixImageView Owner;
                if( (Owner =owner as DorderixImageView) != null)
                {
                    // Tells the owning view which ROI is now the base selection. This only happens
                    // when the owner is a DorderixImageView.
                    Owner.ChangeSelectedBaseROI(child);
                }
            }
        }
        /// <summary>
        /// Only clears the flag. Unlike AddToSelection, it does not notify the owner's base
        /// selection.
        /// </summary>
        public void RemoveFromSelection(object item)
        {
            RoiParameter child;
            if ((child = item as RoiParameter) != null)
            {
                child.IsSelected = false;
            }
        }
        /// <summary>
        /// CurrentSelection builds a new list, so clearing flags while looping over it does not
        /// disturb the iteration. The owner's base ROI is not reset here.
        /// </summary>
        public void ClearSelection()
        {
            this.CurrentSelection.ForEach(delegate (RoiParameter item) {
                item.IsSelected = false;
            });
        }
        /// <summary>
        /// Sets every flag directly without calling ChangeSelectedBaseROI.
        /// </summary>
        public void SelectAll()
        {
            foreach (RoiParameter child in this.owner.RoiList)
            {
                child.IsSelected = true;
            }
        }
        /// <summary>
        /// Subscribers receive every ROI removed by a single DeleteItem call.
        /// </summary>
        public delegate void RoiDeChanged (List<RoiParameter> roiList);
        public event RoiDeChanged RoiDeChangedEvent;

        

        /// <summary>
        /// Example: A and B are selected, C is not, and multi-select is on. Deleting A removes A
        /// and resets the base ROI. CurrentSelection, rebuilt after A's removal, is then [B], so B
        /// is also removed. The event gets [A, B] and C stays. With multi-select off, only A goes.
        /// An unselected ROI is removed alone.
        /// </summary>
        public void DeleteItem(RoiParameter roi)
        {
            //删除指定的对象,删除之后开始篡改删除列表
            if (roi == null)
                return;
            owner.RoiList.Remove(roi);
            List<RoiParameter> DeList = new List<RoiParameter>();
            DeList.Add(roi);
            if (roi.IsSelected)
            {
                DorderixImageView Owner;
                if ((Owner = owner as DorderixImageView) != null)
                {
                    Owner.ChangeSelectedBaseROI(null);
                }
                if (owner.IsSelectMulRoiEnable)
                {
                    // Removing from RoiList inside this loop is fine, because CurrentSelection
                    // returned a separate list copy.
                    foreach (RoiParameter forRoi in CurrentSelection)
                    {
                        DeList.Add(forRoi);
                        owner.RoiList.Remove(forRoi);
                    }
                }
            }
            if(RoiDeChangedEvent!=null)
            {
                RoiDeChangedEvent(DeList);
            }
        }

        public void RoiSelected(object item) 
        {
            RoiParameter child;
            if ((child = item as RoiParameter) != null)
            {
                // Ctrl or Shift toggles the item only when the owner allows multi-select. Without
                // a modifier, clicking an unselected item makes it the only selection. Clicking an
                // already selected item leaves a multi-selection as it is.
                if (((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None)&&(owner.IsSelectMulRoiEnable))
                {
                    // 按下按键，进行多选操作。
                    if (child.IsSelected)
                    {
                        this.RemoveFromSelection(child);
                    }
                    else
                    {
                        this.AddToSelection(child);
                    }
                }
                else if (!child.IsSelected)
                {
                    this.SelectItem(child);
                }
            }
        }
        /// <summary>
        /// 转动画布中多个选中的可选定角度ROI的角度
        /// </summary>
        /// <param name="offset"></param>
        public void ChangeSelectedCoverRoiAngle(double offset,object roi)
        {
            //不在当前选中项目里面的ROI对象,还要绑定选择集合中选中的ROI
            foreach (var ROI in this.CurrentSelection)
            {
                // Example: a selected cover ROI at angle 30 with offset 5 becomes 35.
                DorderixCoverRoiParameter ChildROI;
                // The ROI that started the change is skipped, because it has already moved itself.
                // Applying the offset again would double it. Only DorderixCoverRoiParameter items
                // follow the change.
                if (ROI != roi && (ChildROI = ROI as DorderixCoverRoiParameter) != null)
                {
                    ChildROI.Angle += offset;
                }
            }
        }

        /// <summary>
        /// Example: another selected cover ROI with origin (10, 20) and offsets (3, -2) moves to
        /// (13, 18). The ROI passed in is skipped, because it has already moved itself.
        /// </summary>
        public void ChangeSelectedCoverRoiPosition(double xOffset,double yOffset,object roi)
        {
            //不在当前选中项目里面的ROI对象,还要绑定选择集合中选中的ROI
            foreach(var ROI in this.CurrentSelection)
            {
                DorderixCoverRoiParameter Child;
                if(ROI != roi &&(Child =ROI as DorderixCoverRoiParameter)!=null )
                {
                    // Point is a struct returned by value, so a new Point is assigned back through
                    // the property setter.
                    Point newPoint = new Point(Child.OriginPoint.X + xOffset,
                        Child.OriginPoint.Y + yOffset);
                    Child.OriginPoint = newPoint;
                }
            }
        }
        /// <summary>
        /// Rebuilt on every read. A null RoiList gives an empty list, so callers never get null.
        /// </summary>
        public List<RoiParameter> CurrentSelection
        {
            get
            {
                
                IEnumerable<RoiParameter> Ie = this.owner.RoiList?.OfType<RoiParameter>();
                List<RoiParameter> ret = Ie?.Where(p => p.IsSelected).ToList();
                if (ret == null)
                    return new List<RoiParameter>();
                return ret;
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        private IRoiOwner owner;
        #endregion
    }


    /// <summary>
    /// 对光标进行包装，图像显示用到
    /// </summary>
    class BitmapCursor : SafeHandle
    {
        #region DLL引用
        /// <summary>
        /// Frees an icon handle created by Bitmap.GetHicon. ReleaseHandle calls it.
        /// </summary>
        [DllImport("user32")]
        private static extern bool DestroyIcon(IntPtr hIcon);
        #endregion DLL引用

        #region Public Static Methods

        /// <summary>
        /// The SafeHandle is passed to WPF's interop helper, which builds a Cursor from the native
        /// icon. The handle stays alive with that Cursor.
        /// </summary>
        public static Cursor CreateBmpCursor(Bitmap cursorBitmap)
        {
            BitmapCursor safeCur = new BitmapCursor(cursorBitmap);
            return System.Windows.Interop.CursorInteropHelper.Create(safeCur);
        }

        #endregion

        #region Protected Constructors

        /// <summary>
        /// 复杂光标时的构造函数
        /// </summary>
        /// <param name="cursorBitmap"></param>
        protected BitmapCursor(Bitmap cursorBitmap)
            : base(new IntPtr(-1), true)
        {
            // The base call marks -1 as the starting value and takes ownership, so the runtime
            // will call ReleaseHandle. GetHicon creates a new native icon that must be destroyed
            // separately from the bitmap.
            handle = cursorBitmap.GetHicon();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// 获取是否无效
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                // -1 is the value that means no handle is held. It is set at construction and
                // again after release.
                return this.handle == new IntPtr(-1);
            }
        }
        #endregion

        /// <summary>
        /// The runtime calls this once, on dispose or finalization. The handle is reset to -1
        /// afterwards so the object reads as invalid.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            bool ret = DestroyIcon(this.handle);
            this.handle = new IntPtr(-1);
            return ret;
        }
    }
}
