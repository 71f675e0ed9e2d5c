/*
 * Opens a 104 channel to a StandIn process with the breaker open, the spring ready and three
 * measurements set, and checks that start-up read them. It then runs a close control and a
 * cmdActive control, awaiting each resulting state.
 */
using Xunit;

namespace RWK151Tool.Tests
{
    public class Protocol104Tests : AppTest
    {
        [Fact]
        public void StartUpInterrogatesAndControlsArriveSpontaneously()
        {
            StandIn standIn = StartStandIn("104", "Breaker open=1", "Spring ready=1", "Ia=120", "Uab=10000", "I0=20", "Meter type=2");
            OpenChannel(standIn, 1);
            Assert.Equal(1, ApplicationData.isOpen);
            Assert.Equal(0, ApplicationData.isClose);
            // "Spring ready=1" is expected to read as isSpringNotReady 0, the inverse sense.
            Assert.Equal(0, ApplicationData.isSpringNotReady);
            Assert.Equal(120f, ApplicationData.mIa);
            Assert.Equal(10000f, ApplicationData.mUab);
            Assert.Equal(20f, ApplicationData.mI0);

            RunTask(taskType.remoteControl, ControlType.cmdClose);
            Assert.True(AppTest.WaitFor(() => ApplicationData.isClose == 1 && ApplicationData.isOpen == 0));
            RunTask(taskType.remoteControl, ControlType.cmdActive);
            Assert.True(AppTest.WaitFor(() => ApplicationData.isActive == 1));
        }
    }
}
