/*
 * Tests the pages opened from the main tree. A control from the device page must swap its two
 * lights. A control must be refused with a message while the channel is closed, and must fail once
 * its entry has been removed. The packet page must list each sent and received frame with a
 * millisecond time stamp and must empty on Clear.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace RWK151Tool.Tests
{
    public class ViewTests : AppTest
    {
        [Fact]
        public void AControlFromViewDeviceChangesItsLight()
        {
            StandIn standIn = StartStandIn("104", "Breaker open=1", "Ia=120");
            FrmMain main = OpenChannel(standIn, 1);
            DoubleClick(main, "nodeViewBase");
            Form page = ApplicationData.getForm(ApplicationData.FRM_VIEWBASE);
            // The settings set only the open state, so gray marks the light that is off, lblLight1
            // here.
            Label open = Control<Label>(page, "lblLight0"), closed = Control<Label>(page, "lblLight1");
            Assert.Equal(Color.Gray, closed.BackColor);
            Assert.NotEqual(Color.Gray, open.BackColor);
            // The label shows the measurement with two decimals, so 120 becomes 120.00.
            Assert.Equal("Ia: 120.00", Control<Label>(page, "lblMeasure0").Text);

            Control<Button>(page, "btnControl1").PerformClick();
            // Button 1 is expected to close the breaker; the lights swap once the new state is
            // read.
            Assert.True(WaitFor(() => closed.BackColor != Color.Gray && open.BackColor == Color.Gray));
        }

        [Fact]
        public void AControlIsRefusedWhileClosedAndFailsWhenNotInTheList()
        {
            // The process runs but the channel stays closed, so the first click meets a closed
            // channel.
            StandIn standIn = StartStandIn("104");
            FrmMain main = (FrmMain)ApplicationData.getForm(ApplicationData.FRM_MAIN);
            main.Show();
            DoubleClick(main, "nodeViewBase");
            Form page = ApplicationData.getForm(ApplicationData.FRM_VIEWBASE);
            Control<Button>(page, "btnControl2").PerformClick();
            Assert.Equal(new[] { "Please open channel first!" }, Messages);

            OpenChannel(standIn, 1);
            ControlPropertyStore.destList.RemoveAt(1);   // the stand-in's list: close, battery activation
            Control<Button>(page, "btnControl2").PerformClick();
            // The failure comes from the task, so its message box is awaited, and the task must
            // still end with CallTask back at 0.
            Assert.True(WaitFor(() => Messages.Contains("Fail!")));
            Assert.Equal(0, ApplicationData.commuStatus.ProtocolProcess.CallTask);
        }

        [Fact]
        public void TheFramesOfAnExchangeReachViewPacket()
        {
            StandIn standIn = StartStandIn("MODBUS");
            FrmMain main = (FrmMain)ApplicationData.getForm(ApplicationData.FRM_MAIN);
            main.Show();
            DoubleClick(main, "nodeViewPacket");
            ListBox packets = Control<ListBox>(ApplicationData.getForm(ApplicationData.FRM_VIEWPACKET), "lstPacket");
            OpenChannel(standIn, 3);
            // At least 12 lines are awaited so that the start-up exchange is listed; item 0 is the
            // first frame sent and item 1 is its answer.
            Assert.True(WaitFor(() => packets.Items.Count >= 12));
            // The last two bytes are matched by any pair of characters, so the pattern fixes only
            // the bytes before them.
            Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d\.\d{3} TX EB 90 01 01 00 00 00 \w\w \w\w $"), (string)packets.Items[0]);
            Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d\.\d{3} RX EB 90 01 01 00 58 00 "), (string)packets.Items[1]);
            Assert.Matches(new Regex(@" TX 01 02 00 00 00 10 \w\w \w\w $"), (string)packets.Items[8]);

            Control<Button>(ApplicationData.getForm(ApplicationData.FRM_VIEWPACKET), "btnClear").PerformClick();
            // No wait is needed: Clear empties the list within the click.
            Assert.Empty(packets.Items);
        }
    }
}
