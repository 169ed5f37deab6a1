/*
 * Checks the restriction built from a configuration byte buffer. The factory returns one shared
 * instance. A 42-byte buffer marks it constructed, and its bits then gate lasers and channels. A
 * 41-byte buffer leaves it unconstructed, and laser checks then pass.
 */
using BelriZa;
using CTG_Cytometer_RDC;
using Xunit;

namespace BelriZa.Tests
{
    public class RestrictionTests
    {
        [Fact]
        public void ConstructDecodesLaserAndChannelBitsMostSignificantFirst()
        {
            ICytometerRestriction restriction = BelriZa_Factory.CreateCytometerRestriction();
            Assert.Same(restriction, BelriZa_Factory.CreateCytometerRestriction());
            byte[] data = new byte[42];
            data[0] = 0xA0; // laser 1 on, its channel 0 off, channel 1 on; laser 2 (bit 7) off
            restriction.Construct(data);
            Assert.True(restriction.IsConstructed);
            Assert.True(restriction.CheckLaserAvailable(EnumLaser_ID.EnumLaser_ID_1));
            Assert.False(restriction.CheckLaserAvailable(EnumLaser_ID.EnumLaser_ID_2));
            Assert.False(restriction.CheckChannelAvailable(EnumLaser_ID.EnumLaser_ID_1, 0));
            Assert.True(restriction.CheckChannelAvailable(EnumLaser_ID.EnumLaser_ID_1, 1));
            Assert.True(restriction.CheckLaserAvailable(EnumLaser_ID.NullLaser));

            // This buffer is one byte shorter than the one above. The shared instance goes back to
            // unconstructed and now reports laser 2 available, which the constructed state
            // refused.
            restriction.Construct(new byte[41]);
            Assert.False(restriction.IsConstructed);
            Assert.True(restriction.CheckLaserAvailable(EnumLaser_ID.EnumLaser_ID_2));
        }
    }
}
