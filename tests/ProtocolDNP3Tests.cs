/*
 * Checks DNP3 in two ways. Against a StandIn process, start-up must read the breaker and
 * measurements, and a close must later show as changed state. Directly, a frame built with
 * linkFrame is fed to receiveTask twice, first with one byte altered and then intact.
 */
using Xunit;

namespace RWK151Tool.Tests
{
    public class ProtocolDNP3Tests : AppTest
    {
        [Fact]
        public void StartUpReadsTheDeviceAndAControlComesBackAsAnEvent()
        {
            StandIn standIn = StartStandIn("DNP3", "Breaker open=1", "Spring ready=1", "Ic=75", "Ubc=9800");
            OpenChannel(standIn, 2);
            Assert.Equal(1, ApplicationData.isOpen);
            Assert.Equal(0, ApplicationData.isSpringNotReady);
            Assert.Equal(75f, ApplicationData.mIc);
            Assert.Equal(9800f, ApplicationData.mUbc);

            RunTask(taskType.remoteControl, ControlType.cmdClose);
            Assert.True(WaitFor(() => ApplicationData.isClose == 1 && ApplicationData.isOpen == 0));
        }

        [Fact]
        public void AFrameWithABadCrcIsDropped()
        {
            // Puts the close signal's entry in destList, which the test relies on for the frame's
            // data to reach isClose.
            SignalPropertyStore.destList.Add(SignalPropertyStore.paraList[SignalPropertyStore.closeLoc]);
            byte[] user = { 0xC0, 0xC0, 0x81, 0, 0, 1, 2, 0x01, 0, 0, 0, 0, 0x81 };
            byte[] receiveArray = new byte[1024];
            // No channel is involved; receiveTask reads the bytes the test copies into the shared
            // receiveArray.
            ProtocolDNP3 protocol = new ProtocolDNP3(null, null, receiveArray);

            byte[] frame = ProtocolDNP3.linkFrame(0x44, 2, 1, user);
            frame.CopyTo(receiveArray, 0);
            // XOR with 0x01 flips the low bit of the byte just before the last two, so the frame
            // no longer matches its CRC.
            receiveArray[frame.Length - 3] ^= 0x01;
            protocol.receiveTask(frame.Length);
            Assert.Equal(0, ApplicationData.isClose);

            // Copying the intact frame back shows that the altered byte alone caused the drop.
            frame.CopyTo(receiveArray, 0);
            protocol.receiveTask(frame.Length);
            Assert.Equal(1, ApplicationData.isClose);
        }
    }
}
