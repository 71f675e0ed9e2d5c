/*
 * Tests for the list pages, where points are picked from a source grid into a destination list.
 * The `edit` helper selects a source row, and optionally a destination row, then clicks the button
 * for one `gridAction`. One test traces each action on the control list and checks the cap at
 * `ControlPropertyStore.maxNum`. The other downloads an edited signal list to a DNP3 device
 * process, clears it locally, uploads it back and checks the order.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RWK151Tool.Tests
{
    public class ListConfigTests : AppTest
    {
        private static void edit(Form page, int sourceRow, int destRow, int action)
        {
            DataGridView source = Control<DataGridView>(page, "gridSource");
            DataGridView dest = Control<DataGridView>(page, "gridDest");
            source.CurrentCell = source.Rows[sourceRow].Cells[0];
            // A negative destRow leaves the destination selection as it is, for actions that need
            // no target row.
            if (destRow >= 0) dest.CurrentCell = dest.Rows[destRow].Cells[0];
            // Each action button is found by the `gridAction` value appended to "btnEdit".
            Control<Button>(page, "btnEdit" + action).PerformClick();
        }

        [Fact]
        public void EditsDoWhatTheirNamesSayAndAddingStopsAtMaxNum()
        {
            Form page = ApplicationData.getForm(ApplicationData.FRM_CONTROLCONFIG);
            page.Show();
            Assert.Equal(ControlPropertyStore.paraList.Count, Control<DataGridView>(page, "gridSource").RowCount);
            edit(page, 0, -1, (int)gridAction.addToLast);
            edit(page, 1, -1, (int)gridAction.addToLast);
            edit(page, 2, 1, (int)gridAction.addBeforeSelected);
            edit(page, 3, 0, (int)gridAction.addAfterSelected);
            // Trace: add 0 gives [0], add 1 gives [0,1], 2 before row 1 gives [0,2,1], 3 after row
            // 0 gives [0,3,2,1].
            Assert.Equal(new[] { 0, 3, 2, 1 }, ControlPropertyStore.destList.Select(d => (int)d.Locx));
            // `remove` acts on the selected destination row 2 (value 2); the source row plays no
            // part.
            edit(page, 0, 2, (int)gridAction.remove);
            Assert.Equal(new[] { 0, 3, 1 }, ControlPropertyStore.destList.Select(d => (int)d.Locx));
            // Row 1 now holds location 3, and the grid shows its name in cell 1.
            Assert.Equal("Active Exit", Control<DataGridView>(page, "gridDest").Rows[1].Cells[1].Value);

            // Twenty more adds would exceed the cap, so both the list and its grid are checked to
            // stop at `maxNum`.
            for (int i = 0; i < 20; i++) edit(page, 4, 0, (int)gridAction.addAfterSelected);
            Assert.Equal(ControlPropertyStore.maxNum, ControlPropertyStore.destList.Count);
            Assert.Equal(ControlPropertyStore.maxNum, Control<DataGridView>(page, "gridDest").RowCount);
        }

        [Fact]
        public void AnEditedListIsDownloadedAndKeptByTheDevice()
        {
            StandIn standIn = StartStandIn("DNP3");
            FrmMain main = OpenChannel(standIn, 2);
            DoubleClick(main, "nodeSignalConfig");
            Form page = ApplicationData.getForm(ApplicationData.FRM_SIGNALCONFIG);
            // The four rows are the device's default signal list: close, open, spring charged and
            // battery activation.
            Assert.Equal(4, Control<DataGridView>(page, "gridDest").RowCount);

            edit(page, 0, 0, (int)gridAction.remove);
            // The source grid row index equals a point's location, so `closeLoc` selects the close
            // position point; removing it from the front and adding it at the end gives [open,
            // spring, battery, close].
            edit(page, SignalPropertyStore.closeLoc, -1, (int)gridAction.addToLast);
            Control<Button>(page, "btnDownload").PerformClick();
            Assert.True(WaitFor(() => Messages.Contains("Download Success!")));

            // Clearing the local list first means the four points, in the new order, can only come
            // from the device.
            SignalPropertyStore.destList.Clear();
            Control<Button>(page, "btnUpload").PerformClick();
            Assert.True(WaitFor(() => SignalPropertyStore.destList.Count == 4 && Messages.Count(m => m == "Download Success!") == 2));
            Assert.Equal(new[] { SignalPropertyStore.openLoc, SignalPropertyStore.springLoc, SignalPropertyStore.activeBattLoc, SignalPropertyStore.closeLoc },
                SignalPropertyStore.destList.Select(d => (int)d.Locx));

            ApplicationData.commuStatus.closeCommu();
            // With the channel closed, the upload is refused with a message rather than sent.
            Control<Button>(page, "btnUpload").PerformClick();
            Assert.Contains("Please open channel first!", Messages);
        }
    }
}
