/*
 * A name/value parameter item that stores a rectangle parameter as a string and ties it to an
 * image view's ROI events. Executing ValueChangedCommand asks the view to start a rectangle ROI.
 * When the view reports a ROI change while BoxA is true, the selector releases the raw ROI and
 * hands Value to onRoiChanged for Rgb24 images. It then removes that ROI and clears BoxA.
 * ImageView must be assigned before the command runs or a change arrives, because those paths use
 * it without a null check.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Apps.Interface;
using Apps.XmlParser.ParamTab;
using System.ComponentModel;
using Apps.Localization;
using Mvvm.Commands;
using System.Windows.Input;
using LanvoTo.ImageView;
using static LanvoTo.ImageView.DorderixImageView;
using System.Windows.Media;
using System.Collections.Generic;
using VM.Utility;

namespace BrivaVel.ParamTab
{
    public class RectangleSelector : NameValueItem
    {
        #region 构造函数
        /// <summary>
        /// Every new instance starts with AccessMode "RW".
        /// </summary>
        public RectangleSelector() { AccessMode = "RW"; }
        #endregion 构造函数
        #region 依赖属性注册
        /// <summary>
        /// 参数值
        /// </summary>
        public string CurValue;
        /// <summary>
        /// 参数值
        /// </summary>
        public string DefaultValue;

        /// <summary>
        /// 当前可设置值
        /// </summary>
        public string CurValueA
        {
            get { return CurValue; }
            // Only a different string raises the CurValueA notification and runs SetParamUnit, so
            // assigning the same value again does nothing.
            set { if (value != CurValue) { CurValue = value; OnPropertyChanged("CurValueA"); SetParamUnit(); } }
        }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValueA
        {
            get { return DefaultValue; }
            set { DefaultValue = value; OnPropertyChanged("DefaultValueA"); }
        }

        public bool _BoxA = false;
        public bool BoxA
        {
            get { return _BoxA; }
            set
            {
                // Notification is raised only when the flag actually flips.
                if (_BoxA != value)
                {
                    _BoxA = value;
                    OnPropertyChanged("BoxA");
                    if (null != _imageView)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        override public string Value
        {
            get
            {
                // Value reads and writes through CurValueA, so setting Value gets the same change
                // check and SetParamUnit call.
                return CurValueA;
            }
            set
            {
                CurValueA = value;
            }
        }

        LanvoTo.ImageView.DorderixImageView _imageView = null;
        public LanvoTo.ImageView.DorderixImageView ImageView
        {
            get
            {
                return _imageView;
            }
            set
            {
                if (ImageView != value)
                {
                    // Unhooking from the previous view before switching keeps the old view from
                    // still calling RoiParamChanged on this selector.
                    if (null != ImageView)
                    {
                        ImageView.OnRoiParamChange -= new RoiParamChange(this.RoiParamChanged);
                    }
                    _imageView = value;
                    OnPropertyChanged("ImageView");
                    if (null != ImageView)
                    {
                        ImageView.OnRoiParamChange += new RoiParamChange(this.RoiParamChanged);
                    }
                }
            }
        }
        void RoiParamChanged(System.Object Roi)
        {
            if (null == Roi)
            {
                return;
            }

            RectChanged(Roi);
            // Only while BoxA is set does a change finish the drawing. Resetting BoxA at the end
            // means later changes update the rectangle without repeating this step.
            if (_BoxA)
            {
                ImageView.UnPrepareRawRoi();
                Update();
                ImageView.RoiList.Remove(Roi);
                BoxA = false;
            }
        }
        void Update()
        {
            // Listeners are notified only for Rgb24 images; other pixel formats return without a
            // call.
            if (ImageView.ImageDataSource.PixelFormat != PixelFormats.Rgb24)
            {
                return;
            }
            onRoiChanged?.Invoke(Value);
        }
        /// <summary>
        /// This is called with the current Value string. The null-conditional call in Update skips
        /// it while no handler is assigned.
        /// </summary>
        public OnRoiChanged onRoiChanged;

        void RectChanged(object Roi)
        {
            if (null == Roi)
            {
                return;
            }
            DorderixCoverRoiParameter roiParam;
            if ((roiParam = Roi as DorderixCoverRoiParameter) != null)
            {
            }
        }
        #endregion 依赖属性注册
        #region 事件
        /// <summary>
        /// 完成事件
        /// </summary>
        private DelegateCommand<String> _ValueChangedCommand;

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public ICommand ValueChangedCommand
        {
            get
            {
                // The command is created on the first read and reused afterwards.
                if (_ValueChangedCommand == null)
                    _ValueChangedCommand = new DelegateCommand<String>(IsUsingCmdExecute);
                return _ValueChangedCommand;
            }
        }

        /// <summary>
        /// 属性是否显示改变
        /// </summary>
        void IsUsingCmdExecute(String e)
        {
            // This only starts a rectangle ROI on the view. The string argument is ignored, and
            // BoxA is not changed here.
            ImageView.PrepareRawRoi(RoiUIType.Rectangle);
        }
        #endregion 事件
    }
}
