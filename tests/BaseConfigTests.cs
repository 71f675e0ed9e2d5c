/*
 * Tests for the base parameter page and the parameter store. The page's private cell-end-edit
 * handler is driven by reflection to check how an entered value is range-checked, scaled and
 * written back to `ParaPropertyStore.paraList`. Saving to a path that cannot be written must give
 * exactly one message. The parameter block's byte array must round-trip through `initParaList` and
 * `byteArrayToParaList`.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace RWK151Tool.Tests
{
    public class BaseConfigTests : AppTest
    {
        [Fact]
        public void ModifyValueOutOfRangeIsRefusedAndPutBack()
        {
            FrmBaseConfig page = (FrmBaseConfig)ApplicationData.getForm(ApplicationData.FRM_BASECONFIG);
            page.Show();
            DataGridView grid = Control<DataGridView>(page, "gridSet");
            // The grid has one row more than the parameter list, and row i shows `paraList[i]`, so
            // a parameter's location doubles as its row index below.
            Assert.Equal(ParaPropertyStore.paraList.Count, grid.Rows.Count - 1);
            int row = ParaPropertyStore.addressLenParaLoc;   // range 1 to 2, now 2

            // 3 is above the range of 1 to 2, so it is refused with one message and both the shown
            // value in cell 3 and `NowValue` stay at 2.
            edit(page, grid, row, "3");
            Assert.Equal(new[] { "Out of border!" }, Messages);
            Assert.Equal("2", grid.Rows[row].Cells[3].Value);
            Assert.Equal(2, ParaPropertyStore.paraList[row].NowValue);

            edit(page, grid, row, "1");
            // `Single` means no further message was added, so 1 was accepted without a warning.
            Assert.Single(Messages);
            Assert.Equal("1", grid.Rows[row].Cells[3].Value);
            Assert.Equal(1, ParaPropertyStore.paraList[row].NowValue);

            row = ParaPropertyStore.convertIParaLoc;   // two decimals
            edit(page, grid, row, "1.13");
            Assert.Single(Messages);
            Assert.Equal("1.13", grid.Rows[row].Cells[3].Value);
            // Two decimals are kept as an integer times 100: "1.13" is stored as 113 while the
            // cell shows the text as entered.
            Assert.Equal(113, ParaPropertyStore.paraList[row].NowValue);
        }

        [Fact]
        public void SaveConfigSaysWhenTheFileCannotBeWritten()
        {
            FrmBaseConfig page = (FrmBaseConfig)ApplicationData.getForm(ApplicationData.FRM_BASECONFIG);
            page.Show();
            // This file answer is a path the save cannot write to, and the test expects exactly
            // one message about it.
            FileAnswer = "/proc/parameters.rw";
            Control<Button>(page, "btnSaveFile").PerformClick();
            Assert.Single(Messages);
        }

        /// <summary>
        /// Setting a cell's `Value` in code does not raise `CellEndEdit`, so the private handler is
        /// invoked through reflection with the same grid and cell coordinates an edit would give.
        /// </summary>
        private static void edit(FrmBaseConfig page, DataGridView grid, int row, string value)
        {
            grid.Rows[row].Cells[(int)columnIndex.modifyValue].Value = value;
            typeof(FrmBaseConfig).GetMethod("gridSet_CellEndEdit", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(page, new object[] { grid, new DataGridViewCellEventArgs((int)columnIndex.modifyValue, row) });
        }

        [Fact]
        public void SavedParametersLoadBackThroughTheByteArray()
        {
            ParaPropertyStore.paraList[ParaPropertyStore.cotLenParaLoc].NowValue = 1;
            ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc].NowValue = 2500;
            // Each parameter takes two bytes in the block, so 2500 and 9600, both above 255, check
            // that both bytes survive.
            int length = ParaPropertyStore.paraList.Count * 2;
            byte[] saved = new byte[length];
            Array.Copy(ParaPropertyStore.getParaByteArray(), saved, length);

            // `initParaList` resets the list, so the asserts below can only pass if the values
            // come back out of the copied bytes; the trace shows that `SrcValue` is also set from
            // them and that `paraList[1]` (9600), which the test never set, is restored as well.
            ParaPropertyStore.initParaList();
            Array.Copy(saved, ParaPropertyStore.paraByteArray, length);
            ParaPropertyStore.byteArrayToParaList();
            Assert.Equal(1, ParaPropertyStore.paraList[ParaPropertyStore.cotLenParaLoc].NowValue);
            Assert.Equal(2500, ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc].NowValue);
            Assert.Equal(2500, ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc].SrcValue);
            Assert.Equal(9600, ParaPropertyStore.paraList[1].NowValue);
        }
    }
}
