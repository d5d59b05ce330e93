/*
 * Connects one region-of-interest parameter of an algorithm module to the image view shared by the
 * tab. It turns a stored byte buffer into ROI shapes drawn on the view, and turns the shapes on
 * the view back into a buffer written to the module. Reading runs GetParamUnit, GetBinaryData,
 * OnGetValueCompleted, ParseParamVal and ParseRoiProtocol, ending in AddROI. User edits arrive as
 * view events or ROI data-changed commands and end in SetValue, ReversParse and SetParamUnit. All
 * selectors of one AlgorithmTabRoot share the view, so each handles only ROIs whose UseType equals
 * its own, and detaches its handlers with RemoveListen while it changes the view's list.
 */
using Apps.Data;
using Apps.Localization;
using DaltaNor.Common;
using Mvvm.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using VM.Controls;
using VM.Core;
using VM.PlatformSDKCS;
using VMControls.Interface;
using VMControls.RenderInterface;


namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Derives from NameValueItem, whose ComName, AccessMode, NameA and GetModuleTagInfo decide
    /// where the buffer is stored and whether reading and writing are allowed.
    /// </summary>
    public class ROISelecter : NameValueItem
    {
        #region variableDefine
        #region 属性
        /// <summary>
        /// ROI绘制到RoiMaxNum时，超出最大数时，弹出CORE中最大数提示框，并显示绘图菜单条
        /// </summary>
        public int RoiMaxNum = 8;
        /// <summary>
        /// Name of a ROIUseType member, parsed into UseType by XmlLoadedTask. A null or unknown
        /// name leaves UseType at Default.
        /// </summary>
        public string SelectType = null;
        /// <summary>
        /// 绘制默认选中roi，用于自动标定
        /// </summary>
        public bool IsCurROI = true;
        /// <summary>
        /// When true, InitRoi and AddLabel give ROIs labels, and the label list is read from and
        /// written to the ComNameSeq value.
        /// </summary>
        public bool IsDisplaySeq = false;
        /// <summary>
        /// Copied onto each ROI that implements IAngleEnable when InitRoi runs. The IsBoxAngleVisA
        /// setter only stores the value and raises a notice, so ROIs already on the view keep their
        /// setting.
        /// </summary>
        public bool IsBoxAngleVis = true;
        /// <summary>
        /// InitRoi applies this as IsVisible to each ROI whose use type is not Avoid.
        /// </summary>
        public bool IsRoiVisibe { get; set; } = true;
        /// <summary>
        /// Decides whether SetImageChangeListen and RemoveImageChangeListen touch the result view's
        /// ImageChangedEvent at all.
        /// </summary>
        public bool IsListenResultView = false;
        /// <summary>
        /// 值
        /// </summary>
        private byte[] curValue;
        /// <summary>
        /// Setting the buffer only stores it and raises a notice. The view is rebuilt from it only
        /// when ParseRoiProtocol runs.
        /// </summary>
        public byte[] CurValueA
        {
            get { return curValue; }
            set { curValue = value; OnPropertyChanged("CurValueA"); }
        }
        public string DefaultValue;
        public bool FullScreenEnable = true;

        public bool FullScreenEnableA
        {
            get { return FullScreenEnable; }
            set { FullScreenEnable = value;
                OnPropertyChanged("FullScreenEnableA");
            }
        }

        public bool IsBoxAngleVisA
        {
            get { return IsBoxAngleVis; }
            set
            {
                IsBoxAngleVis = value;
                OnPropertyChanged("IsBoxAngleVisA");
            }
        }

        /// <summary>
        /// 是否是屏蔽区
        /// </summary>
        public bool IsAvoid
        {
            get
            {
                return UseType == ROIUseType.Avoid;
            }
        }

        /// <summary>
        /// 记录roi区域类型
        /// </summary>
        public string ROISelection;
        public string ROISelectionA
        {
            get { return ROISelection; }
            set 
            {
                ROISelection = value;
                OnPropertyChanged("ROISelectionA");
            }
        }
        /// <summary>
        /// 支持的ROI
        /// </summary>
        protected ROIUseType UseType = ROIUseType.Default;

        /// <summary>
        /// 图像当前宽度
        /// </summary>
        public int CurImageWidth => ImageView == null ? 0 : ImageView.ImageSourceWidth;
        /// <summary>
        /// 图像当前高度
        /// </summary>
        public int CurImageHeight => ImageView == null ? 0 : ImageView.ImageSourceHeight;

        /// <summary>
        /// 当前ROI
        /// </summary>
        public IROI CurROIData
        {
            // Only two use types yield a ROI. FullScreen with exactly one ROI returns that ROI,
            // and Custom returns the last selected one; every other case returns null. For
            // example, a Custom group of three ROIs with the first and third selected returns the
            // third.
            get
            {
                if (ROIList == null)
                    return null;
                else
                {
                    if (ROIList.Count > 0)
                    {
                        if (UseType == ROIUseType.FullScreen && ROIList.Count == 1)
                        {
                            return ROIList[0];
                        }
                        else if (UseType == ROIUseType.Custom)
                        {
                            return ROIList.LastOrDefault(p => p.IsSelected);
                        }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 所有ROI数据
        /// </summary>
        public List<IROI> ROIList => ImageView?.ROIList?.OfType<IROI>().Where(p => p.UseType == UseType).ToList() ?? new List<IROI>();

        /// <summary>
        /// Cached parent root. RemoveListen resets it, so the next read of Root looks it up again.
        /// </summary>
        private AlgorithmTabRoot _Root;
        /// <summary>
        /// Remembers that Assist0 was true on the last gated update. ImageChanged and
        /// UpdateRoiBySelf use it to run one more refresh after the flag turns false, and then
        /// stop.
        /// </summary>
        private bool IsAssistStart = false;

        /// <summary>
        /// 根节点
        /// </summary>
        private AlgorithmTabRoot Root
        {
            get
            {
                if (_Root == null)
                {
                    _Root = GetParentNode<AlgorithmTabRoot>();
                }
                return _Root;
            }
        }
        /// <summary>
        /// 图像区域
        /// </summary>
        public IImageViewBox ImageView => Root.ImageViewObject;
        #endregion

        #region ROI类型

        /// <summary>
        /// Drawing-tool toggles, one per shape button. DoRadioButton clears the others when one is
        /// chosen, and SelectNone clears them all.
        /// </summary>
        protected bool FullScreen;
        protected bool Box;
        protected bool DoubleBox;
        protected bool QuadraBox;
        protected bool SectorRing;
        protected bool Sector;
        protected bool SectorRing2;
        protected bool Polygon;
        protected bool LineCaliper;
        protected bool CircleCaliper;
        protected bool Point;
        protected bool Line;
        protected bool CircleMes;
        protected bool SectorCaliper;

        /// <summary>
        /// Flags that mark the type of the current ROI. SelectRoiIcon sets them and ClearSelected
        /// resets them together.
        /// </summary>
        private bool FullScreen_ModuleEnable;
        private bool Box_ModuleEnable;
        private bool DoubleBox_ModuleEnable;
        private bool QuadraBox_ModuleEnable;
        private bool SectorRing_ModuleEnable;
        private bool SectorRing2_ModuleEnable;
        private bool Polygon_ModuleEnable;
        private bool LineCaliper_ModuleEnable;
        private bool CircleCaliper_ModuleEnable;
        private bool Point_ModuleEnable;
        private bool Line_ModuleEnable;
        private bool CircleMes_ModuleEnable;
        private bool Sector_ModuleEnable;
        private bool SectorCaliper_ModuleEnable;

        /// <summary>
        /// Each A property wraps one field and raises PropertyChanged under its own name. The
        /// fields themselves raise nothing when written directly.
        /// </summary>
        public bool FullScreenA
        {
            get { return FullScreen; }
            set { FullScreen = value; OnPropertyChanged("FullScreenA"); }
        }

        public bool BoxA
        {
            get { return Box; }
            set { Box = value; OnPropertyChanged("BoxA"); }
        }

        public bool DoubleBoxA
        {
            get { return DoubleBox; }
            set { DoubleBox = value; OnPropertyChanged("DoubleBoxA"); }
        }

        public bool QuadraBoxA
        {
            get { return QuadraBox; }
            set { QuadraBox = value; OnPropertyChanged("QuadraBoxA"); }

        }

        public bool SectorRingA
        {
            get { return SectorRing; }
            set { SectorRing = value; OnPropertyChanged("SectorRingA"); }

        }

        public bool SectorRing2A
        {
            get { return SectorRing2; }
            set { SectorRing2 = value; OnPropertyChanged("SectorRing2A"); }
        }

        public bool PolygonA
        {
            get { return Polygon; }
            set { Polygon = value; OnPropertyChanged("PolygonA"); }
        }

        public bool LineCaliperA
        {
            get { return LineCaliper; }
            set { LineCaliper = value; OnPropertyChanged("LineCaliperA"); 
            }
        }

        public bool CircleCaliperA
        {
            get { return CircleCaliper; }
            set { CircleCaliper = value; OnPropertyChanged("CircleCaliperA"); }
        }

        public bool PointA
        {
            get { return Point; }
            set { Point = value; OnPropertyChanged("PointA"); }
        }

        public bool LineA
        {
            get { return Line; }
            set { Line = value; OnPropertyChanged("LineA"); }
        }

        public bool CircleMesA
        {
            get { return CircleMes; }
            set { CircleMes = value; OnPropertyChanged("CircleMesA"); }
        }

        public bool SectorA
        {
            get { return Sector; }
            set { Sector = value; OnPropertyChanged("SectorA"); }
        }

        public bool SectorCaliperA
        {
            get { return SectorCaliper; }
            set { SectorCaliper = value; OnPropertyChanged("SectorCaliperA"); }
        }

        public bool FullScreen_ModuleEnableA
        {
            get { return FullScreen_ModuleEnable; }
            set { FullScreen_ModuleEnable = value; OnPropertyChanged("FullScreen_ModuleEnableA"); }
        }

        /// <summary>
        /// Several of these are virtual so a derived selector can override them. ClearSelected and
        /// SelectRoiIcon go through the properties, so overrides see every change.
        /// </summary>
        public virtual bool BoxEnable_ModuleEnableA
        {
            get { return Box_ModuleEnable; }
            set { Box_ModuleEnable = value; OnPropertyChanged("BoxEnable_ModuleEnableA"); }
        }
        public bool DoubleBoxEnable_ModuleEnableA
        {
            get { return DoubleBox_ModuleEnable; }
            set { DoubleBox_ModuleEnable = value; OnPropertyChanged("DoubleBoxEnable_ModuleEnableA"); }
        }
        public bool QuadraBoxEnable_ModuleEnableA
        {
            get { return QuadraBox_ModuleEnable; }
            set { QuadraBox_ModuleEnable = value; OnPropertyChanged("QuadraBoxEnable_ModuleEnableA"); }
        }
        public virtual bool SectorRingEnable_ModuleEnableA
        {
            get { return SectorRing_ModuleEnable; }
            set { SectorRing_ModuleEnable = value; OnPropertyChanged("SectorRingEnable_ModuleEnableA"); }

        }
        public bool SectorRing2Enable_ModuleEnableA
        {
            get { return SectorRing2_ModuleEnable; }
            set { SectorRing2_ModuleEnable = value; OnPropertyChanged("SectorRing2Enable_ModuleEnableA"); }
        }
        public virtual bool PolygonEnable_ModuleEnableA
        {
            get { return Polygon_ModuleEnable; }
            set { Polygon_ModuleEnable = value; OnPropertyChanged("PolygonEnable_ModuleEnableA"); }

        }
        public virtual bool LineCaliper_ModuleEnableA
        {
            get { return LineCaliper_ModuleEnable; }
            set
            {
                LineCaliper_ModuleEnable = value; OnPropertyChanged("LineCaliper_ModuleEnableA");
            }
        }
        public virtual bool CircleCaliper_ModuleEnableA
        {
            get { return CircleCaliper_ModuleEnable; }
            set { CircleCaliper_ModuleEnable = value; OnPropertyChanged("CircleCaliper_ModuleEnableA"); }
        }
        public virtual bool Point_ModuleEnableA
        {
            get { return Point_ModuleEnable; }
            set { Point_ModuleEnable = value; OnPropertyChanged("Point_ModuleEnableA"); }
        }
        public virtual bool Line_ModuleEnableA
        {
            get { return Line_ModuleEnable; }
            set { Line_ModuleEnable = value; OnPropertyChanged("Line_ModuleEnableA"); }
        }
        public virtual bool CircleMes_ModuleEnableA
        {
            get { return CircleMes_ModuleEnable; }
            set { CircleMes_ModuleEnable = value; OnPropertyChanged("CircleMes_ModuleEnableA"); }
        }
        public virtual bool SectorEnable_ModuleEnableA
        {
            get { return Sector_ModuleEnable; }
            set { Sector_ModuleEnable = value; OnPropertyChanged("SectorEnable_ModuleEnableA"); }
        }
        public virtual bool SectorCaliper_ModuleEnableA
        {
            get { return SectorCaliper_ModuleEnable; }
            set { SectorCaliper_ModuleEnable = value; OnPropertyChanged("SectorCaliper_ModuleEnableA"); }
        }

        /// <summary>
        /// 清空ROI选中状态
        /// </summary>
        private void ClearSelected()
        {
            FullScreen_ModuleEnableA = false;
            BoxEnable_ModuleEnableA = false;
            DoubleBoxEnable_ModuleEnableA = false;
            QuadraBoxEnable_ModuleEnableA = false;
            SectorRingEnable_ModuleEnableA = false;
            SectorRing2Enable_ModuleEnableA = false;
            PolygonEnable_ModuleEnableA = false;
            LineCaliper_ModuleEnableA = false;
            CircleCaliper_ModuleEnableA = false;
            Point_ModuleEnableA = false;
            Line_ModuleEnableA = false;
            CircleMes_ModuleEnableA = false;
            SectorEnable_ModuleEnableA = false;
            SectorCaliper_ModuleEnableA = false;
        }

        /// <summary>
        /// Internal and virtual because ValueChangedCmdExecute calls it on the other selectors of
        /// the same tab to drop their tool choice when one button is pressed.
        /// </summary>
        internal virtual void SelectNone()
        {
            FullScreenA = false;
            BoxA = false;
            DoubleBoxA = false;
            QuadraBoxA = false;
            SectorRingA = false;
            SectorA = false;
            SectorRing2A = false;
            PolygonA = false;
            LineCaliperA = false;
            CircleCaliperA = false;
            PointA = false;
            LineA = false;
            CircleMesA = false;
            SectorCaliperA = false;

        }

        #endregion
        #endregion

        #region roi协议解析

        /// <summary>
        /// Filled by GetStructBytes with raw payloads grouped by record type, in buffer order.
        /// UpdateRoi removes entries from these lists as it matches them to ROIs.
        /// </summary>
        private Dictionary<ROIType, List<byte[]>> RoiByteData = new Dictionary<ROIType, List<byte[]>>();
        /// <summary>
        /// 获取参数协议转换成字节
        /// </summary>
        /// <returns></returns>
        private byte[] ReversParse()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);
                foreach (var item in ROIList.OfType<IROI>())
                {
                    byte[] bytes;
                    if (item is RectROIModel rect)
                        bytes = rect.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is CircleROIModel circle)
                        bytes = circle.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is SectorROIModel sector)
                        bytes = sector.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is PolygonROIModel polygon)
                        bytes = polygon.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is CircleCaliperROIModel circleCaliper)
                        bytes = circleCaliper.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is LineCaliperROIModel lineCaliper)
                        bytes = lineCaliper.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is SectorCaliperROIModel sectorCaliper)
                        bytes = sectorCaliper.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is PointROIModel point)
                        bytes = point.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is LineROIModel line)
                        bytes = line.GetParseBytes(CurImageWidth, CurImageHeight);
                    else if (item is CircleMesROIModel circleMes)
                        bytes = circleMes.GetParseBytes(CurImageWidth, CurImageHeight);
                    else
                        bytes = new byte[] { };
                    // Empty results add nothing, so an unrecognised ROI leaves no bytes behind in
                    // the buffer.
                    if (bytes.Length == 0)
                        continue;
                    writer.Write(bytes);
                }
                // With no ROI the buffer would be empty, so a two-byte record is written instead.
                // The first byte is 0 for an avoid selector and 1 otherwise. ParseRoiProtocol
                // reads a record only when at least two bytes are left, so this record is always
                // read back.
                if (ROIList.Count < 1)
                {
                    if (UseType == ROIUseType.Avoid)
                    {
                        writer.Write((byte)0);
                        writer.Write((byte)0);
                    }
                    else
                    {
                        writer.Write((byte)1);
                        writer.Write((byte)0);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 解析协议刷新界面
        /// </summary>
        private void ParseRoiProtocol()
        {
            if (CurValueA != null)
            {
                bool isFirstAssist = true;
                // Buffers longer than 22 bytes clear isFirstAssist, so the SeqBox flag passed to
                // GetIROI is false for them. Shorter buffers pass whether ROISelectionA contains
                // the SeqBox name.
                if(CurValueA.Length > 22)
                {
                    isFirstAssist = false;
                }
                using (MemoryStream ms = new MemoryStream(CurValueA))
                {
                    BinaryReader reader = new BinaryReader(ms);
                    // The loop needs two bytes left for the type and code header. A 2-byte buffer
                    // runs it once, and in a 3-byte buffer the last byte is never read as a
                    // header. A type value outside the switch reads no payload, so the next pass
                    // treats the following two bytes as a new header.
                    while (ms.Position < CurValueA.Length - 1)
                    {
                        Byte type = reader.ReadByte();
                        byte code = reader.ReadByte();
                        switch ((ROIType)type)
                        {
                            case ROIType.Avoid:
                            // Avoid and FullScreen records carry no payload. They remove the
                            // view's ROIs of this group through ClearRoi when any are present.
                            case ROIType.FullScreen:
                                //清空绘画区域
                                if (ROIList.Count > 0)
                                {
                                    ClearRoi();
                                }
                                break;
                            case ROIType.Box:
                                // Fixed-size shapes read exactly Marshal.SizeOf of their struct.
                                // ReadBytes returns fewer bytes at the end of the stream, and
                                // those are passed on as they are.
                                int len = Marshal.SizeOf(typeof(ROIBox));
                                byte[] rectData = reader.ReadBytes(len);
                                ROIBox rectstruct = ExternalCallHelper.BytesToStruct<ROIBox>(rectData, 0, rectData.Length);
                                // The two flags choose the box variant: the LineBox name in
                                // ROISelectionA, and the SeqBox name only while isFirstAssist
                                // holds.
                                IROI rectroi = rectstruct.GetIROI(CurImageWidth, CurImageHeight, ROISelectionA.Contains(RoiType.LineBox.ToString()),isFirstAssist&&ROISelectionA.Contains(RoiType.SeqBox.ToString()));
                                AddROI(rectroi);
                                break;

                            case ROIType.SectorRing:
                                len = Marshal.SizeOf(typeof(ROISectorRing));
                                var ringData = reader.ReadBytes(len);
                                ROISectorRing ring = ExternalCallHelper.BytesToStruct<ROISectorRing>(ringData, 0, ringData.Length);
                                IROI ringRoi = ring.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(ringRoi);
                                break;
                            case ROIType.Polygon:
                                // A polygon payload starts with a UInt32 point count followed by
                                // two floats per point. The position is rewound so the count stays
                                // inside the slice that is read. Three points take 3*8+4 = 28
                                // bytes.
                                long itemp = ms.Position;
                                UInt32 count = reader.ReadUInt32();
                                ms.Position = itemp;
                                var polygonData = reader.ReadBytes(((int)count) * 8 + 4);
                                ROIPolygon polygonStruct = GetPolygonStruct(polygonData);
                                IROI polygonRoi = polygonStruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(polygonRoi);
                                break;
                            case ROIType.LineCaliper:
                                len = Marshal.SizeOf(typeof(ROILineCaliper));
                                var lineData = reader.ReadBytes(len);
                                ROILineCaliper lineCaliperstruct = ExternalCallHelper.BytesToStruct<ROILineCaliper>(lineData, 0, lineData.Length);
                                IROI lineRoi = lineCaliperstruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(lineRoi);
                                break;
                            case ROIType.CircleCaliper:
                                len = Marshal.SizeOf(typeof(ROICircleCaliper));
                                var circleData = reader.ReadBytes(len);
                                ROICircleCaliper circleCaliperstruct = ExternalCallHelper.BytesToStruct<ROICircleCaliper>(circleData, 0, circleData.Length);
                                IROI circleRoi = circleCaliperstruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(circleRoi);
                                break;
                            case ROIType.SectorCaliper:
                                len = Marshal.SizeOf(typeof(ROISectorCaliper));
                                var sectorCaliperData = reader.ReadBytes(len);
                                ROISectorCaliper sectorCaliperstruct = ExternalCallHelper.BytesToStruct<ROISectorCaliper>(sectorCaliperData, 0, sectorCaliperData.Length);
                                IROI sectorCaliperRoi = sectorCaliperstruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(sectorCaliperRoi);
                                break;
                            case ROIType.Point:
                                len = Marshal.SizeOf(typeof(ROIPoint));
                                var pointData = reader.ReadBytes(len);
                                ROIPoint pointstruct = ExternalCallHelper.BytesToStruct<ROIPoint>(pointData, 0, pointData.Length);
                                IROI pointRoi = pointstruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(pointRoi);
                                break;
                            case ROIType.Line:
                                len = Marshal.SizeOf(typeof(ROILine));
                                var linedata = reader.ReadBytes(len);
                                ROILine linestruct = ExternalCallHelper.BytesToStruct<ROILine>(linedata, 0, linedata.Length);
                                IROI lineroi = linestruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(lineroi);
                                break;
                            case ROIType.CircleMes:
                                len = Marshal.SizeOf(typeof(ROICicleMes));
                                var circleMesdata = reader.ReadBytes(len);
                                ROICicleMes circleMesstruct = ExternalCallHelper.BytesToStruct<ROICicleMes>(circleMesdata, 0, circleMesdata.Length);
                                IROI circleMesroi = circleMesstruct.GetIROI(CurImageWidth, CurImageHeight);
                                AddROI(circleMesroi);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 初始化ROI数据
        /// </summary>
        private void ResetRoi()
        {
            //从core读取数据
            IUserBytesData info = GetModuleTagInfo();
            CurValueA = (byte[])info[ComName];
            ClearRoi();
            ParseRoiProtocol();
            ClearSelected();
            IsCurROIA = false;
        }

        /// <summary>
        /// 仅获取结构体协议
        /// </summary>
        private void GetStructBytes()
        {
            IUserBytesData info = GetModuleTagInfo();
            CurValueA = (byte[])info[ComName];
            RoiByteData.Clear();
            if (CurValueA != null)
            {
                using (MemoryStream ms = new MemoryStream(CurValueA))
                {
                    BinaryReader reader = new BinaryReader(ms);
                    while (ms.Position < CurValueA.Length - 1)
                    {
                        ROIType type = (ROIType)reader.ReadByte();
                        byte code = reader.ReadByte();
                        // A new list is made on every pass but kept only when the type has no
                        // entry yet. Otherwise the existing list receives the payload.
                        List<byte[]> bytes = new List<byte[]>();
                        if (!RoiByteData.ContainsKey(type))
                        {
                            RoiByteData.Add(type, bytes);
                        }
                        else
                        {
                            bytes = RoiByteData[type];
                        }
                        switch (type)
                        {
                            case ROIType.Avoid:
                            case ROIType.FullScreen:
                                break;
                            case ROIType.Box:
                                int len = Marshal.SizeOf(typeof(ROIBox));
                                byte[] rectData = reader.ReadBytes(len);
                                bytes.Add(rectData);
                                break;

                            case ROIType.SectorRing:
                                len = Marshal.SizeOf(typeof(ROISectorRing));
                                var ringData = reader.ReadBytes(len);
                                bytes.Add(ringData);
                                break;
                            case ROIType.Polygon:
                                long itemp = ms.Position;
                                UInt32 count = reader.ReadUInt32();
                                ms.Position = itemp;
                                var polygonData = reader.ReadBytes(((int)count) * 8 + 4);
                                bytes.Add(polygonData);
                                break;
                            case ROIType.LineCaliper:
                                len = Marshal.SizeOf(typeof(ROILineCaliper));
                                var lineData = reader.ReadBytes(len);
                                bytes.Add(lineData);
                                break;
                            case ROIType.CircleCaliper:
                                len = Marshal.SizeOf(typeof(ROICircleCaliper));
                                var circleData = reader.ReadBytes(len);
                                bytes.Add(circleData);
                                break;
                            case ROIType.Point:
                                len = Marshal.SizeOf(typeof(ROIPoint));
                                var pointData = reader.ReadBytes(len);
                                bytes.Add(pointData);
                                break;
                            case ROIType.Line:
                                len = Marshal.SizeOf(typeof(ROILine));
                                var lineBytes = reader.ReadBytes(len);
                                bytes.Add(lineBytes);
                                break;
                            case ROIType.CircleMes:
                                len = Marshal.SizeOf(typeof(ROICicleMes));
                                var circleMesData = reader.ReadBytes(len);
                                bytes.Add(circleMesData);
                                break;
                            case ROIType.SectorCaliper:
                                len = Marshal.SizeOf(typeof(ROISectorCaliper));
                                var sectorCaliperData = reader.ReadBytes(len);
                                bytes.Add(sectorCaliperData);
                                break;
                        }
                    }
                }
            }
        }

        #endregion

        #region ROI响应

        /// <summary>
        /// ROI选中回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoiSelect(object sender, RoiEventArgs e)
        {
            if (e.Roi == null)
            {
                return;
            }
            var roi = e.Roi;
            //一个模块同时允许多种类的ROI时需处理before
            if (roi.UseType == ROIUseType.Avoid && UseType == ROIUseType.Custom)
            {
                ClearSelected();
                return;
            }
            // e.Roi must not be null for CheckRoi, which is why the null test above comes first.
            if (!CheckRoi(e))
            {
                return;
            }
            // isCurRoi is the IsCurROI value captured at load. If it was false, selecting a ROI
            // does not turn the current-ROI state on.
            if(isCurRoi)
            IsCurROIA = true;
            ClearSelected();
            SelectRoiIcon(e.Roi);
        }

        /// <summary>
        /// ROI删除回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoiDelete(object sender, RoiEventArgs e)
        {
            if (!CheckRoi(e))
            {
                return;
            }
            SetValue();
        }

        /// <summary>
        /// 检查新增或者删除的ROI是否被处理
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CheckRoi(RoiEventArgs e)
        {
            bool deal = true;
            var roi = e.Roi;
            if (roi.UseType == ROIUseType.Default)
            {
                deal = false;
            }
            //一个节点同时允许自定义与屏蔽时处理另一个节点触发的事件
            else if (roi.UseType != UseType)
            {
                deal = false;
            }
            AlgorithmTabRoot algorithmTabRoot = GetTopBaseNode() as AlgorithmTabRoot;
            if (algorithmTabRoot == null)
            {
                deal = false;
            }
            return deal;
        }

        /// <summary>
        /// roi添加回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RoiAdd(object sender, RoiEventArgs e)
        {
            try
            {
                if (!CheckRoi(e))
                {
                    return;
                }
                if (ROIList.Count > RoiMaxNum)
                {
                    RemoveROI(e.Roi);
                    EndDawRoi();
                    DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ParamSet"), AppLocalizationService.GetLang("Lang_RoiMaxNumLimit"), MessageIcons.Error, false);
                    return;
                }
                //单ROI模块需处理before
                if (UseType == ROIUseType.FullScreen)
                {
                    ClearRoi();
                    AddROI(e.Roi);
                }
                else
                {
                    InitRoi(e.Roi);
                }
                // The label is set before SetValue so that SetRoiSeq stores it. SetValue then
                // rewrites the buffer, and EndDawRoi leaves drawing mode.
                AddLabel(e.Roi);
                SetValue();
                EndDawRoi();
            }
            catch (Exception ex)
            {
                Apps.Log.LogHelper.Error("Message:" + ex.Message + "StackTrace:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// ROI属性改变回调
        /// </summary>
        /// <param name="roi"></param>
        private void RoiParamChange(IROI roi)
        {
            SetValue();
        }
        #endregion

        #region 添加ROI
        /// <summary>
        /// 清空Roi
        /// </summary>
        protected void ClearRoi()
        {
            if (ImageView == null || ImageView.ROIList == null)
            {
                return;
            }
            RemoveListen();
            // The ROIs are copied into a separate list first because the loop removes them from
            // the view's own list.
            List<object> rois = new List<object>();
            if(UseType == ROIUseType.FullScreen || UseType == ROIUseType.Custom)
            {
                rois = new List<object>(ImageView.ROIList.OfType<IROI>().Where(p=>p.UseType == ROIUseType.FullScreen || p.UseType == ROIUseType.Custom));
            }
            else
            {
                rois = new List<object>(ROIList);
            }
            foreach (IROI roi in rois)
            {
                ImageView.ROIList.Remove(roi);
            }
            RegisterListen();

        }

        /// <summary>
        /// Prepares the ROI with InitRoi, then adds it to the view with listeners detached, so an
        /// add event raised by the view does not run RoiAdd for ROIs loaded from the buffer. A
        /// missing view or list is logged and the ROI is not added.
        /// </summary>
        protected virtual void AddROI(IROI roiParameter)
        {
            try
            {
                InitRoi(roiParameter);
                RemoveListen();
                if (ImageView == null)
                {
                    Log.LogHelper.Error("ImageView is null,module name is:" + Root.OwnerTypeName);
                }
                else if (ImageView.ROIList == null)
                {
                    Log.LogHelper.Error("ImageView.ROIList is null,module name is:" + Root.OwnerTypeName);
                }
                else
                {
                    ImageView.ROIList.Add(roiParameter);
                }
                RegisterListen();
            }
            catch (Exception e)
            {
                Apps.Log.LogHelper.Error("Message:" + e.Message + "StackTrace:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Stamps this selector's use type and settings onto a ROI. With IsDisplaySeq, the label
        /// comes from RoiSeq at the index equal to the current count, or is count+1 as text when
        /// RoiSeq is shorter. With two ROIs and RoiSeq {"A","B","C"} the label is "C"; with an
        /// empty RoiSeq it is "3".
        /// </summary>
        protected virtual void InitRoi(IROI roiParameter)
        {
            roiParameter.UseType = UseType;
            if (IsDisplaySeq)
            {
                if (ROIList.Count < RoiSeq.Length)
                {
                    roiParameter.Label = RoiSeq[ROIList.Count];
                }else
                {
                    roiParameter.Label = (ROIList.Count + 1).ToString();
                }
            }
            // Avoid ROIs keep whatever visibility they already had.
            if (roiParameter.UseType != ROIUseType.Avoid)
            {
                roiParameter.IsVisible = IsRoiVisibe;
            }
            if(roiParameter is IAngleEnable rect)
            {
                rect.IsAngleEnable = IsBoxAngleVisA;
            }
            // A new command is created on every call, replacing any earlier one on the same ROI.
            roiParameter.DataChangedCommand = new DelegateCommand<IROI>(RoiParamChange);
        }

        /// <summary>
        /// Listeners are detached so that taking the rejected ROI off the view does not reach
        /// RoiDelete.
        /// </summary>
        private void RemoveROI(IROI roiParameter)
        {
            RemoveListen();
            ImageView.ROIList.Remove(roiParameter);
            RegisterListen();
        }

        /// <summary>
        /// Cancels the view's drawing mode and clears all tool toggles, so no button stays pressed.
        /// </summary>
        private void EndDawRoi()
        {
            ImageView.UnPrepareRawRoi();
            SelectNone();
        }

        #endregion

        #region 当前roi
        /// <summary>
        /// The getter is true only when IsCurROI is set and, if a view exists, the view shows ROIs
        /// and holds an image. The setter stores IsCurROI alone, so reading back right after
        /// writing true can give false.
        /// </summary>
        public bool IsCurROIA
        {
            get
            {
                if(ImageView != null)
                {
                    return IsCurROI && ImageView.ROIVisible && ImageView.ImageDataSource != null;
                }
                return IsCurROI;
            }
            set
            {
                IsCurROI = value;
                OnPropertyChanged("IsCurROIA");
            }
        }
        #endregion

        #region 设置参数
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <returns></returns>
        public override int SetParamUnit()
        {
            if (string.IsNullOrEmpty(AccessMode) || !AccessMode.ToLower().Contains("w"))
            {
                OnSetValueCompleted(false);
                return -2;
            }
            return SetBinaryData(CurValueA);
        }

        /// <summary>
        /// 设置二进制参数
        /// </summary>
        /// <returns></returns>
        public int SetBinaryData(byte[] value)
        {
            try
            {
                Log.LogHelper.objLog.Info("ComName：" + ComName);
                MyItemState = ItemState.Uninitial;
                IUserBytesData tagInerface = GetModuleTagInfo();
                tagInerface[ComName] = value;
                OnSetValueCompleted(true);
                return 0;
            }
            catch (Exception ex)
            {
                Log.LogHelper.Error("设置参数：" + ComName + "失败：" + ex.Message);
                MyItemState = ItemState.SetFailed;
                OnSetValueCompleted(false);
                return -1;
            }
        }

        /// <summary>
        /// Shared end of every user edit: refresh the type flags, rebuild the buffer from the view,
        /// store it, record the image size, push the buffer to the module and store the labels. The
        /// image size is written before the buffer and the labels after it.
        /// </summary>
        private void SetValue()
        {
            SelectRoiIcon();
            var pValue = ReversParse();
            CurValueA = pValue;
            SetImageSize();
            SetParamUnit();
            SetRoiSeq();
        }
        #endregion

        #region 获取参数
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public override int GetParamUnit()
        {
            if (string.IsNullOrEmpty(AccessMode) || !AccessMode.ToLower().Contains("r") )
            {
                OnGetValueCompleted(false);
                return -2;
            }
            return GetBinaryData();
        }
        /// <summary>
        /// 获取二进制参数
        /// </summary>
        /// <returns></returns>
        public int GetBinaryData()
        {
            try
            {
                MyItemState = ItemState.Uninitial;
                IUserBytesData tagInerface = GetModuleTagInfo();
                CurValueA = (byte[])tagInerface[ComName];
                Log.LogHelper.objLog.Info("ComName：" + ComName);
                OnGetValueCompleted(true);
                return 0;
            }
            catch (Exception ex)
            {
                Log.LogHelper.Error("获取参数：" + ComName + "失败：" + ex.Message);
                MyItemState = ItemState.GetFailed;
                OnGetValueCompleted(false);
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// With no ROI, the FullScreen flag marks the state. Otherwise the last selected ROI is
        /// used. A Custom selector with none selected sets no flag, while other use types fall back
        /// to the last ROI.
        /// </summary>
        private void SelectRoiIcon()
        {
            ClearSelected();
            if(ROIList.Count < 1)
            {
                FullScreen_ModuleEnableA = true;
                return;
            }
            var roi = ROIList.LastOrDefault(p => p.IsSelected);
            if (roi == null && UseType != ROIUseType.Custom)
            {
                roi = ROIList.LastOrDefault();
            }
            if (roi != null)
            {
                SelectRoiIcon(roi);
            }
        }

        private bool IsDoubleBox => ROISelection.Contains("DoubleBox");

        /// <summary>
        /// Maps a tool button to the model type the view should draw. FullScreen, DoubleBox,
        /// QuadraBox and Default give null. Sector maps to SectorROIModel, while SectorRing maps to
        /// CircleROIModel.
        /// </summary>
        protected Type GetRoiModelType(RoiType roiType)
        {
            switch (roiType)
            {
                case RoiType.Box:
                    return typeof(RectROIModel);
                case RoiType.SectorRing:
                    return typeof(CircleROIModel);
                case RoiType.Polygon:
                    return typeof(PolygonROIModel);
                case RoiType.Sector:
                    return typeof(SectorROIModel);
                case RoiType.CircleCaliper:
                    return typeof(CircleCaliperROIModel);
                case RoiType.LineCaliper:
                    return typeof(LineCaliperROIModel);
                case RoiType.SectorCaliper:
                    return typeof(SectorCaliperROIModel);
                case RoiType.Point:
                    return typeof(PointROIModel);
                case RoiType.Line:
                    return typeof(LineROIModel);
                case RoiType.CircleMes:
                    return typeof(CircleMesROIModel);
                case RoiType.LineBox:
                    return typeof(LineRectROIModel);
                case RoiType.SeqBox:
                    return typeof(SeqRectROIModel);
                default:
                    return null;

            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of one of these models sets no flag. The
        /// three box models share one flag, which becomes the double-box flag when ROISelection
        /// names DoubleBox and the group holds exactly two ROIs. The CurROIData notice is raised in
        /// every case.
        /// </summary>
        private void SelectRoiIcon(IROI roi)
        {
            Type roiType = roi.GetType();
            if (roiType == typeof(RectROIModel) || roiType == typeof(LineRectROIModel) || roiType == typeof(SeqRectROIModel))
            {
                if (IsDoubleBox && ROIList.Count == 2)
                {
                    DoubleBoxEnable_ModuleEnableA = true;
                }
                else
                {
                    BoxEnable_ModuleEnableA = true;
                }
            }
            else if (roiType == typeof(CircleROIModel))
            {
                SectorRingEnable_ModuleEnableA = true;
            }
            else if (roiType == typeof(SectorROIModel))
            {
                SectorEnable_ModuleEnableA = true;
            }
            else if (roiType == typeof(PolygonROIModel))
            {
                PolygonEnable_ModuleEnableA = true;
            }
            else if (roiType == typeof(CircleCaliperROIModel))
            {
                CircleCaliper_ModuleEnableA = true;
            }
            else if (roiType == typeof(LineCaliperROIModel))
            {
                LineCaliper_ModuleEnableA = true;
            }
            else if (roiType == typeof(SectorCaliperROIModel))
            {
                SectorCaliper_ModuleEnableA = true;
            }
            else if (roiType == typeof(PointROIModel))
            {
                Point_ModuleEnableA = true;
            }
            else if (roiType == typeof(LineROIModel))
            {
                Line_ModuleEnableA = true;
            }
            else if (roiType == typeof(CircleMesROIModel))
            {
                CircleMes_ModuleEnableA = true;
            }
            OnPropertyChanged("CurROIData");
        }

        /// <summary>
        /// Static, so a change applies to every selector at once.
        /// </summary>
        public static int MaxPolygonPointNum = 32;
        private static object obj = new object();
        private DelegateCommand<object> _ValueChangedCommand = null;
        /// <summary>
        /// 选择roi命令
        /// </summary>
        public ICommand ValueChangedCommand
        {
            // Created on first read and reused afterwards.
            get
            {
                if (_ValueChangedCommand == null)
                    _ValueChangedCommand = new DelegateCommand<object>(ValueChangedCmdExecute);
                return _ValueChangedCommand;
            }
        }

        /// <summary>
        /// 处理roi切换
        /// </summary>
        /// <param name="type"></param>
        protected virtual void ValueChangedCmdExecute(object type)
        {
            if (ImageView == null)
            {
                return;
            }
            // Without visible ROIs no drawing starts, and the toggles are cleared so the pressed
            // button does not stay on.
            if (!ImageView.ROIVisible)
            {
                SelectNone();
                DorderixMessageBox.Show(AppLocalizationService.GetLang("RoiDrawTips"), MessageIcons.Error, false);
                return;
            }
            //1、清除其他ROI绘图
            var tab = GetTopBaseNode() as AlgorithmTabRoot;
            if (tab != null)
            {
                foreach (ROISelecter selecter in tab.ROISelecters)
                {
                    if (selecter == this)
                        continue;
                    selecter.SelectNone();
                }
            }
            //2、清除当前roi选择框状态
            if (!(type is RoiType roiType))
                return;
            // DoRadioButton may turn roiType into Default when the matching toggle is off. In that
            // case GetRoiModelType returns null for PrepareRawRoi.
            DoRadioButton(ref roiType);
            //3、切换图像，略过RefreshImage
            ShowCurImage(tab, roiType);
            //4、显示对应的roi绘制框
            if (roiType == RoiType.FullScreen)
            {
                SelectFullScreen();
                return;
            }
            // The test uses >= here, so drawing is refused once the group already holds RoiMaxNum
            // ROIs.
            if (ROIList.Count >= RoiMaxNum)
            {
                SelectNone();
                DorderixMessageBox.Show(AppLocalizationService.GetLang("Lang_ParamSet"), AppLocalizationService.GetLang("Lang_RoiMaxNumLimit"), MessageIcons.Error, false);
                return;
            }
            // DoubleBox draws nothing here; it writes the default buffer through SetDefault.
            if (roiType == RoiType.DoubleBox)
            {
                SetDefault();
                return;
            }
            ImageView.PrepareRawRoi(GetRoiModelType(roiType), UseType);
        }

        /// <summary>
        /// For a shape type, a toggle that is already on is kept as the only one on. A toggle that
        /// is off turns roiType into Default through ref. FullScreen is always made the only toggle
        /// on. LineBox and SeqBox share the Box toggle. Types not listed, such as Default, pass
        /// through unchanged.
        /// </summary>
        protected void DoRadioButton(ref RoiType roiType)
        {
            switch (roiType)
            {
                case RoiType.FullScreen:
                    SelectNone();
                    FullScreenA = true;
                    break;
                case RoiType.CircleCaliper:
                    if (CircleCaliperA)
                    {
                        SelectNone();
                        CircleCaliperA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.LineCaliper:
                    if (LineCaliperA)
                    {
                        SelectNone();
                        LineCaliperA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.DoubleBox:
                    if (DoubleBoxA)
                    {
                        SelectNone();
                        DoubleBoxA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.QuadraBox:
                    if (QuadraBoxA)
                    {
                        SelectNone();
                        QuadraBoxA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.Box:
                case RoiType.LineBox:
                case RoiType.SeqBox:
                    if (BoxA)
                    {
                        SelectNone();
                        BoxA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.SectorRing:
                    if (SectorRingA)
                    {
                        SelectNone();
                        SectorRingA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.Sector:
                    if (SectorA)
                    {
                        SelectNone();
                        SectorA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.Polygon:
                    if (PolygonA)
                    {
                        SelectNone();
                        PolygonA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.Point:
                    if (PointA)
                    {
                        SelectNone();
                        PointA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.Line:
                    if (LineA)
                    {
                        SelectNone();
                        LineA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.CircleMes:
                    if (CircleMesA)
                    {
                        SelectNone();
                        CircleMesA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
                case RoiType.SectorCaliper:
                    if (SectorCaliperA)
                    {
                        SelectNone();
                        SectorCaliperA = true;
                    }
                    else
                    {
                        roiType = RoiType.Default;
                    }
                    break;
            }
        }

        /// <summary>
        /// Full screen means no ROI. The group is cleared, and SetValue writes the empty-list
        /// record built by ReversParse.
        /// </summary>
        private void SelectFullScreen()
        {
            SelectNone();
            ClearRoi();
            SetValue();
        }

        /// <summary>
        /// Maps a model's RoiType string to the record type used in the buffer, so UpdateRoi can
        /// find payloads for an existing ROI. The rect variants share Box, and Sector shares
        /// SectorRing with Circle. Any other string gives ROIType.Default.
        /// </summary>
        protected ROIType GetRoiType(string roiType)
        {
            ROIType type = ROIType.Default;
            switch (roiType)
            {
                case "CircleCaliper":
                    type = ROIType.CircleCaliper;
                    break;
                case "LineCaliper":
                    type = ROIType.LineCaliper;
                    break;
                case "SeqRect":
                case "LineRect":
                case "Rect":
                    type = ROIType.Box;
                    break;
                case "Sector":
                case "Circle":
                    type = ROIType.SectorRing;
                    break;
                case "Polygon":
                    type = ROIType.Polygon;
                    break;
                case "Point":
                    type = ROIType.Point;
                    break;
                case "Line":
                    type = ROIType.Line;
                    break;
                case "CircleMes":
                    type = ROIType.CircleMes;
                    break;
                case "SectorCaliper":
                    type = ROIType.SectorCaliper;
                    break;
            }
            return type;
        }

        /// <summary>
        /// 设置默认参数 & 默认参数描述
        /// <para> 1、全屏方第一个数为255 &设置双框时选择单框时</para>
        /// <para> 2、第二个数为是否选择单框，0未选择 1选择</para>
        /// </summary>
        protected void SetDefault()
        {
            byte[] value = new byte[2] { 255, 0 };
            int iRet = SetBinaryData(value);
            if (iRet == 0)
            {
                GetParamUnit();
                return;
            }
        }

        /// <summary>
        /// Works only for names of the form prefix_index with exactly one underscore: "Roi_0" looks
        /// up the node "ImageSource_0". A non-numeric index makes Convert.ToInt32 throw.
        /// </summary>
        public void ShowCurImage(AlgorithmTabRoot algorithmTabRoot,RoiType roiType)
        {
            string name = NameA;
            string[] tags = name.Split('_');
            if (tags.Length != 2)
            {
                return;
            }
            string imagesrcTag = "ImageSource_" + tags[1];
            string outImageTag = "InImage" + (Convert.ToInt32(tags[1]) + 1);

            var imageSrc = algorithmTabRoot.FindBaseNodeByName(imagesrcTag) as EnumerationG;
            // When that node has a value, every selector of the tab is detached and the result
            // view is asked to show that image.
            if (imageSrc != null && imageSrc.CurValueA != null)
            {
                foreach (ROISelecter selecter in algorithmTabRoot.ROISelecters)
                {
                    selecter.RemoveListen();
                }
                var resultView = VMControls.Interface.Ioc.Get<IModuleResultView>();
                if (resultView != null)
                {
                    resultView.ImageChanged(imageSrc.CurValueA);
                }
            }
            // Reading the parameter runs OnGetValueCompleted, which redraws this group through
            // InvokeNoListen.
            GetParamUnit();
            // Every selector except ROISelecter_Extern ones is then detached and marked not
            // current, which undoes the reattaching InvokeNoListen did for the others. Only this
            // selector is reattached and marked current. The switch then turns on one toggle for
            // three shape types without clearing the rest.
            foreach (ROISelecter selecter in algorithmTabRoot.ROISelecters)
            {
                if (selecter is ROISelecter_Extern)
                    continue;
                selecter.RemoveListen();
                selecter.IsCurROIA = false;
            }
            RegisterListen();
            IsCurROIA = true;
            switch (roiType)
            {
                case RoiType.SectorRing:
                    SectorRingA = true;
                    break;
                case RoiType.Box:
                    BoxA = true;
                    break;
                case RoiType.Sector:
                    SectorA = true;
                    break;
            }
        }

        /// <summary>
        /// Handlers are added without removing them first. Each call must therefore follow a
        /// RemoveListen on this selector, as in OnInniterBusinessFinish, or each handler runs more
        /// than once per event.
        /// </summary>
        public void RegisterListen()
        {
            if(ImageView == null)
            {
                return;
            }
            ImageView.RoiAddEvent += RoiAdd;
            ImageView.RoiDeleteEvent += RoiDelete;
            ImageView.RoiSelectedEvent += RoiSelect;
            ImageView.ImageSourceChangeEvent += ImageChanged;
            ImageView.UpdateRoiEvent += UpdateRoiBySelf;
            ImageView.RoiVisibleChangedEvent += ROIVisibleChanged;
            SetImageChangeListen();
        }



        /// <summary>
        /// IsCurROIA depends on the view's ROIVisible, so its notice is raised whenever that
        /// changes.
        /// </summary>
        private void ROIVisibleChanged()
        {
            OnPropertyChanged("IsCurROIA");
        }

        /// <summary>
        /// Removing the image turns the current-ROI state off. A first image, or one with a new
        /// size, always refreshes the ROIs from the stored buffer. For an image of the same size,
        /// the refresh depends on the Assist0 node, as worked out below.
        /// </summary>
        private void ImageChanged(IImageData oldImage, IImageData newImage)
        {
            if (newImage == null)
            {
                IsCurROIA = false;
                return;
            }
            if(oldImage != null)
            {
                if(newImage.Width == oldImage.Width && newImage.Height == oldImage.Height)
                {
                    var root = this.GetTopBaseNode() as AlgorithmTabRoot;
                    // Assist0 is looked up by name on the top root, then on the parent root of a
                    // SubAlgorithmTabRoot. Boolean here is a node class with CurValueA, since the
                    // as operator cannot target a struct. If no node is found, there is no
                    // refresh.
                    var assist = root?.FindBaseNodeByName("Assist0") as Boolean;
                    if (assist == null && root is SubAlgorithmTabRoot subAlgorithmTabRoot)
                    {
                        assist = subAlgorithmTabRoot.Root?.FindBaseNodeByName("Assist0") as Boolean;
                    }
                    if (assist == null)
                    {
                        return;
                    }
                    // True triggers a refresh and sets IsAssistStart. False triggers one last
                    // refresh only when the previous gated call saw true.
                    if (!assist.CurValueA)
                    {
                        if (!IsAssistStart)
                        {
                            return;
                        }
                        else
                        {
                            IsAssistStart = false;
                        }
                    }
                    else
                    {
                        IsAssistStart = true;
                    }
                }
            }

            UpdateRoi();
        }

        /// <summary>
        /// Moves existing ROIs to the stored values without recreating them. Each ROI takes the
        /// first unused payload of its record type, so with two boxes the first box gets the first
        /// Box payload and the second box the next. Polygons take the first payload whose length
        /// fits their point count, for example 28 bytes for 3 points. ROIs with no payload left
        /// keep their shape.
        /// </summary>
        private void UpdateRoi()
        {
            // isCurRoi is the load-time snapshot of IsCurROI, so a refresh turns the current-ROI
            // state on only when it was set at load.
            if(isCurRoi)
            IsCurROIA = true;
            GetStructBytes();
            // foreach casts each entry to RoiBaseParameter, so every ROI in the group must be of
            // that type.
            foreach (RoiBaseParameter roi in ROIList)
            {
                var type = GetRoiType(roi.RoiType);
                if (!RoiByteData.ContainsKey(type))
                {
                    continue;
                }
                var datas = RoiByteData[type];
                byte[] bytesArry = null;
                if (roi is IPolygonROI pRoi)
                {
                    bytesArry = datas.FirstOrDefault(p => p.Length == (pRoi.PolygonPoints.Count * 8 + 4));
                }
                else
                {
                    bytesArry = datas.FirstOrDefault();
                }
                if (bytesArry == null)
                {
                    continue;
                }
                // Taking out the used payload makes the next ROI of the same type receive the
                // following one.
                datas.Remove(bytesArry);
                switch (type)
                {
                    case ROIType.SectorRing:
                        ROISectorRing ringStruct = ExternalCallHelper.BytesToStruct<ROISectorRing>(bytesArry, 0, bytesArry.Length);
                        ringStruct.UpdateIROI(roi, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.Box:
                        ROIBox structBox = ExternalCallHelper.BytesToStruct<ROIBox>(bytesArry, 0, bytesArry.Length);
                        structBox.UpdateIROI(roi as IRectROI, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.Polygon:
                        var polygon = roi as IPolygonROI;
                        ROIPolygon polygonStruct = GetPolygonStruct(bytesArry);
                        polygonStruct.UpdateIROI(polygon, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.Point:
                        ROIPoint structPoint = ExternalCallHelper.BytesToStruct<ROIPoint>(bytesArry, 0, bytesArry.Length);
                        structPoint.UpdateIROI(roi as IPointROI, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.Line:
                        ROILine line = ExternalCallHelper.BytesToStruct<ROILine>(bytesArry, 0, bytesArry.Length);
                        line.UpdateIROI(roi as ILineROI, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.CircleMes:
                        ROICicleMes structCircle = ExternalCallHelper.BytesToStruct<ROICicleMes>(bytesArry, 0, bytesArry.Length);
                        structCircle.UpdateIROI(roi as ICircleMesROI, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.LineCaliper:
                        ROILineCaliper lineCaliperstruct = ExternalCallHelper.BytesToStruct<ROILineCaliper>(bytesArry, 0, bytesArry.Length);
                        lineCaliperstruct.UpdateIROI(roi as ILineCaliperROI, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.CircleCaliper:
                        ROICircleCaliper circleCaliperstruct = ExternalCallHelper.BytesToStruct<ROICircleCaliper>(bytesArry, 0, bytesArry.Length);
                        circleCaliperstruct.UpdateIROI(roi as ICircleCaliperROI, CurImageWidth, CurImageHeight);
                        break;
                    case ROIType.SectorCaliper:
                        ROISectorCaliper structSctorCaliper = ExternalCallHelper.BytesToStruct<ROISectorCaliper>(bytesArry, 0, bytesArry.Length);
                        structSctorCaliper.UpdateIROI(roi as ISectorCaliperROI, CurImageWidth, CurImageHeight);
                        break;
                }
            }
        }
        /// <summary>
        /// Handler for the view's UpdateRoiEvent. It uses the same Assist0 gate as ImageChanged,
        /// but finds the node under the parent Tab and has no image-size test.
        /// </summary>
        public void UpdateRoiBySelf()
        {
            var root = this.GetParentNode<Tab>();
            var assist = root?.FindBaseNodeByName("Assist0") as Boolean;
            if (assist == null)
            {
                return;
            }
            if (!assist.CurValueA)
            {
                if (!IsAssistStart)
                {
                    return;
                }
                else
                {
                    IsAssistStart = false;
                }
            }
            else
            {
                IsAssistStart = true;
            }

            UpdateRoi();
        }


        /// <summary>
        /// Removing handlers that are not attached has no effect, so repeated calls do nothing
        /// beyond the first. _Root is cleared so the next access to ImageView looks up the parent
        /// root again. The result-view subscription is dropped only when asked.
        /// </summary>
        public void RemoveListen(bool isRemoveImageChange = false)
        {
            if(ImageView == null)
            {
                return;
            }
            ImageView.RoiAddEvent -= RoiAdd;
            ImageView.RoiDeleteEvent -= RoiDelete;
            ImageView.RoiSelectedEvent -= RoiSelect;
            ImageView.ImageSourceChangeEvent -= ImageChanged;
            ImageView.UpdateRoiEvent -= UpdateRoiBySelf;
            ImageView.RoiVisibleChangedEvent -= ROIVisibleChanged;
            if (isRemoveImageChange)
            {
                RemoveImageChangeListen();
            }
            _Root = null;
        }

        /// <summary>
        /// Reads the count, then that many X,Y float pairs into ROIPolygon.Points. A buffer shorter
        /// than 4+8*count makes BinaryReader throw EndOfStreamException.
        /// </summary>
        private ROIPolygon GetPolygonStruct(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    UInt32 count = reader.ReadUInt32();
                    ROIPolygon roi = new ROIPolygon(count);
                    for (int i = 0; i < count; i++)
                    {
                        float x = reader.ReadSingle();
                        float y = reader.ReadSingle();
                        roi.Points[i] = new FloatPoint() { X = x, Y = y };
                    }
                    return roi;
                }
            }
        }

        /// <summary>
        /// Copy of IsCurROI taken in XmlLoadedTask. RoiSelect and UpdateRoi set IsCurROIA to true
        /// only when this is true.
        /// </summary>
        private bool isCurRoi = false;

        private DelegateCommand _ROIValueChangedCommand = null;
        /// <summary>
        /// 选择roi命令
        /// </summary>
        public ICommand ROIValueChangedCommand
        {
            get
            {
                if (_ROIValueChangedCommand == null)
                    _ROIValueChangedCommand = new DelegateCommand(ROIValueChangedCmdExecute);
                return _ROIValueChangedCommand;
            }
        }

        /// <summary>
        /// 处理roi切换
        /// </summary>
        protected virtual void ROIValueChangedCmdExecute()
        {
            SetValue();
        }

        /// <summary>
        /// Key of the label list, made by adding "Seq" to ComName: "Roi1" gives "Roi1Seq".
        /// </summary>
        public string ComNameSeq
        {
            get { return ComName + "Seq"; }
        }

        private string[] _RoiSeq;

        /// <summary>
        /// Read from the module once and cached. Later SetRoiSeq writes do not refresh this cache.
        /// </summary>
        public string[] RoiSeq
        {
            get
            {
                if (_RoiSeq == null)
                {
                    _RoiSeq = GetRoiSeq();
                }
                return _RoiSeq;
            }
        }

        /// <summary>
        /// Splits the stored text on single spaces, so "A B C" gives three labels. An empty array
        /// results when labels are off, the text is empty, or reading fails.
        /// </summary>
        private string[] GetRoiSeq()
        {
            if (IsDisplaySeq)
            {
                try
                {
                    IUserStringData tagInerface = GetModuleTagInfo();
                    string value = tagInerface[ComNameSeq];
                    Log.LogHelper.objLog.Info(value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value.Split(' ');
                    }
                }
                catch (Exception ex)
                {
                    Log.LogHelper.objLog.Error(ex.Message);
                }
            }
            return new string[] { };
        }

        /// <summary>
        /// Joins the group's labels in ROIList order with single spaces and no trailing space:
        /// labels 1, 2 and 3 give "1 2 3". Errors are only logged.
        /// </summary>
        private void SetRoiSeq()
        {
            if (IsDisplaySeq)
            {
                try
                {
                    StringBuilder sb = new StringBuilder("");
                    int i = 0;
                    foreach (IROI item in ROIList)
                    {
                        i++;
                        sb.Append(item.Label);
                        if (i < ROIList.Count)
                        {
                            sb.Append(' ');
                        }
                    }
                    Log.LogHelper.objLog.Info(sb.ToString());
                    IUserStringData tagInerface = GetModuleTagInfo();
                    tagInerface[ComNameSeq] = sb.ToString();
                }
                catch (Exception ex)
                {
                    Log.LogHelper.objLog.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Gives the ROI the smallest number from 1 to RoiMaxNum that no label in the group already
        /// uses as an integer. Labels "1" and "3" give "2". When every number is taken, the label
        /// set by InitRoi stays.
        /// </summary>
        private void AddLabel(IROI roi)
        {
            if (IsDisplaySeq)
            {
                HashSet<int> usedSeq = new HashSet<int>();
                foreach (IROI item in ROIList)
                {
                    if (int.TryParse(item.Label, out var i))
                    {
                        usedSeq.Add(i);
                    }
                }
                for (int i = 1; i <= RoiMaxNum; i++)
                {
                    if (!usedSeq.Contains(i))
                    {
                        roi.Label = i.ToString();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Key under which SetImageSize stores the size as "width,height", for example "1920,1080".
        /// </summary>
        private const string ImageSize = "DrawImageSize";
        private void SetImageSize()
        {
            try
            {
                StringBuilder sb = new StringBuilder("");
                sb.Append(ImageView.ImageSourceWidth);
                sb.Append(',');
                sb.Append(ImageView.ImageSourceHeight);
                IUserStringData tagInerface = GetModuleTagInfo();
                tagInerface[ImageSize]=sb.ToString();
            }
            catch (Exception ex)
            {
                Log.LogHelper.objLog.Error(ex.Message);
            }
        }
        /// <summary>
        /// 利用该方法读取参数绘制Roi
        /// </summary>
        public void ParseParamVal()
        {
            ClearRoi();
            SelectNone();
            if (CurImageHeight == 0 || CurImageWidth == 0)
            {
                if(IsCurROIA)
                    IsCurROIA = false;
            }
            ParseRoiProtocol(); 
            var roiPrameter = ROIList.LastOrDefault();
            if (roiPrameter != null)
            {
                roiPrameter.IsSelected = true;
            }
            SelectRoiIcon();
        }

        /// <summary>
        /// 在不监听事件的情况下执行Invoke();
        /// 防止获取参数导致数据更新从而导致数据发送
        /// </summary>
        /// <param name="method"></param>
        public void InvokeNoListen(Action method)
        {
            var tab = GetTopBaseNode() as AlgorithmTabRoot;
            foreach (ROISelecter selecter in tab.ROISelecters)
            {
                selecter.RemoveListen();
            }
            method.Invoke();
            foreach (ROISelecter selecter in tab.ROISelecters)
            {
                if (selecter == this)
                    continue;
                selecter.RegisterListen();
            }
        }

        #region 自动新增
        /// <summary>
        /// Adds this selector to the tab's ROISelecters once, even if loading runs again. It also
        /// snapshots IsCurROI into isCurRoi and sets UseType from SelectType.
        /// </summary>
        public override void XmlLoadedTask()
        {
            base.XmlLoadedTask();
            var tab = GetTopBaseNode() as AlgorithmTabRoot;
            if (!tab.ROISelecters.Contains(this))
                tab.ROISelecters.Add(this);

            isCurRoi = IsCurROI;
            try
            {
                // A null or unknown SelectType makes Enum.Parse throw. The error is logged and
                // UseType keeps its default.
                var useTypeEnum = (ROIUseType)Enum.Parse(typeof(ROIUseType), SelectType);
                this.UseType = useTypeEnum;
            }
            catch (Exception ex)
            {
                Log.LogHelper.Error(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Detaching before attaching leaves exactly one set of handlers from this selector.
        /// </summary>
        public override void OnInniterBusinessFinish()
        {
            if (ImageView != null)
            {
                RemoveListen();
                RegisterListen();
                // IsMulRolModule is set only for Custom and FullScreen selectors; other use types
                // leave it as it is.
                if (this.UseType == ROIUseType.Custom)
                {
                    ImageView.IsMulRolModule = true;
                }else if (this.UseType == ROIUseType.FullScreen)
                {
                    ImageView.IsMulRolModule = false;
                }
                // Any drawing mode still pending on the view is cancelled.
                ImageView.UnPrepareRawRoi();
            }
        }

        /// <summary>
        /// 获取值
        /// </summary>
        /// <param name="success"></param>
        protected override void OnGetValueCompleted(bool success)
        {
            base.OnGetValueCompleted(success);
            if (ImageView == null || ImageView.ROIList == null)
            {
                return;
            }
            if (success)
            {
                InvokeNoListen(ParseParamVal);
            }
            else
            {
                InvokeNoListen(ClearRoi);
            }
        }
        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="success"></param>
        protected override void OnSetValueCompleted(bool success)
        {
            base.OnSetValueCompleted(success);
        }

        public override void OnShownFinish()
        {
            base.OnShownFinish();
        }

        #region Listen
        /// <summary>
        /// Removing before adding keeps at most one subscription from this selector on the result
        /// view.
        /// </summary>
        private void SetImageChangeListen()
        {
            if (this.IsListenResultView)
            {
                var resultHandler = VMControls.Interface.Ioc.Get<IModuleResultView>();
                if (resultHandler != null)
                {
                    resultHandler.ImageChangedEvent -= ResultView_ImageChangedEvent;
                    resultHandler.ImageChangedEvent += ResultView_ImageChangedEvent;
                }
            }
        }
        private void RemoveImageChangeListen()
        {
            if (this.IsListenResultView)
            {
                var resultHandler = VMControls.Interface.Ioc.Get<IModuleResultView>();
                if (resultHandler != null)
                {
                    resultHandler.ImageChangedEvent -= ResultView_ImageChangedEvent;
                }
            }
        }
        /// <summary>
        /// Reacts only when the result view reports a VmIO whose ModulePathName equals the value of
        /// this selector's ImageSource_ node, found the same way as in ShowCurImage. It then
        /// reloads the parameter with every selector detached. Afterwards this selector is the only
        /// one attached and current, not counting ROISelecter_Extern ones, which are skipped.
        /// </summary>
        private void ResultView_ImageChangedEvent(object obj)
        {
            if (obj is VmIO handler)
            {
                string moduleName = handler.ModulePathName;
                string name = NameA;
                string[] tags = name.Split('_');
                if (tags.Length != 2)
                {
                    return;
                }
                string imagesrcTag = "ImageSource_" + tags[1];
                string roiModName = "InImage" + (Convert.ToInt32(tags[1]) + 1);
                var imageSrc = this.Root.FindBaseNodeByName(imagesrcTag) as EnumerationG;
                if (imageSrc != null && !string.IsNullOrEmpty(imageSrc.CurValueA)&& moduleName == imageSrc.CurValueA)
                {
                    foreach (ROISelecter selecter in this.Root.ROISelecters)
                    {
                        selecter.RemoveListen();
                    }
                    GetParamUnit();
                    foreach (ROISelecter selecter in this.Root.ROISelecters)
                    {
                        if (selecter is ROISelecter_Extern)
                            continue;
                        if (selecter != this)
                        {
                            selecter.RemoveListen();
                            selecter.IsCurROIA = false;
                        }
                        else
                        {
                            selecter.RemoveListen();
                            selecter.RegisterListen();
                            selecter.IsCurROIA = true;
                        }
                    }
                }
            }
        }
        #endregion
    }


}
