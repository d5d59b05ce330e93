// Stand-in for the vision platform server SDK (VM.PlatformSDKCS): the value classes that module
// inputs and outputs are given in. Written from the callers' use.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VM.PlatformSDKCS
{
    public class PointF
    {
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class RectBox
    {
        public RectBox() { CenterPoint = new PointF(); }
        public RectBox(PointF center, float width, float height, float angle)
        {
            CenterPoint = center; BoxWidth = width; BoxHeight = height; Angle = angle;
        }
        public PointF CenterPoint { get; set; }
        public float BoxWidth { get; set; }
        public float BoxHeight { get; set; }
        public float Angle { get; set; }
    }

    public class Annulus
    {
        public Annulus() { CenterPoint = new PointF(); }
        public Annulus(PointF center, float innerRadius, float outerRadius, float startAngle, float angleExtend)
        {
            CenterPoint = center; InnerRadius = innerRadius; OuterRadius = outerRadius; StartAngle = startAngle; AngleExtend = angleExtend;
        }
        public PointF CenterPoint { get; set; }
        public float InnerRadius { get; set; }
        public float OuterRadius { get; set; }
        public float StartAngle { get; set; }
        public float AngleExtend { get; set; }
    }

    public class Circle
    {
        public Circle() { CenterPoint = new PointF(); }
        public Circle(PointF center, float radius) { CenterPoint = center; Radius = radius; }
        public PointF CenterPoint { get; set; }
        public float Radius { get; set; }
    }

    public class Line
    {
        public Line() { StartPoint = new PointF(); EndPoint = new PointF(); }
        public Line(PointF start, PointF end, float angle) { StartPoint = start; EndPoint = end; Angle = angle; }
        public PointF StartPoint { get; set; }
        public PointF EndPoint { get; set; }
        public float Angle { get; set; }
    }

    public class RectF
    {
        public RectF() { RectPoint = new PointF(); }
        public RectF(PointF point, float width, float height) { RectPoint = point; RectWidth = width; RectHeight = height; }
        public PointF RectPoint { get; set; }
        public float RectWidth { get; set; }
        public float RectHeight { get; set; }
    }

    public class Polygon
    {
        public Polygon() { VertexPoints = new PointF[0]; }
        public Polygon(PointF[] vertexPoints) { VertexPoints = vertexPoints; }
        public PointF[] VertexPoints { get; set; }
    }

    public class Posture
    {
        public Posture() { stPoint = new PointF(); }
        public Posture(PointF point, float r) { stPoint = point; R = r; }
        public PointF stPoint { get; set; }
        public float R { get; set; }
    }

    public class Fixture
    {
        public Fixture() { stInitPoint = new PointF(); stRunPoint = new PointF(); }
        public Fixture(PointF initPoint, float initAngle, float initScaleX, float initScaleY,
            PointF runPoint, float runAngle, float runScaleX, float runScaleY)
        {
            stInitPoint = initPoint; fInitAngle = initAngle; fInitScaleX = initScaleX; fInitScaleY = initScaleY;
            stRunPoint = runPoint; fRunAngle = runAngle; fRunScaleX = runScaleX; fRunScaleY = runScaleY;
        }
        public PointF stInitPoint { get; set; }
        public float fInitAngle { get; set; }
        public float fInitScaleX { get; set; }
        public float fInitScaleY { get; set; }
        public PointF stRunPoint { get; set; }
        public float fRunAngle { get; set; }
        public float fRunScaleX { get; set; }
        public float fRunScaleY { get; set; }
    }

    public class ClassInfo
    {
        public string Name { get; set; }
        public int GrayValue { get; set; }
    }

    /// <summary>An image in unmanaged memory: ImageData points at DataLen bytes.</summary>
    public class ImageBaseData_V2
    {
        public ImageBaseData_V2() { }
        public ImageBaseData_V2(IntPtr imageData, uint dataLen, int width, int height, VMPixelFormat pixelformat)
        {
            ImageData = imageData; DataLen = dataLen; Width = width; Height = height; Pixelformat = pixelformat;
        }
        public IntPtr ImageData { get; set; }
        public uint DataLen { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public VMPixelFormat Pixelformat { get; set; }
    }

    /// <summary>An image held in managed memory.</summary>
    public class ImageBaseData
    {
        public ImageBaseData() { ImageData = new byte[0]; }
        public ImageBaseData(byte[] imageData, uint dataLen, int width, int height, int pixelFormat)
        {
            ImageData = imageData; DataLen = dataLen; Width = width; Height = height; Pixelformat = pixelFormat;
        }
        public byte[] ImageData { get; set; }
        public uint DataLen { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Pixelformat { get; set; }
    }

    public class PixelImage
    {
        public ImageBaseData_V2 Image { get; set; }
        public List<ClassInfo> Info { get; set; } = new List<ClassInfo>();
    }

    /// <summary>One outline point as the server sends it: 16 bytes.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MatchPoint
    {
        public float X;
        public float Y;
        public float Angle;
        public float Score;
    }

    public class MatchOutline
    {
        public List<MatchPoint> MatchOutlinePoints { get; set; } = new List<MatchPoint>();
    }

    public class IntDataArray
    {
        public int nValueNum;
        public int[] pIntVal = new int[0];
    }

    public class FloatDataArray
    {
        public int nValueNum;
        public float[] pFloatVal = new float[0];
    }

    public struct StringData
    {
        public string strValue;
    }

    public class StringDataArray
    {
        public int nValueNum;
        public StringData[] astStringVal = new StringData[0];
    }

    public class ByteArrayData
    {
        public uint nDataLen;
        public byte[] pData = new byte[0];
    }

    public class InputStringData
    {
        public InputStringData() { }
        public InputStringData(string value) { strValue = value; }
        public string strValue;
    }

    /// <summary>An image given to a module input by name (the names of the image, width, height and
    /// pixel format sub-inputs).</summary>
    public class InputImageData
    {
        public string strParamName;
        public ImageBaseData stImage;
    }
}
