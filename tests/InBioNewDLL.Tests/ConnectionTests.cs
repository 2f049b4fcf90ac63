using Xunit;

namespace InBioNewDLL.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void ConnectsChecksAndDisconnects()
        {
            ZKInBioConnector.ZKInBioConnector connector = Panel.Connect("127.0.0.1");

            Assert.True(connector.CheckConnection());
            Assert.True(connector.Disconnect());
            Assert.False(connector.CheckConnection());
            Assert.False(connector.Disconnect());
        }

        [Fact]
        public void DoesNotConnectToAnIpThatIsNotAnAddress()
        {
            ZKInBioConnector.ZKInBioConnector connector = new ZKInBioConnector.ZKInBioConnector("1", "Test", "", 0, "entrance-panel", 4370, true, 1, "", false, false, true, false, -1, false, false, false, 0);

            Assert.False(connector.ConnectEthernet());
        }
    }

    public class DoorTests
    {
        [Fact]
        public void OpensDoorsOneToFourAndRestarts()
        {
            ZKInBioConnector.ZKInBioConnector connector = Panel.Connect("127.0.0.9");

            Assert.True(connector.UnlockDoor(5, 1));
            Assert.True(connector.Restart());
            Assert.False(connector.UnlockDoor(5, 9));
        }
    }

    public class SettingsTests
    {
        [Fact]
        public void SetsTheClockAndTheDoorSettings()
        {
            ZKInBioConnector.ZKInBioConnector connector = Panel.Connect("127.0.0.10");

            Assert.True(connector.SetDeviceTime(0));
            Assert.True(connector.SetInBioConfigurations("1", "2", "3", "4", 5, 5, 5, 5, 2, 2, 2, 2, "Nenhum", "Abertura normal", "Fecho normal", "Nenhum", 10, 10, 10, 10, true, true, true, true));
            Assert.False(connector.setInbioParameters("Door1Drivertime=5,DateTime"));
        }
    }
}
