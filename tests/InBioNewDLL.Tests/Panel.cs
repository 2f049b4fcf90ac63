using System;
using System.Linq;
using Xunit;

namespace InBioNewDLL.Tests
{
    // Connects a real connector to the stand-in panel, as a host would, and reads the panel's tables through it.
    static class Panel
    {
        public static ZKInBioConnector.ZKInBioConnector Connect(string ip, bool isC3 = false, int inbioEventTrigger = -1, int numberToAddTwoCards = 0)
        {
            ZKInBioConnector.ZKInBioConnector connector = new ZKInBioConnector.ZKInBioConnector("1", "Test", "", 0, ip, 4370, true, 1, "", isC3, false, true, false, inbioEventTrigger, false, false, numberToAddTwoCards > 0, numberToAddTwoCards);
            connector.ErrorConnectingDevice = (sender, e) => Assert.Fail(e.Error);
            Assert.True(connector.ConnectEthernet());
            return connector;
        }

        // The records that the filter matches, each its fields joined by commas.
        public static string[] Read(ZKInBioConnector.ZKInBioConnector connector, string table, string fields, string filter)
        {
            string result;
            Assert.True(connector.InbioData(0, table, fields, filter, "", out result));
            return result.Split('\0')[0].Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
        }

        // The panel's encoding of a time, the one that SetDeviceTime writes.
        public static int TimeSecond(DateTime time)
        {
            return ((time.Year - 2000) * 12 * 31 + (time.Month - 1) * 31 + time.Day - 1) * 86400 + (time.Hour * 60 + time.Minute) * 60 + time.Second;
        }
    }
}
