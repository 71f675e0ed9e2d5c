/*
 * Tests for the communication channel. One test checks the settings dialog: an empty IP is refused
 * and nothing is stored, and a complete entry is stored in `ApplicationData.commuStatus`. Another
 * opens a channel to a device process started by the test, downloads and uploads one parameter
 * through it, and closes the channel. A third opens the default serial port with nothing attached
 * and expects a failure.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RWK151Tool.Tests
{
    public class ChannelTests : AppTest
    {
        [Fact]
        public void ConfigChannelStoresTheFieldsAndRefusesAnEmptyIp()
        {
            // The status object is taken before the dialog runs, so the asserts check that the
            // dialog writes into this same instance.
            CommunicationStatus status = ApplicationData.commuStatus;
            FrmInitComm dialog = (FrmInitComm)ApplicationData.getForm(ApplicationData.FRM_INITCOMM);
            dialog.Show();
            Assert.Equal("COM1", Control<TextBox>(dialog, "txtPort").Text);
            Assert.Equal("9600", Control<ComboBox>(dialog, "cbBaudrate").Text);

            Control<ComboBox>(dialog, "cbInterface").SelectedIndex = 1;
            Control<TextBox>(dialog, "txtPort").Text = "2404";
            Control<ComboBox>(dialog, "cbProtocol").SelectedIndex = 1;
            Control<TextBox>(dialog, "txtDeviceAddr").Text = "3";
            Control<Button>(dialog, "btnConfirm").PerformClick();
            Assert.Equal(new[] { "Error" }, Messages);
            // An interface value of 0 shows that the refused confirm stored none of the fields
            // typed above.
            Assert.Equal(0, status.ComInterface);

            Control<TextBox>(dialog, "txtIp").Text = "127.0.0.1";
            Control<Button>(dialog, "btnConfirm").PerformClick();
            Assert.Single(Messages);
            Assert.Equal(1, status.ComInterface);
            Assert.Equal(2404, status.ComPort);
            Assert.Equal("127.0.0.1", status.ComIp);
            Assert.Equal(1, status.Protocol);
            Assert.Equal(3, status.DeviceAddr);
            // The station address is 2 although this test never sets it, so it comes from the
            // dialog's own default.
            Assert.Equal(2, status.StationAddr);
        }

        [Fact]
        public void OpenReadsTheDeviceAndADownloadIsKeptByIt()
        {
            StandIn standIn = StartStandIn("MODBUS", "I factor=250");
            FrmMain main = OpenChannel(standIn, 3);
            Assert.Contains("Open Channel Success!", Messages);
            ParaProperty factor = ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc];
            // 250 here shows that opening the channel read the parameter block from the device.
            Assert.Equal(250, factor.NowValue);

            DoubleClick(main, "nodeBaseConfig");
            FrmBaseConfig page = (FrmBaseConfig)ApplicationData.getForm(ApplicationData.FRM_BASECONFIG);
            factor.NowValue = 300;
            Control<Button>(page, "btnDownload").PerformClick();
            Assert.True(WaitFor(() => Messages.Contains("Download Success!")));

            // Setting 1 locally and uploading shows the 300 came back from the device; the upload
            // also reports "Download Success!", so two such messages are expected.
            factor.NowValue = 1;
            Control<Button>(page, "btnUpload").PerformClick();
            Assert.True(WaitFor(() => factor.NowValue == 300 && Messages.Count(m => m == "Download Success!") == 2));
            // The grid shows the stored value divided by 100 with two decimals: 300 gives "3.00".
            Assert.True(WaitFor(() => "3.00".Equals(Control<DataGridView>(page, "gridSet").Rows[factor.Locx].Cells[2].Value)));

            DoubleClick(main, "nodeCloseCommu");
            Assert.Contains("Close Channel Success!", Messages);
            Assert.False(ApplicationData.commuStatus.IsConnected);
        }

        [Fact]
        public void OpeningASerialPortWithNoDeviceFails()
        {
            FrmMain main = (FrmMain)ApplicationData.getForm(ApplicationData.FRM_MAIN);
            main.Show();
            // The channel defaults are COM1 at 9600 and nothing is attached, so opening fails with
            // one message and the status stays disconnected.
            DoubleClick(main, "nodeOpenCommu");
            Assert.Equal(new[] { "Open Channel Failure!" }, Messages);
            Assert.False(ApplicationData.commuStatus.IsConnected);
        }
    }
}
