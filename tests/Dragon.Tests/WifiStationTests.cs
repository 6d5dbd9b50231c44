/*
 * Drives WifiStation through enable and disable calls and checks the bool each call returns, which
 * is true only when the call changes the state.
 */
using Dragon;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>
    /// WifiStation against the RtHNCtrl stand-in, the way WifiStationPage's switch drives it.
    /// </summary>
    public class WifiStationTests
    {
        [Fact]
        public void EnablesFromTheInitialStateOnlyOnce()
        {
            WifiStation station = new WifiStation();

            // A new station starts disabled, so disabling first reports no change.
            Assert.False(station.DisableWifiStation());
            Assert.True(station.EnableWifiStation());
            Assert.False(station.EnableWifiStation());
        }

        [Fact]
        public void EnablesAgainAfterADisable()
        {
            WifiStation station = new WifiStation();

            Assert.True(station.EnableWifiStation());
            Assert.True(station.DisableWifiStation());
            // A second disable in a row returns false, and enabling after it succeeds again.
            Assert.False(station.DisableWifiStation());
            Assert.True(station.EnableWifiStation());
        }
    }
}
