/*
 * Converts region-of-interest parameters between a normalized form, where positions and sizes are
 * fractions of the image width or height, and pixel-space ROI models. Each struct's GetIROI
 * multiplies its fractions by the current image size to build a new model. Its UpdateIROI writes
 * the same scaled values into an existing model instead. RoiParamExtern goes the other way: each
 * GetParseBytes overload divides a model's pixel values by the image size and writes a type tag
 * byte, the VERSION byte and then the fields. Each writer keeps the field order and the scaling
 * axes of the struct with the same shape, so values read from a record and saved again come back
 * as the same fractions.
 */
using System;
using System.Linq;
using System.Windows;
using Apps.Data;
using VMControls.RenderInterface;
using System.IO;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// A rectangle in normalized form: the centre and size are fractions of image width and height,
    /// while Angle is never scaled. Its field order matches the payload that the IRectROI overload
    /// of GetParseBytes writes after the two header bytes.
    /// </summary>
    public struct ROIBox
    {
        public float CenterX;
        public float CenterY;
        public float Width;
        public float Height;
        public float Angle;

        /// <summary>
        /// isLineRect is checked first, so passing both flags as true yields a LineRectROIModel,
        /// and with neither flag set a plain RectROIModel is built. All three models get identical
        /// scaling. For example, CenterX 0.5 and Width 0.25 on a 1280-pixel-wide image give centre
        /// X 640 and width 320.
        /// </summary>
        internal IROI GetIROI(int curImageWidth, int curImageHeight, bool isLineRect, bool isSeqRect)
        {
            if (isLineRect)
            {
                LineRectROIModel roi = new LineRectROIModel
                {
                    Width = Width * curImageWidth,
                    Height = Height * curImageHeight,
                    CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight),
                    Angle = Angle,
                };
                return roi;
            }

            if (isSeqRect)
            {
                SeqRectROIModel roi = new SeqRectROIModel
                {
                    Width = Width * curImageWidth,
                    Height = Height * curImageHeight,
                    CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight),
                    Angle = Angle,
                };
                return roi;
            }

            RectROIModel roiModule = new RectROIModel
            {
                Width = Width * curImageWidth,
                Height = Height * curImageHeight,
                CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight),
                Angle = Angle,
            };
            return roiModule;
        }

        /// <summary>
        /// Rewrites an existing model in place instead of creating one, so any IRectROI
        /// implementation can be refreshed, for instance after the image size changes.
        /// </summary>
        internal void UpdateIROI(IRectROI roi, int curImageWidth, int curImageHeight)
        {
            roi.Width = Width * curImageWidth;
            roi.Height = Height * curImageHeight;
            roi.CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight);
            roi.Angle = Angle;
        }
    }

    /// <summary>
    /// An annular sector in normalized form. Both radii are fractions of image width only, so on a
    /// 1000 x 500 image MaxRadius 0.2 becomes 200 pixels whatever the height. The angles are
    /// carried unscaled.
    /// </summary>
    public struct ROISectorRing
    {
        public float CenterX;
        public float CenterY;
        public float MinRadius;
        public float MaxRadius;
        public float StartAngle;
        public float EndAngle;

        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            // Equal start and end angles mean a full ring, so a CircleROIModel is built and the
            // angles are dropped. The circle writer stores both angles as zero, which brings such
            // a ring back to this branch on the next load. A sector saved with equal angles also
            // comes back as a circle.
            if (StartAngle == EndAngle)
            {
                CircleROIModel roi = new CircleROIModel();
                roi.CenterX = CenterX * curImageWidth;
                roi.CenterY = CenterY * curImageHeight;
                roi.Radius = MaxRadius * curImageWidth;
                roi.MinRadius = MinRadius * curImageWidth;
                return roi;
            }
            else
            {
                SectorROIModel roi = new SectorROIModel();
                roi.CenterX = CenterX * curImageWidth;
                roi.CenterY = CenterY * curImageHeight;
                roi.Radius = MaxRadius * curImageWidth;
                roi.MinRadius = MinRadius * curImageWidth;
                roi.StartAngle = StartAngle;
                roi.EndAngle = EndAngle;
                return roi;
            }
        }

        /// <summary>
        /// ICircleROI is tested before ISectorROI, so a model implementing both is updated as a
        /// circle and keeps its old angles. A model implementing neither interface is left
        /// untouched and no error is raised.
        /// </summary>
        internal void UpdateIROI(IROI roi, int curImageWidth, int curImageHeight)
        {
            if (roi as ICircleROI != null)
            {
                ICircleROI circle = (ICircleROI)roi;
                circle.CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight);
                circle.Radius = MaxRadius * curImageWidth;
                circle.MinRadius = MinRadius * curImageWidth;
            }
            else if (roi as ISectorROI != null)
            {
                ISectorROI circle = (ISectorROI)roi;
                circle.CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight);
                circle.Radius = MaxRadius * curImageWidth;
                circle.MinRadius = MinRadius * curImageWidth;
                circle.StartAngle = StartAngle;
                circle.EndAngle = EndAngle;
            }
        }
    }

    /// <summary>
    /// A polygon in normalized form, where Num is the vertex count and Points holds the vertices as
    /// fractions of width and height. A default-constructed value has a null Points array; the
    /// constructor allocates exactly Num entries.
    /// </summary>
    public struct ROIPolygon
    {
        public uint Num;
        public FloatPoint[] Points;

        public ROIPolygon(uint num)
        {
            this.Num = num;
            Points = new FloatPoint[Num];
        }

        /// <summary>
        /// The loop runs to Num rather than Points.Length, so Points must hold at least Num
        /// entries. For example, a vertex at (0.1, 0.9) on a 640 x 480 image becomes (64, 432).
        /// </summary>
        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            PolygonROIModel roi = new PolygonROIModel();
            for (int i = 0; i < Num; i++)
            {
                FloatPoint pt = Points[i];
                roi.PolygonPoints.Add(new Point { X = pt.X * curImageWidth, Y = pt.Y * curImageHeight });
            }

            return roi;
        }

        /// <summary>
        /// Vertices are assigned by index instead of added, so this only fits a model that already
        /// has at least Num vertices, such as one built by GetIROI from a polygon with the same
        /// count. Model vertices beyond Num keep their old positions.
        /// </summary>
        internal void UpdateIROI(IPolygonROI roi, int curImageWidth, int curImageHeight)
        {
            for (int i = 0; i < Num; i++)
            {
                FloatPoint pt = Points[i];
                roi.PolygonPoints[i] = new Point { X = pt.X * curImageWidth, Y = pt.Y * curImageHeight };
            }
        }
    }

    /// <summary>
    /// A circle caliper in normalized form. CaliperWidth is scaled by image height and
    /// CaliperHeight by image width, the reverse of ROILineCaliper. The circle-caliper writer
    /// divides by the same crossed axes, so a round trip returns the original fractions.
    /// </summary>
    public struct ROICircleCaliper
    {
        public float CenterX;
        public float CenterY;
        public float MaxRadius;
        public float StartAngle;
        public float EndAngle;
        public float CaliperHeight;
        public float CaliperWidth;
        /// <summary>
        /// The field order after MaxRadius lines up with the saved record. There, StartAngle and a
        /// reserved float sit where StartAngle and EndAngle are, followed by height then width.
        /// </summary>
        public uint CaliperNum;

        /// <summary>
        /// EndAngle is held in the struct but is never passed to the model; only StartAngle is set.
        /// CaliperNum is copied unchanged.
        /// </summary>
        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            CircleCaliperROIModel roi = new CircleCaliperROIModel();
            roi.CenterX = CenterX * curImageWidth;
            roi.CenterY = CenterY * curImageHeight;
            roi.Radius = MaxRadius * curImageWidth;

            roi.CaliperWidth = CaliperWidth * curImageHeight;
            roi.CaliperHeight = CaliperHeight * curImageWidth;
            roi.CaliperNum = CaliperNum;
            roi.StartAngle = StartAngle;
            return roi;
        }

        /// <summary>
        /// Writes the same values as GetIROI into an existing model. The centre is set through
        /// CenterPoint here rather than through separate X and Y setters.
        /// </summary>
        internal void UpdateIROI(ICircleCaliperROI roi, int curImageWidth, int curImageHeight)
        {
            roi.CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight);
            roi.Radius = MaxRadius * curImageWidth;

            roi.CaliperWidth = CaliperWidth * curImageHeight;
            roi.CaliperHeight = CaliperHeight * curImageWidth;
            roi.CaliperNum = CaliperNum;
            roi.StartAngle = StartAngle;
        }
    }

    /// <summary>
    /// A line caliper in normalized form. Unlike the circle and sector calipers, CaliperWidth
    /// follows image width and CaliperHeight follows image height, and the writer puts width before
    /// height to match. CaliperAngle is not scaled.
    /// </summary>
    public struct ROILineCaliper
    {
        public float StartX;
        public float StartY;
        public float EndX;
        public float EndY;
        public float CaliperWidth;
        public float CaliperHeight;
        public float CaliperAngle;
        public uint CaliperNum;

        /// <summary>
        /// Example: StartX 0.1 and EndX 0.9 on an 800-pixel-wide image put the endpoints at X 80
        /// and 720, and CaliperWidth 0.05 becomes 40 pixels.
        /// </summary>
        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            LineCaliperROIModel roi = new LineCaliperROIModel();
            roi.StartPoint = new Point(StartX * curImageWidth, StartY * curImageHeight);
            roi.EndPoint = new Point(EndX * curImageWidth, EndY * curImageHeight);

            roi.CaliperWidth = CaliperWidth * curImageWidth;
            roi.CaliperHeight = CaliperHeight * curImageHeight;
            roi.CaliperNum = CaliperNum;
            roi.CaliperRotateAngle = CaliperAngle;
            return roi;
        }

        internal void UpdateIROI(ILineCaliperROI roi, int curImageWidth, int curImageHeight)
        {
            roi.StartPoint = new Point(StartX * curImageWidth, StartY * curImageHeight);
            roi.EndPoint = new Point(EndX * curImageWidth, EndY * curImageHeight);

            roi.CaliperWidth = CaliperWidth * curImageWidth;
            roi.CaliperHeight = CaliperHeight * curImageHeight;
            roi.CaliperNum = CaliperNum;
            roi.CaliperRotateAngle = CaliperAngle;
        }
    }

    /// <summary>
    /// An arc caliper defined by two endpoints and a radius. Radius is a fraction of image width,
    /// and the caliper width and height use crossed axes as in ROICircleCaliper. IsLargeArc and
    /// IsClockwise are stored as uint flags.
    /// </summary>
    public struct ROISectorCaliper
    {
        public float StartX;
        public float StartY;
        public float EndX;
        public float EndY;
        public float Radius;
        public float CaliperHeight;
        public float CaliperWidth;
        public uint CaliperNum;
        public uint IsLargeArc;
        public uint IsClockwise;

        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            SectorCaliperROIModel roi = new SectorCaliperROIModel();
            roi.StartPoint = new Point(StartX * curImageWidth, StartY * curImageHeight);
            roi.EndPoint = new Point(EndX * curImageWidth, EndY * curImageHeight);
            roi.Radius = Radius * curImageWidth;

            roi.CaliperWidth = CaliperWidth * curImageHeight;
            roi.CaliperHeight = CaliperHeight * curImageWidth;
            roi.CaliperNum = CaliperNum;
            // Only the value 1 counts as true; 0 or any other number becomes false. The writer
            // emits 1 or 0, so saved flags reload unchanged.
            roi.IsLargeArc = (IsLargeArc == 1 ? true : false);
            roi.IsClockwise = (IsClockwise == 1 ? true : false);
            return roi;
        }

        /// <summary>
        /// Mirrors GetIROI field for field on an existing model, including the crossed caliper axes
        /// and the rule that only 1 means true.
        /// </summary>
        internal void UpdateIROI(ISectorCaliperROI roi, int curImageWidth, int curImageHeight)
        {
            roi.StartPoint = new Point(StartX * curImageWidth, StartY * curImageHeight);
            roi.EndPoint = new Point(EndX * curImageWidth, EndY * curImageHeight);
            roi.Radius = Radius * curImageWidth;

            roi.CaliperWidth = CaliperWidth * curImageHeight;
            roi.CaliperHeight = CaliperHeight * curImageWidth;
            roi.CaliperNum = CaliperNum;
            roi.IsLargeArc = (IsLargeArc == 1 ? true : false);
            roi.IsClockwise = (IsClockwise == 1 ? true : false);
        }
    }

    /// <summary>
    /// A single point as fractions of width and height. The point writer stores exactly these two
    /// floats after the header.
    /// </summary>
    public struct ROIPoint
    {
        public float X;
        public float Y;

        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            PointROIModel roi = new PointROIModel();
            roi.CenterPoint = new Point(X * curImageWidth, Y * curImageHeight);
            return roi;
        }

        internal void UpdateIROI(IPointROI roi, int curImageWidth, int curImageHeight)
        {
            roi.CenterPoint = new Point(X * curImageWidth, Y * curImageHeight);
        }
    }

    /// <summary>
    /// A line segment in which each endpoint's X is scaled by image width and its Y by image
    /// height.
    /// </summary>
    public struct ROILine
    {
        public float StartX;
        public float StartY;
        public float EndX;
        public float EndY;

        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            LineROIModel roi = new LineROIModel();
            roi.StartPoint = new Point(StartX * curImageWidth, StartY * curImageHeight);
            roi.EndPoint = new Point(EndX * curImageWidth, EndY * curImageHeight);
            return roi;
        }

        internal void UpdateIROI(ILineROI roi, int curImageWidth, int curImageHeight)
        {
            roi.StartPoint = new Point(StartX * curImageWidth, StartY * curImageHeight);
            roi.EndPoint = new Point(EndX * curImageWidth, EndY * curImageHeight);
        }
    }

    /// <summary>
    /// A circle whose Radius, like the other radii in this file, is a fraction of image width only.
    /// The matching writer divides by width on save.
    /// </summary>
    public struct ROICicleMes
    {
        public float CenterX;
        public float CenterY;
        public float Radius;

        internal IROI GetIROI(int curImageWidth, int curImageHeight)
        {
            CircleMesROIModel roi = new CircleMesROIModel();
            roi.CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight);
            roi.Radius = Radius * curImageWidth;
            return roi;
        }

        internal void UpdateIROI(ICircleMesROI roi, int curImageWidth, int curImageHeight)
        {
            roi.CenterPoint = new Point(CenterX * curImageWidth, CenterY * curImageHeight);
            roi.Radius = Radius * curImageWidth;
        }
    }



    /// <summary>
    /// Serializers that turn pixel-space models back into normalized records. Each record starts
    /// with a type tag byte and the VERSION byte, followed by values divided by image width for X
    /// and by image height for Y. Tags in use: 2 rectangle, 3 circle or sector, 4 polygon, 5 line
    /// caliper, 6 circle caliper, 7 point, 8 line, 9 ICircleMesROI, 10 sector caliper.
    /// </summary>
    public static class RoiParamExtern
    {
        /// <summary>
        /// Written as the second byte of every record, right after the type tag.
        /// </summary>
        public const byte VERSION = 0x00;

        /// <summary>
        /// 获取矩形参数结构
        /// </summary>
        public static byte[] GetParseBytes(this IRectROI roi, double curImageWidth, double curImageHeight)
        {
            // BinaryWriter emits each float as four little-endian bytes, so this record is two
            // header bytes plus five floats, 22 bytes in all. A zero image width or height yields
            // infinity or NaN from the double division rather than an exception.
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)2);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.CenterPoint.X / curImageWidth));
                bw.Write((float)(roi.CenterPoint.Y / curImageHeight));
                bw.Write((float)(roi.Width / curImageWidth));
                bw.Write((float)(roi.Height / curImageHeight));
                bw.Write((float)(roi.Angle));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The vertex count is written as a uint before the coordinate pairs, so a record with n
        /// vertices takes 6 + 8n bytes. An empty polygon produces only the header and a zero count.
        /// </summary>
        public static byte[] GetParseBytes(this IPolygonROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)4);
                bw.Write((byte)VERSION);
                bw.Write((uint)roi.PolygonPoints.Count);
                for (int i = 0; i < roi.PolygonPoints.Count; i++)
                {
                    bw.Write((float)(roi.PolygonPoints[i].X / curImageWidth));
                    bw.Write((float)(roi.PolygonPoints[i].Y / curImageHeight));
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Shares tag 3 with the sector overload. Writing zero for both angles marks the record as
        /// a full circle, because ROISectorRing builds a circle whenever the two angles are equal.
        /// </summary>
        public static byte[] GetParseBytes(this ICircleROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)3);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.CenterPoint.X / curImageWidth));
                bw.Write((float)(roi.CenterPoint.Y / curImageHeight));
                // MinRadius comes before Radius, and both are divided by width, matching
                // ROISectorRing, which multiplies both by width.
                bw.Write((float)(roi.MinRadius / curImageWidth));
                bw.Write((float)(roi.Radius / curImageWidth));
                bw.Write((float)0); //起始角度
                bw.Write((float)0); //结束角度
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Same 26-byte layout as the circle record, but with the real angles written unscaled. A
        /// sector whose two angles are equal cannot be told apart from a circle once it is saved.
        /// </summary>
        public static byte[] GetParseBytes(this ISectorROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)3);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.CenterPoint.X / curImageWidth));
                bw.Write((float)(roi.CenterPoint.Y / curImageHeight));
                bw.Write((float)(roi.MinRadius / curImageWidth));
                bw.Write((float)(roi.Radius / curImageWidth));
                bw.Write((float)(roi.StartAngle));
                bw.Write((float)(roi.EndAngle));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The field order (start, end, width, height, angle, count) matches ROILineCaliper.
        /// CaliperNum is written without a cast, so its byte size follows the type of the model
        /// property.
        /// </summary>
        public static byte[] GetParseBytes(this ILineCaliperROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)5);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.StartPoint.X / curImageWidth));
                bw.Write((float)(roi.StartPoint.Y / curImageHeight));
                bw.Write((float)(roi.EndPoint.X / curImageWidth));
                bw.Write((float)(roi.EndPoint.Y / curImageHeight));
                bw.Write((float)(roi.CaliperWidth / curImageWidth));
                bw.Write((float)(roi.CaliperHeight / curImageHeight));
                bw.Write((float)(roi.CaliperRotateAngle));
                bw.Write(roi.CaliperNum);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// StartAngle and a zero float fill the slots between Radius and the caliper sizes. Height
        /// comes before width here, and each is divided by the axis it was scaled by on load.
        /// </summary>
        public static byte[] GetParseBytes(this ICircleCaliperROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)6);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.CenterPoint.X / curImageWidth));
                bw.Write((float)(roi.CenterPoint.Y / curImageHeight));
                bw.Write((float)(roi.Radius / curImageWidth));
                bw.Write((float)(roi.StartAngle)); //起始角度
                bw.Write((float)0); //保留
                bw.Write((float)(roi.CaliperHeight / curImageWidth));
                bw.Write((float)(roi.CaliperWidth / curImageHeight));
                bw.Write(roi.CaliperNum);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The layout matches ROISectorCaliper: endpoints, Radius divided by width, height divided
        /// by width and width divided by height, the count, and then the two flags as uint 1 or 0.
        /// </summary>
        public static byte[] GetParseBytes(this ISectorCaliperROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)10);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.StartPoint.X / curImageWidth));
                bw.Write((float)(roi.StartPoint.Y / curImageHeight));
                bw.Write((float)(roi.EndPoint.X / curImageWidth));
                bw.Write((float)(roi.EndPoint.Y / curImageHeight));
                bw.Write((float)(roi.Radius / curImageWidth));
                bw.Write((float)(roi.CaliperHeight / curImageWidth));
                bw.Write((float)(roi.CaliperWidth / curImageHeight));
                bw.Write(roi.CaliperNum);
                bw.Write((uint)(roi.IsLargeArc ? 1 : 0));
                bw.Write((uint)(roi.IsClockwise ? 1 : 0));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The smallest record: the header plus two floats, 10 bytes.
        /// </summary>
        public static byte[] GetParseBytes(this IPointROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)7);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.CenterPoint.X / curImageWidth));
                bw.Write((float)(roi.CenterPoint.Y / curImageHeight));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Endpoints only, 18 bytes in all, with X values divided by width and Y values by height.
        /// </summary>
        public static byte[] GetParseBytes(this ILineROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)8);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.StartPoint.X / curImageWidth));
                bw.Write((float)(roi.StartPoint.Y / curImageHeight));
                bw.Write((float)(roi.EndPoint.X / curImageWidth));
                bw.Write((float)(roi.EndPoint.Y / curImageHeight));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The header, the centre and the radius, 14 bytes in all. The radius is divided by width
        /// to match ROICicleMes.GetIROI, which multiplies it by width.
        /// </summary>
        public static byte[] GetParseBytes(this ICircleMesROI roi, double curImageWidth, double curImageHeight)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write((byte)9);
                bw.Write((byte)VERSION);
                bw.Write((float)(roi.CenterPoint.X / curImageWidth));
                bw.Write((float)(roi.CenterPoint.Y / curImageHeight));
                bw.Write((float)(roi.Radius / curImageWidth));
                return ms.ToArray();
            }
        }
    }
}
