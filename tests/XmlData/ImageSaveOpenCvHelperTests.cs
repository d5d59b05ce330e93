/*
 * Exercises the OpenCV-backed image helpers: decoding an encoded image back to single-channel
 * pixels, drawing a through line extended to the image borders, checking save paths, and reporting
 * a failed file write through a static error event. Tests that need the native OpenCV library use
 * a fact attribute that skips them off x86-64, while the path and write tests run everywhere.
 */
using System.IO;
using System.Runtime.InteropServices;
using Apps.Data.Common;
using OpenCvSharp;
using VMControls.RenderInterface;
using Xunit;

namespace Tests.XmlData
{
    /// <summary>
    /// A test that needs OpenCvSharp's native library, which is served for x86-64 only: skipped
    /// on other machines.
    /// </summary>
    public sealed class OpenCvFactAttribute : FactAttribute
    {
        public OpenCvFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
            {
                Skip = "OpenCvSharp4's native runtime exists for x86-64 only";
            }
        }
    }

    public class ImageSaveOpenCvHelperTests
    {
        /// <summary>
        /// Minimal line stub whose white stroke lights all three channels, so checking the first
        /// channel is enough to see that a pixel was drawn.
        /// </summary>
        private class ThroughLine : ILine
        {
            public System.Windows.Point StartPoint { get; set; }
            public System.Windows.Point EndPoint { get; set; }
            public bool IsThroughLine => true;
            public double Opacity => 1;
            public string Stroke => "#FFFFFF";
            public string Fill => null;
            public double StrokeThickness => 2;
            public string ToolTip => null;
        }

        [OpenCvFact]
        public void BytesToImageDataDecodesAnEncodedImageToGrayPixels()
        {
            // Six values fill a 2-row by 3-column single-channel image, and the decoded bytes are
            // expected back in the same row-major order.
            byte[] gray = { 0, 40, 80, 120, 160, 200 };
            byte[] png;
            using (var mat = Mat.FromPixelData(2, 3, MatType.CV_8UC1, gray))
            using (var color = mat.CvtColor(ColorConversionCodes.GRAY2BGR))
            {
                // The pixels are encoded as three-channel PNG, so the round trip also proves the
                // helper converts colour back to gray without changing the values.
                png = color.ImEncode(".png");
            }

            Assert.Equal(gray, ImageSaveOpenCvHelper.BytesToImageData(png));
        }

        [OpenCvFact]
        public void AThroughLineAcrossACornerIsDrawnFromBorderToBorder()
        {
            // The line leaves the bottom-left corner (0,100) and meets the top border at (50,0).
            using (var img = new Mat(100, 100, MatType.CV_8UC3, Scalar.All(0)))
            {
                // Through (0,100) and (25,50) the slope is -2, so y = 100 - 2x, which reaches y =
                // 0 at x = 50.
                img.DrawThroughLine(new ThroughLine { StartPoint = new System.Windows.Point(0, 100), EndPoint = new System.Windows.Point(25, 50) });

                Assert.True(img.At<Vec3b>(50, 25).Item0 > 0);
                // At column 49 the line sits at y = 100 - 98 = 2, past the given end point, so a
                // lit pixel here shows the segment was extended to the border.
                Assert.True(img.At<Vec3b>(2, 49).Item0 > 0);
            }
        }

        [Fact]
        public void ImagePathCheckRefusesAMissingFolderOrAnotherExtension()
        {
            string dir = Path.GetTempPath();
            Assert.True(ImageSaveOpenCvHelper.ImagePathCheck(Path.Combine(dir, "a.bmp")));
            Assert.False(ImageSaveOpenCvHelper.ImagePathCheck(Path.Combine(dir, "a.tif")));
            // A bmp in an existing folder passes, but unlike RegexCheckHelper.ImagePathCheck a
            // missing folder is refused rather than created.
            Assert.False(ImageSaveOpenCvHelper.ImagePathCheck(Path.Combine(dir, "no-such-folder-" + System.Guid.NewGuid().ToString("N"), "a.bmp")));
        }

        [Fact]
        public void AFailedWriteIsReportedThroughTheErrorEvent()
        {
            string file = Path.Combine(Path.GetTempPath(), "no-such-folder-" + System.Guid.NewGuid().ToString("N"), "a.bmp");
            System.Exception reported = null;
            // The error event is static and shared, so only a report naming this test's file is
            // kept, and reports from other writes are ignored.
            System.EventHandler<ErrorEventArgs> onError = (s, e) => { if (e.GetException().Message.Contains(file)) reported = e.GetException(); };
            ImageSaveOpenCvHelper.ErrorEvent += onError;
            try
            {
                Assert.False(ImageSaveOpenCvHelper.WriteByteToFile(new byte[] { 1 }, file));
                Assert.IsType<DirectoryNotFoundException>(reported);
            }
            finally
            {
                // Detached in finally so the static event drops this handler even when an assert
                // fails.
                ImageSaveOpenCvHelper.ErrorEvent -= onError;
            }
        }
    }
}
