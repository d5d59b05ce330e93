/*
 * Declares the contract for operations driven through a WPF Setter, two separate ROI enumerations,
 * and plain structs for a four-channel light configuration. The interface pairs Operate, which
 * takes object parameters plus string extras, with ReOperate for reruns, and exposes Working as a
 * busy flag.
 */
using System.Windows.Controls;

namespace Apps.XmlParser.ParamTab
{
	public interface IOperation {
        //设置或者获取Setter
        Setter Executor { get; set; }
        //进行操作
        void Operate(object[] Params, string[] ExtraParams);
        //被触发的元素或者条件满足的元素取值情况发生改变后，重新进行操作
        void ReOperate();
        //是否正在处理数据
        bool Working { get; }
        void GetOriginalValue();
    }
    /// <summary>
    /// Members after Default count up from 0, so Box is 1 and SeqBox is 16; these differ from
    /// ROIType's codes, so casting one enum to the other by number gives a different shape.
    /// </summary>
    public enum RoiType
    {
        Default = 0,
        Box,
        DoubleBox,
        QuadraBox,
        SectorRing,
        SectorRing2,
        Sector,
        Polygon,
        FullScreen,
        Point,
        Line,
        CircleMes,
        LineCaliper,
        CircleCaliper,
        SectorCaliper,
        LineBox,
        SeqBox,
    }

    /// <summary>
    /// Byte-sized codes with explicit values, where Default is 0xFF, outside the sequential range.
    /// </summary>
    public enum ROIType : byte
    {
        Avoid = 0x00,
        FullScreen = 0x01,
        Box = 0x02,
        SectorRing = 0x03,
        Polygon = 0x04,
		LineCaliper = 0x05,
        CircleCaliper = 0x06,
		Point = 0x07,
        Line = 0x08,
        CircleMes = 0x09,
        SectorCaliper = 0x0A,
        Default = 0xFF
    }

    public struct LIGHT_CHANNEL_PARAM
    {
        public int nChannelNum;
        public bool bChannelEnable;
        public int nLightBrightness;
        public int nLightState;
        public int nTriggerEdge;
        public int nDurationTime;
    }

    public struct ST_LIGHT_CONFIG
    {
        public LIGHT_CHANNEL_PARAM channel1;
        public LIGHT_CHANNEL_PARAM channel2;
        public LIGHT_CHANNEL_PARAM channel3;
        public LIGHT_CHANNEL_PARAM channel4;
    }
}
