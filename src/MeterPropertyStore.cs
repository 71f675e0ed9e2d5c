/*
 * Holds a catalogue of twenty measured quantities and an ordered selection of up to fifty of them
 * for the meter configuration form, converting that selection to and from a byte image.
 * initParaList allocates all shared state and must run before any other method. changeDestGrid
 * edits destList from grid actions and redraws the destination grid. getParaByteArray encodes the
 * selection as one byte per slot. setParaByteArray decodes received bytes back into destList and,
 * when the form is visible, refreshes its grid on the form's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RWK151Tool
{
    class MeterPropertyStore
    {

        /// <summary>
        /// Slot count: the most entries changeDestGrid lets destList hold, and the number of bytes
        /// encoded and decoded. The catalogue has only twenty entries, so filling every slot
        /// requires repeats.
        /// </summary>
        public static int maxNum = 50;


        /// <summary>
        /// Catalogue in fixed order; a byte value b refers to paraList[b - 1].
        /// </summary>
        public static List<DotProperty> paraList;
        /// <summary>
        /// Current selection in slot order.
        /// </summary>
        public static List<DotProperty> destList;

        /// <summary>
        /// 500-byte shared buffer; the first maxNum bytes carry the selection.
        /// </summary>
        public static byte[] paraByteArray;


        /// <summary>
        /// Each slot becomes Locx + 1, and slots past the selection become 0. Example: a lone entry
        /// with Locx 8 encodes as 9 followed by 49 zeros. The shared buffer is returned rather than
        /// a fresh array.
        /// </summary>
        public static byte[] getParaByteArray()
        {
            int j = 0;
            for (int i = 0; i < destList.Count; i++)
            {
                paraByteArray[j++] = (byte)(destList[i].Locx + 1);
            }
            for (int i = destList.Count; i < maxNum; i++)
            {
                paraByteArray[j++] = 0;
            }
            return paraByteArray;
        }
        /// <summary>
        /// Copies bytes 7 through 56 of receiveArray, so it must be at least 57 bytes long, and
        /// then rebuilds destList. The success box appears only when the form is visible and Inited
        /// equals hasDownloaded.
        /// </summary>
        public static void setParaByteArray(byte[] receiveArray)
        {
            bool isFormShow = ApplicationData.isFormVisible(FormLocation.FrmMeterConfig);
            int offsetPos = 7;
            for (int i = 0; i < maxNum; i++)
            {
                paraByteArray[i] = receiveArray[offsetPos + i];
            }
            byteArrayToParaList();

            if (isFormShow)
            {
                if (ApplicationData.commuStatus.ProtocolProcess.Inited == (int)downloadType.hasDownloaded)
                {
                    MessageBox.Show(LanguageStore.getName(LanguageStore.ID_DOWNLOAD_SUCCESS), "Success", MessageBoxButtons.OK);
                }
                FrmMeterConfig formConfig = (FrmMeterConfig)ApplicationData.getForm(FormLocation.FrmMeterConfig);
                // The grid belongs to the form, so Invoke runs the refresh on the form's thread.
                formConfig.Invoke(new EventHandler(delegate
                {
                    setDestGridByParaList(formConfig.getGridDest());
                }));
            }
        }



        /// <summary>
        /// The source row index doubles as the catalogue index, so the source grid must list
        /// paraList in order. Entries go before or after the destination's current row; on an empty
        /// destination they go to slot 0 or the end. Removal deletes the current row. Additions are
        /// refused once the destination holds maxNum rows.
        /// </summary>
        public static void changeDestGrid(DataGridView gridSource, DataGridView gridDest, int action)
        {
            int row = gridSource.CurrentRow.Index;

            DotProperty temDotProperty = paraList[row];
            if (action == (int)gridAction.addToLast)
            {
                if (gridDest.RowCount >= MeterPropertyStore.maxNum)
                {
                    return;
                }
                destList.Add(temDotProperty);
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.addBeforeSelected)
            {
                if (gridDest.RowCount >= MeterPropertyStore.maxNum)
                {
                    return;
                }
                int currentRow;
                if (gridDest.RowCount > 0)
                {
                    currentRow = gridDest.CurrentRow.Index;
                }
                else
                {
                    currentRow = 0;
                }
                destList.Insert(currentRow, temDotProperty);
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.addAfterSelected)
            {
                if (gridDest.RowCount >= MeterPropertyStore.maxNum)
                {
                    return;
                }
                int currentRow;
                // An empty grid has no current row, so the entry is appended.
                if (gridDest.RowCount > 0)
                {
                    currentRow = gridDest.CurrentRow.Index;
                    destList.Insert(currentRow + 1, temDotProperty);
                }
                else
                {
                    destList.Add(temDotProperty);
                }
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.remove)
            {
                if (gridDest.RowCount <= 0)
                {
                    return;
                }
                int currentRow = gridDest.CurrentRow.Index;
                destList.RemoveAt(currentRow);
                setDestGridByParaList(gridDest);
            }
        }
        /// <summary>
        /// Decodes up to maxNum bytes and stops at the first 0, which ends the selection even if
        /// nonzero bytes follow. Each byte b picks paraList[b - 1], so valid values run from 1 to
        /// 20. Example: 13, 14, 0 gives F and then P.
        /// </summary>
        public static void byteArrayToParaList()
        {
            int paraIndex;
            destList.Clear();
            for (int i = 0; i < maxNum; i++)
            {
                paraIndex = paraByteArray[i];
                if (paraIndex == 0)
                {
                    break;
                }
                destList.Add(paraList[paraIndex - 1]);
            }
            return;
        }
        /// <summary>
        /// Grows or shrinks the grid to destList.Count, removing rows from the top. It then
        /// rewrites every row with its 1-based slot, the name for the active language (Russian when
        /// neither Chinese nor English) and the display type.
        /// </summary>
        public static void setDestGridByParaList(DataGridView grid)
        {
            int requireRowCount = destList.Count;
            while (grid.Rows.Count > requireRowCount)
            {
                grid.Rows.RemoveAt(0);
            }
            while (grid.Rows.Count < requireRowCount)
            {
                grid.Rows.Add();
            }
            DotProperty temDotProperty;
            for (int i = 0; i < requireRowCount; i++)
            {
                temDotProperty = destList[i];
                grid.Rows[i].Cells[0].Value = i + 1;
                if (LanguageStore.isChinese())
                {
                    grid.Rows[i].Cells[1].Value = temDotProperty.CnParaName;
                }
                else if (LanguageStore.isEnglish())
                {
                    grid.Rows[i].Cells[1].Value = temDotProperty.EnParaName;
                }
                else
                {
                    grid.Rows[i].Cells[1].Value = temDotProperty.RuParaName;
                }
                grid.Rows[i].Cells[2].Value = temDotProperty.getShowType();
            }
        }
        /// <summary>
        /// Places each catalogue entry at row Locx without adding rows, so the grid needs at least
        /// one more row than the highest Locx.
        /// </summary>
        public static void setGridByParaList(DataGridView grid)
        {
            foreach (DotProperty temDotProperty in paraList)
            {
                grid.Rows[temDotProperty.Locx].Cells[0].Value = temDotProperty.Locx + 1;

                if (LanguageStore.isChinese())
                {
                    grid.Rows[temDotProperty.Locx].Cells[1].Value = temDotProperty.CnParaName;
                }
                else if (LanguageStore.isEnglish())
                {
                    grid.Rows[temDotProperty.Locx].Cells[1].Value = temDotProperty.EnParaName;
                }
                else
                {
                    grid.Rows[temDotProperty.Locx].Cells[1].Value = temDotProperty.RuParaName;
                }

                grid.Rows[temDotProperty.Locx].Cells[2].Value = temDotProperty.getShowType();
            }
        }
        public static void initParaList()
        {
            // Entries get consecutive values 0 to 19 in listed order, and calling this again
            // clears any selection.
            byte currentVal = 0;
            paraByteArray = new byte[500];
            paraList = new List<DotProperty>();
            destList = new List<DotProperty>();
            
            paraList.Add(new DotProperty("Uab", "Uab", "Uab", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Ubc", "Ubc", "Ubc", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Uca", "Uca", "Uca", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Ua", "Ua", "Ua", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Ub", "Ub", "Ub", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Uc", "Uc", "Uc", 1, 1, currentVal++));
            paraList.Add(new DotProperty("U0", "U0", "U0", 1, 1, currentVal++));
            paraList.Add(new DotProperty("US", "US", "US", 1, 1, currentVal++));

            paraList.Add(new DotProperty("Ia", "Ia", "Ia", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Ib", "Ib", "Ib", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Ic", "Ic", "Ic", 1, 1, currentVal++));
            paraList.Add(new DotProperty("I0", "I0", "I0", 1, 1, currentVal++));

            paraList.Add(new DotProperty("F", "F", "F", 1, 1, currentVal++));
            paraList.Add(new DotProperty("P", "P", "P", 1, 1, currentVal++));
            paraList.Add(new DotProperty("Q", "Q", "Q", 1, 1, currentVal++));
            paraList.Add(new DotProperty("AP", "AP", "AP", 1, 1, currentVal++));
            paraList.Add(new DotProperty("COS", "COS", "COS", 1, 1, currentVal++));

            paraList.Add(new DotProperty("Ubat", "Ubat", "напряжение батареи", 1, 1, currentVal++));
            paraList.Add(new DotProperty("TEMP", "TEMP", "температура", 1, 1, currentVal++));
            paraList.Add(new DotProperty("BAK", "BAK", "запасной\u00A0", 1, 1, currentVal++));
        }
    }
}
