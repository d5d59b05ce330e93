/*
 * Checks UlementEx.RoundLayoutValue snapping values to device pixels.
 */
using IXRANEX.Controls;
using Xunit;

namespace Tests.Imaging
{
    public class UlementExTests
    {
        [Fact]
        public void SnapsToWholeDevicePixels()
        {
            // 3 × 1.25 = 3.75 rounds to 4 pixels, and 4 / 1.25 = 3.2; a scale of 0 returns 2.6
            // unchanged.
            Assert.Equal(3.2, UlementEx.RoundLayoutValue(3, 1.25), 10);
            Assert.Equal(3.0, UlementEx.RoundLayoutValue(2.6, 1.0));
            Assert.Equal(2.6, UlementEx.RoundLayoutValue(2.6, 0));
        }
    }
}
