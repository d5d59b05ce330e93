/*
 * Round-trips each ROI model through its stored record. GetParseBytes writes a type byte, the
 * version byte, then the shape's values with positions and sizes divided by the image size. The
 * matching struct, read from the record body, rebuilds a pixel model through GetIROI. Rectangles,
 * rings, sectors, circle calipers and polygons are covered, including which model class a
 * rectangle record comes back as.
 */
using System.IO;
using System.Windows;
using Apps.XmlParser.ParamTab;
using DaltaNor.Common;
using Xunit;

namespace Tests.Apps
{
    /// <summary>
    /// A ROI is stored as a record: a type byte, the version byte, then its values as fractions of
    /// the image size. Loading reads the record into its struct and scales it back to pixels.
    /// </summary>
    public class RoiRecordTests
    {
        /// <summary>
        /// Every record uses this image size. 640 / 1280 = 0.5 and 180 / 720 = 0.25, so these
        /// fractions are exact in float.
        /// </summary>
        private const int W = 1280;
        private const int H = 720;

        private static T Decode<T>(byte[] record)
        {
            // Skips the two header bytes (type and version) and maps the rest of the record onto
            // T.
            return ExternalCallHelper.BytesToStruct<T>(record, 2, record.Length - 2);
        }

        [Fact]
        public void Rectangle_IsStoredAsFractionsAndLoadsBack()
        {
            var rect = new RectROIModel { CenterPoint = new Point(640, 180), Width = 320, Height = 72, Angle = 30 };

            byte[] record = rect.GetParseBytes(W, H);

            // 22 bytes: the two header bytes plus five 4-byte floats for centre X, centre Y,
            // width, height and angle.
            Assert.Equal(22, record.Length);
            Assert.Equal(2, record[0]);
            Assert.Equal(RoiParamExtern.VERSION, record[1]);
            ROIBox box = Decode<ROIBox>(record);
            // Centre and size are stored as fractions: 640/1280, 180/720, 320/1280 and 72/720. The
            // angle stays in degrees, unscaled.
            Assert.Equal(0.5f, box.CenterX);
            Assert.Equal(0.25f, box.CenterY);
            Assert.Equal(0.25f, box.Width);
            Assert.Equal(0.1f, box.Height);
            Assert.Equal(30f, box.Angle);

            var loaded = Assert.IsType<RectROIModel>(box.GetIROI(W, H, false, false));
            // Scaling back from float fractions is inexact, so pixel values are compared to three
            // decimals.
            Assert.Equal(640, loaded.CenterPoint.X, 3);
            Assert.Equal(180, loaded.CenterPoint.Y, 3);
            Assert.Equal(320, loaded.Width, 3);
            Assert.Equal(72, loaded.Height, 3);
            Assert.Equal(30, loaded.Angle, 3);
        }

        [Fact]
        public void Rectangle_LoadsAsLineRectWhenThePageDrawsLineBoxes()
        {
            ROIBox box = Decode<ROIBox>(new RectROIModel { Width = 10, Height = 10 }.GetParseBytes(W, H));

            // The two flags choose the model class. Both true gives a line rectangle, only the
            // second gives a sequence rectangle, and both false (previous test) gives a plain
            // rectangle.
            Assert.IsType<LineRectROIModel>(box.GetIROI(W, H, true, true));
            Assert.IsType<SeqRectROIModel>(box.GetIROI(W, H, false, true));
        }

        [Fact]
        public void Ring_LoadsBackAsCircle_SectorKeepsItsAngles()
        {
            var circle = new CircleROIModel { CenterPoint = new Point(640, 360), Radius = 128, MinRadius = 64 };
            var sector = new SectorROIModel { CenterPoint = new Point(640, 360), Radius = 128, MinRadius = 64, StartAngle = 10, EndAngle = 80 };

            byte[] circleRecord = circle.GetParseBytes(W, H);
            byte[] sectorRecord = sector.GetParseBytes(W, H);

            // Circle and sector share type byte 3 and the ROISectorRing struct, yet each loads
            // back as the class it was saved from.
            Assert.Equal(3, circleRecord[0]);
            Assert.Equal(3, sectorRecord[0]);
            var loadedCircle = Assert.IsType<CircleROIModel>(Decode<ROISectorRing>(circleRecord).GetIROI(W, H));
            Assert.Equal(128, loadedCircle.Radius, 3);
            Assert.Equal(64, loadedCircle.MinRadius, 3);
            Assert.Equal(360, loadedCircle.CenterPoint.Y, 3);
            var loadedSector = Assert.IsType<SectorROIModel>(Decode<ROISectorRing>(sectorRecord).GetIROI(W, H));
            Assert.Equal(10, loadedSector.StartAngle, 3);
            Assert.Equal(80, loadedSector.EndAngle, 3);
        }

        [Fact]
        public void CircleCaliper_KeepsStartAngleSizesAndCount()
        {
            var caliper = new CircleCaliperROIModel
            {
                CenterPoint = new Point(320, 360),
                Radius = 256,
                StartAngle = 45,
                CaliperWidth = 36,
                CaliperHeight = 64,
                CaliperNum = 12,
            };

            byte[] record = caliper.GetParseBytes(W, H);

            // 34 bytes: the two header bytes plus 32 bytes of caliper values.
            Assert.Equal(34, record.Length);
            Assert.Equal(6, record[0]);
            ROICircleCaliper stored = Decode<ROICircleCaliper>(record);
            // The radius is stored as a fraction of the width: 256 / 1280 = 0.2. The caliper count
            // is stored as an unsigned integer, unscaled.
            Assert.Equal(0.2f, stored.MaxRadius);
            Assert.Equal(12u, stored.CaliperNum);
            var loaded = Assert.IsType<CircleCaliperROIModel>(stored.GetIROI(W, H));
            Assert.Equal(320, loaded.CenterPoint.X, 3);
            Assert.Equal(256, loaded.Radius, 3);
            Assert.Equal(45, loaded.StartAngle, 3);
            Assert.Equal(36, loaded.CaliperWidth, 3);
            Assert.Equal(64, loaded.CaliperHeight, 3);
            Assert.Equal(12u, loaded.CaliperNum);
        }

        [Fact]
        public void Polygon_IsCountThenPointPairs()
        {
            var polygon = new PolygonROIModel();
            polygon.PolygonPoints.Add(new Point(0, 0));
            polygon.PolygonPoints.Add(new Point(640, 72));
            polygon.PolygonPoints.Add(new Point(1280, 720));

            byte[] record = polygon.GetParseBytes(W, H);

            // 30 bytes: two header bytes, a 4-byte count, then three points of two 4-byte floats
            // each (2 + 4 + 24).
            Assert.Equal(30, record.Length);
            Assert.Equal(4, record[0]);
            // The record's length depends on the point count, so it is read field by field rather
            // than mapped onto a struct with Decode.
            var reader = new BinaryReader(new MemoryStream(record, 2, record.Length - 2));
            var stored = new ROIPolygon(reader.ReadUInt32());
            for (int i = 0; i < stored.Num; i++)
            {
                stored.Points[i] = new FloatPoint { X = reader.ReadSingle(), Y = reader.ReadSingle() };
            }
            Assert.Equal(3u, stored.Num);
            Assert.Equal(0.5f, stored.Points[1].X);
            // Point (640, 72) is stored as 640/1280 and 72/720.
            Assert.Equal(0.1f, stored.Points[1].Y);
            var loaded = Assert.IsType<PolygonROIModel>(stored.GetIROI(W, H));
            // The points come back as the same pixels, in the same order.
            Assert.Equal(polygon.PolygonPoints, loaded.PolygonPoints);
        }
    }
}
