/*
 * Checks Modbus in two ways. Against a StandIn process, a control's result is asserted as soon as
 * RunTask returns. Directly, hand-built answers go to receiveTask: an exception reply and a frame
 * with a wrong CRC, sent together, must leave isClose at 0, while the same frame with its CRC
 * intact must set it.
 */
using Xunit;

namespace RWK151Tool.Tests
{
    public class ProtocolModbusTests : AppTest
    {
        [Fact]
        public void StartUpReadsTheDeviceAndAControlIsSeenAtTheNextRead()
        {
            StandIn standIn = StartStandIn("MODBUS", "Breaker close=1", "Ib=42", "U0=300");
            OpenChannel(standIn, 3);
            Assert.Equal(1, ApplicationData.isClose);
            Assert.Equal(42f, ApplicationData.mIb);
            Assert.Equal(300f, ApplicationData.mU0);

            RunTask(taskType.remoteControl, ControlType.cmdOpen);
            // There is no WaitFor here: the new state must already be read when the task ends.
            Assert.Equal(1, ApplicationData.isOpen);
            Assert.Equal(0, ApplicationData.isClose);
        }

        [Fact]
        public void ABadCrcOrAnExceptionAnswerIsNotData()
        {
            SignalPropertyStore.destList.Add(SignalPropertyStore.paraList[SignalPropertyStore.closeLoc]);
            byte[] receiveArray = new byte[1024];
            ProtocolModbus protocol = new ProtocolModbus(null, null, receiveArray);

            byte[] exception = { 1, 0x82, 0x02, 0, 0 };
            // 0x82 is function 2 with the high bit set, which is the Modbus exception form; the
            // last two bytes are left for the CRC over the first 3.
            CommonUtil.modbusCrcMake(exception, 3);
            byte[] signals = { 1, 0x02, 2, 0x01, 0x00, 0, 0 };
            CommonUtil.modbusCrcMake(signals, 5);
            byte[] badCrc = (byte[])signals.Clone();
            // Inverting byte 6, the last CRC byte, leaves the data unchanged, so only the CRC
            // check can reject the frame.
            badCrc[6] ^= 0xFF;

            exception.CopyTo(receiveArray, 0);
            badCrc.CopyTo(receiveArray, exception.Length);
            // Both bad answers arrive back to back in one call, 5 + 7 = 12 bytes.
            protocol.receiveTask(exception.Length + badCrc.Length);
            Assert.Equal(0, ApplicationData.isClose);

            signals.CopyTo(receiveArray, 0);
            protocol.receiveTask(signals.Length);
            Assert.Equal(1, ApplicationData.isClose);
        }
    }
}
