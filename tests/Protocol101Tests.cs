/*
 * Runs the 101 protocol against a StandIn process in both link modes: "101" with isBalance 1
 * expects Protocol101, and "101F" with 0 expects Protocol101F. Each case checks that start-up
 * filled the breaker and measurement values from the settings given to the process. It then sends
 * a control and waits for the breaker state to flip. A second theory runs the address and
 * cause-of-transmission lengths 1/2 and 2/1 and expects the static addrLen and cotLen to match.
 */
using Xunit;

namespace RWK151Tool.Tests
{
    public class Protocol101Tests : AppTest
    {
        [Theory]
        [InlineData("101", 1)]
        [InlineData("101F", 0)]
        public void EachModeStartsUpInterrogatesAndControls(string mode, int isBalance)
        {
            StandIn standIn = StartStandIn(mode, "Breaker open=1", "Ia=120", "Uab=10000");
            OpenChannel(standIn, 0, isBalance);
            // IsType needs the exact runtime type, so a subclass of the expected class would fail.
            Assert.IsType(isBalance == 1 ? typeof(Protocol101) : typeof(Protocol101F), ApplicationData.commuStatus.ProtocolProcess);
            Assert.Equal(1, ApplicationData.isOpen);
            Assert.Equal(120f, ApplicationData.mIa);
            Assert.Equal(10000f, ApplicationData.mUab);

            RunTask(taskType.remoteControl, ControlType.cmdClose);
            // The state is awaited rather than asserted at once, since it may change only after
            // the task has ended.
            Assert.True(WaitFor(() => ApplicationData.isClose == 1 && ApplicationData.isOpen == 0));
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(2, 1)]
        public void LayoutsFollowTheAddressAndCauseLengths(int addressLen, int cotLen)
        {
            StandIn standIn = StartStandIn("101F", "Address Len=" + addressLen, "COT Len=" + cotLen,
                "Signal type=2", "Meter type=3", "Control type=2", "Breaker close=1", "Ia=35.5", "U0=60");
            OpenChannel(standIn, 0, 0);
            Assert.Equal(addressLen, Protocol101.addrLen);
            Assert.Equal(cotLen, Protocol101.cotLen);
            Assert.Equal(1, ApplicationData.isClose);
            Assert.Equal(35.5f, ApplicationData.mIa);
            Assert.Equal(60f, ApplicationData.mU0);

            RunTask(taskType.remoteControl, ControlType.cmdOpen);
            Assert.True(WaitFor(() => ApplicationData.isOpen == 1 && ApplicationData.isClose == 0));
        }
    }
}
