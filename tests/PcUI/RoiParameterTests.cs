/*
 * Checks that cloning a polygon region gives an independent copy: moving the copy's points and
 * changing its Tag leave the original's points, its Tag and its PropertyChanged listeners
 * untouched.
 */
using System.Collections.Generic;
using Apps.Interface;
using Xunit;

namespace Tests.PcUI
{
    /// <summary>
    /// Region parameters as the view's copy/paste and two-way bindings use them.
    /// </summary>
    public class RoiParameterTests
    {
        [Fact]
        public void PastedPolygonCopyMovesWithoutTheOriginal()
        {
            var original = new DorderixPolygonRoiParameter { Tag = "group" };
            original.PolygonPoints.Add(new PolygonPoint { X = 1, Y = 2 });
            original.PolygonPoints.Add(new PolygonPoint { X = 3, Y = 4 });
            var heard = new List<string>();
            original.PropertyChanged += (s, e) => heard.Add(e.PropertyName);

            // The copy's points are shifted through their x and y members and read back through X,
            // so the clone must hold its own point objects.
            var copy = (DorderixPolygonRoiParameter)original.Clone();
            foreach (var p in copy.PolygonPoints)
            {
                p.x += 10;
                p.y += 10;
            }
            copy.Tag = "other";

            Assert.Equal(new[] { 11f, 13f }, new[] { copy.PolygonPoints[0].X, copy.PolygonPoints[1].X });
            Assert.Equal(new[] { 1f, 3f }, new[] { original.PolygonPoints[0].X, original.PolygonPoints[1].X });
            Assert.Equal("group", original.Tag);
            // The original raised no PropertyChanged while the copy was edited.
            Assert.Empty(heard);
        }
    }
}
