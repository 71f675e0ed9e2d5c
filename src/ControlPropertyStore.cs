/*
 * Keeps a fixed catalogue of seven control commands and an ordered selection of up to sixteen of
 * them, and converts that selection to and from a compact byte image. initParaList must run first,
 * because it allocates the catalogue, the selection and the shared byte buffer. changeDestGrid
 * edits destList from grid actions and then redraws the destination grid. getParaByteArray encodes
 * destList as bytes. setParaByteArray and byteArrayToParaList rebuild destList from bytes, and
 * setParaByteArray also redraws the config form's grid on its UI thread when that form is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RWK151Tool
{
    class ControlPropertyStore
    {
        /// <summary>
        /// Number of selection slots: the capacity changeDestGrid enforces and the count of bytes
        /// encoded and decoded.
        /// </summary>
        public static int maxNum = 16;


        /// <summary>
        /// Full catalogue in fixed order; a byte value b refers to paraList[b - 1].
        /// </summary>
        public static List<DotProperty> paraList;
        /// <summary>
        /// Selected entries in slot order; nothing rejects a duplicate entry.
        /// </summary>
        public static List<DotProperty> destList;

        /// <summary>
        /// Shared 500-byte buffer; only the first maxNum bytes are used here.
        /// </summary>
        public static byte[] paraByteArray;




        /// <summary>
        /// Each selected entry becomes Locx + 1, and the remaining slots up to maxNum become 0, so
        /// 0 marks an empty slot. Example: entries with Locx 1 and 5 encode as 2, 6 and then
        /// fourteen zeros. The shared buffer itself is returned, so a later call overwrites it.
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
        /// Targets Locx 0 when controlType is below cmdActiveExit and Locx 2 otherwise. It returns
        /// the 1-based slot of the first selected entry with that Locx, or 0 when none matches.
        /// Example: for a selection with Locx 3, 0, 2 and a type below cmdActiveExit, the result is
        /// 2.
        /// </summary>
        public static int findDotByControlType(int controlType)
        {
            int position = 0;
            int validLocX = 0;
            if (controlType < (int)ControlType.cmdActiveExit)
            {
                validLocX = 0;
            }
            else
            {
                validLocX = 2;
            }
            for (int i = 0; i < destList.Count; i++)
            {
                if (destList[i].Locx == validLocX)
                {
                    position = i + 1;
                    break;
                }
            }
            return position;
        }

        /// <summary>
        /// Copies maxNum bytes starting at offset 7, so receiveArray must hold at least 23 bytes,
        /// and then rebuilds destList. Form visibility is read before the copy.
        /// </summary>
        public static void setParaByteArray(byte[] receiveArray)
        {
            bool isFormShow = ApplicationData.isFormVisible(FormLocation.FrmControlConfig);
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
                FrmControlConfig formConfig = (FrmControlConfig)ApplicationData.getForm(FormLocation.FrmControlConfig);
                // Invoke runs the grid refresh on the form's own thread, while the success box
                // above is shown from the calling thread.
                formConfig.Invoke(new EventHandler(delegate
                {
                    setDestGridByParaList(formConfig.getGridDest());
                }));
            }
        }

        /// <summary>
        /// The source grid's current row is used directly as a paraList index, so that grid must
        /// list the catalogue in order. Capacity is checked against gridDest.RowCount, which
        /// setDestGridByParaList keeps equal to destList.Count. An unknown action changes nothing.
        /// </summary>
        public static void changeDestGrid(DataGridView gridSource, DataGridView gridDest, int action)
        {
            int row = gridSource.CurrentRow.Index;

            DotProperty temDotProperty = paraList[row];
            if (action == (int)gridAction.addToLast)
            {
                if (gridDest.RowCount >= ControlPropertyStore.maxNum)
                {
                    return;
                }
                destList.Add(temDotProperty);
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.addBeforeSelected)
            {
                if (gridDest.RowCount >= ControlPropertyStore.maxNum)
                {
                    return;
                }
                int currentRow;
                // An empty destination has no current row, so the insertion goes to slot 0.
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
                if (gridDest.RowCount >= ControlPropertyStore.maxNum)
                {
                    return;
                }
                int currentRow;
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
        /// Stops at the first zero byte, so any bytes after it are ignored. Each nonzero byte b
        /// selects paraList[b - 1] and must not exceed paraList.Count. Example: 3, 1, 0, 5 yields
        /// the third and then the first entry. Decoding getParaByteArray's output restores the same
        /// selection only while each entry's Locx equals its catalogue position.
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
        /// Removes rows from the top or appends blank rows until the row count matches destList. It
        /// then rewrites every row with the slot number from 1, the name in the current language
        /// (Russian when neither Chinese nor English) and the type text.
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
        /// Writes each catalogue entry into row Locx and adds no rows, so the grid must already
        /// have a row for the highest Locx.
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
        /// <summary>
        /// Calling this again discards the current selection; currentVal++ gives the entries 0
        /// through 6 in listed order.
        /// </summary>
        public static void initParaList()
        {
            byte currentVal = 0;
            paraByteArray = new byte[500];
            paraList = new List<DotProperty>();
            destList = new List<DotProperty>();
            paraList.Add(new DotProperty("合闸", "Close Breaker", "включение", 1, 1, currentVal++));
            paraList.Add(new DotProperty("分闸", "Open Breaker", "шлюз", 1, 1, currentVal++));
            paraList.Add(new DotProperty("电池活化", "Active Battery", "Активация батареи", 1, 1, currentVal++));
            paraList.Add(new DotProperty("活化退出", "Active Exit", "Активировать выход", 1, 1, currentVal++));
            paraList.Add(new DotProperty("远方复归", "Remote Refresh", "дистанционное обновление", 1, 1, currentVal++));

            paraList.Add(new DotProperty("远方重启", "Remote Reboot", "удаленный Перезагрузка", 1, 1, currentVal++));

            paraList.Add(new DotProperty("备用", "Bak", "запасной\u00A0", 1, 1, currentVal++));

        }

    }
}
