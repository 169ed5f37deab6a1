using Xunit;

namespace BelriZa.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void InstrumentConnectsPowersOnAndInitialises()
        {
            ICytometer cytometer = Instrument.Ready();
            Assert.True(cytometer.IsConnect());
        }
    }
}
