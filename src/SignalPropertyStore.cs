/*
 * Keeps a fixed catalog of signals and a user-ordered selection of them, and converts that
 * selection to and from a byte buffer exchanged with a device. initParaList must run first: it
 * builds the catalog in paraList, allocates paraByteArray and an empty destList, and records where
 * particular signals sit. The selection in destList is edited from the signal grids through
 * changeDestGrid. getParaByteArray sends it out as one byte per entry, and setParaByteArray
 * rebuilds it from a received frame through byteArrayToParaList. setDestGridByParaList and
 * setGridByParaList copy the lists into DataGridViews, choosing the name column by the current
 * language.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// All state is static and shared, so every caller and form sees the same catalog and
    /// selection.
    /// </summary>
    class SignalPropertyStore
    {
        /// <summary>
        /// Catalog of all selectable signals, in the order set by initParaList; a signal's position
        /// here is its number in the byte encoding minus one.
        /// </summary>
        public static List<DotProperty> paraList;
        /// <summary>
        /// Ordered selection being configured; it may hold the same signal more than once, and
        /// changeDestGrid limits it to maxNum entries.
        /// </summary>
        public static List<DotProperty> destList;
        /// <summary>
        /// Shared 500-byte buffer; only the first maxNum bytes are read or written here, and
        /// getParaByteArray returns this same array rather than a copy.
        /// </summary>
        public static byte[] paraByteArray;
        /// <summary>
        /// Number of selection slots in the byte encoding, and the largest selection the grid
        /// editing allows.
        /// </summary>
        public static int maxNum = 80;
        /// <summary>
        /// Catalog positions of specific signals; initParaList reassigns them while building
        /// paraList, and these starting values equal what it assigns (close 0, open 1, spring 2,
        /// active battery 16).
        /// </summary>
        public static int closeLoc = 0;
        public static int openLoc = 1;
        public static int springLoc = 2;
        public static int activeBattLoc = 16;

        /// <summary>
        /// Encodes destList into paraByteArray: each entry becomes its Locx plus one, and the
        /// remaining slots up to maxNum are zero, so zero marks the end. Example: a selection of
        /// Breaker open (Locx 1) then Spring ready (Locx 2) gives 2, 3, 0, 0, ... over 80 bytes.
        /// </summary>
        public static byte[] getParaByteArray()
        {
            int j = 0;
            for (int i = 0; i < destList.Count; i++)
            {
                // Adding one keeps zero free as the terminator; byteArrayToParaList undoes it with
                // index minus one.
                paraByteArray[j++] = (byte)(destList[i].Locx + 1);
            }
            for (int i = destList.Count; i < maxNum; i++)
            {
                paraByteArray[j++] = 0x00;
            }
            return paraByteArray;
        }

        /// <summary>
        /// Loads a selection from a received frame: it copies maxNum bytes starting at offset 7
        /// into paraByteArray, rebuilds destList, and refreshes the destination grid if the signal
        /// config form is shown. receiveArray must hold at least 7 + maxNum bytes, or the copy
        /// throws.
        /// </summary>
        public static void setParaByteArray(byte[] receiveArray)
        {
            int startCount = 7;
            // Visibility is read before decoding; when the form is hidden, only the lists are
            // updated and no message or grid refresh happens.
            bool isVisible = ApplicationData.isFormVisible(ApplicationData.FRM_SIGNALCONFIG);

            for (int i = 0; i < maxNum; i++)
            {
                paraByteArray[i] = receiveArray[startCount + i];
            }
            byteArrayToParaList();
            if (isVisible)
            {
                // The success box appears only when the protocol reports a completed download, and
                // it is shown on the calling thread before the grid refresh.
                if (ApplicationData.commuStatus.ProtocolProcess.Inited == (int)downloadType.hasDownloaded)
                {
                    MessageBox.Show(LanguageStore.getName(LanguageStore.ID_DOWNLOAD_SUCCESS), "Success", MessageBoxButtons.OK);
                }
                FrmSignalConfig frmSignalConfig = (FrmSignalConfig)ApplicationData.getForm(ApplicationData.FRM_SIGNALCONFIG);
                // Invoke runs the grid update on the form's UI thread and blocks until it
                // finishes, so the grid is touched only by the thread that owns it.
                frmSignalConfig.Invoke(new EventHandler(delegate
                    {
                        setDestGridByParaList(frmSignalConfig.getGridDest());
                    }));
            }
        }

        /// <summary>
        /// Edits destList from the current row of gridSource, then redraws gridDest. The source row
        /// index is used directly as a paraList index, so the source grid rows must be in catalog
        /// order, as setGridByParaList lays them out. Adds stop silently once gridDest already has
        /// maxNum rows; the same signal may be added again, and an unknown action changes nothing.
        /// </summary>
        public static void changeDestGrid(DataGridView gridSource, DataGridView gridDest, int action)
        {
            int index = gridSource.CurrentRow.Index;
            int destIndex;  
            DotProperty tmpDotProperty = paraList[index];
            if (action == (int)gridAction.addToLast)
            {
                // The limit is checked on the grid's row count, which matches destList because
                // every change here ends with setDestGridByParaList.
                if (gridDest.RowCount >= maxNum)
                {
                    return;
                }
                destList.Add(tmpDotProperty);
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.addBeforeSelected)
            {
                if (gridDest.RowCount >= maxNum)
                {
                    return;
                }
                // Inserting at the selected row pushes that row down. Example: rows A, B, C with B
                // selected put the new signal at index 1, giving A, X, B, C; an empty grid inserts
                // at 0.
                if (gridDest.RowCount > 0)
                {
                    destIndex = gridDest.CurrentRow.Index; 
                }
                else
                {
                    destIndex = 0;
                }
                destList.Insert(destIndex, tmpDotProperty);
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.addAfterSelected)
            {
                if (gridDest.RowCount >= maxNum)
                {
                    return;
                }
                // Inserting one past the selected row places the new signal below it: A, B, C with
                // B selected gives A, B, X, C; an empty grid appends instead.
                if (gridDest.RowCount > 0)
                {
                    destIndex = gridDest.CurrentRow.Index;
                    destList.Insert(destIndex + 1, tmpDotProperty);
                }
                else
                {
                    destList.Add(tmpDotProperty);
                }
                setDestGridByParaList(gridDest);
            }
            else if (action == (int)gridAction.remove)
            {
                // Removal needs a selected row, so an empty grid does nothing.
                if (gridDest.RowCount > 0)
                {
                    destIndex = gridDest.CurrentRow.Index;
                    destList.RemoveAt(destIndex);
                    setDestGridByParaList(gridDest);
                }
            }
        }
       
        /// <summary>
        /// Decodes paraByteArray into destList: each nonzero byte n maps to paraList[n - 1], and
        /// the first zero ends the list, so anything after it is ignored. Example: 3, 1, 0, 5
        /// yields Spring ready then Breaker close. A byte larger than the catalog size makes the
        /// paraList indexer throw, after destList has already been cleared and partly refilled.
        /// </summary>
        public static void byteArrayToParaList()
        {
            int index;
            destList.Clear();
            for (int i = 0; i < maxNum; i++)
            {
                index = paraByteArray[i];
                if (index == 0)
                {
                    break;
                }
                destList.Add(paraList[index - 1]);
            }
        }

        /// <summary>
        /// Makes the grid show destList: it trims rows from the top or appends rows until the
        /// counts match, then rewrites every row, so it does not matter which rows were removed.
        /// Column 0 is the 1-based position, column 1 is the name in the current language, with
        /// Russian as the fallback when neither Chinese nor English is active, and column 2 is the
        /// signal type text.
        /// </summary>
        public static void setDestGridByParaList(DataGridView grid)
        {
            int count = destList.Count;
            while (grid.Rows.Count > count)
            {
                grid.Rows.RemoveAt(0);
            }
            while (grid.Rows.Count < count)
            {
                grid.Rows.Add();
            }

            DotProperty signal;
            for (int i = 0; i < count; i++)
            {
                signal = destList[i];
                grid.Rows[i].Cells[0].Value = i + 1;
                if (LanguageStore.isChinese())
                {
                    grid.Rows[i].Cells[1].Value = signal.CnParaName;
                }
                else if (LanguageStore.isEnglish())
                {
                    grid.Rows[i].Cells[1].Value = signal.EnParaName;
                }
                else
                {
                    grid.Rows[i].Cells[1].Value = signal.RuParaName;
                }
                grid.Rows[i].Cells[2].Value = signal.getShowType();      //信号量类型
            }
        }

        /// <summary>
        /// Fills the catalog grid, writing each signal into the row at its Locx. It adds no rows,
        /// so the grid must already have at least as many rows as the catalog. Column 0 shows Locx
        /// + 1, the same number the byte encoding uses.
        /// </summary>
        public static void setGridByParaList(DataGridView grid)
        {
            foreach (DotProperty item in paraList)
            {
                grid.Rows[item.Locx].Cells[0].Value = item.Locx + 1;      //序号
                if (LanguageStore.isChinese())
                {
                    grid.Rows[item.Locx].Cells[1].Value = item.CnParaName;      //名称
                }
                else if (LanguageStore.isEnglish())
                {
                    grid.Rows[item.Locx].Cells[1].Value = item.EnParaName;
                }
                else
                {
                    grid.Rows[item.Locx].Cells[1].Value = item.RuParaName;
                }
                grid.Rows[item.Locx].Cells[2].Value = item.getShowType();      //信号量类型
            }   
        }
        /// <summary>
        /// Resets all state and builds the catalog; it must run before any other method, since the
        /// lists and buffer are null until then. Calling it again discards the current selection.
        /// </summary>
        public static void initParaList()
        {
            // Running position counter passed as each signal's last argument. A signal comes back
            // unchanged through the byte encoding only if that argument becomes its Locx, matching
            // its index in paraList.
            byte index = 0;
            paraByteArray = new byte[500];
            paraList = new List<DotProperty>();
            destList = new List<DotProperty>();

            // The order here fixes the encoded numbers: inserting or reordering entries renumbers
            // every later signal and changes how previously saved or received selections decode.
            closeLoc = index;
            paraList.Add(new DotProperty("合位", "Breaker close", "АПС включен",
                1, 1, index++));
            openLoc = index;
            paraList.Add(new DotProperty("分位", "Breaker open", "АПС отключен",
                1, 1, index++));
            springLoc = index;
            paraList.Add(new DotProperty("弹簧储能", "Spring ready", "Подготовка пружины",
                1, 1, index++));
            paraList.Add(new DotProperty("预付费跳闸", "Prepaid trip", "аванс на поездку",
                1, 1, index++));
            paraList.Add(new DotProperty("预付费合闸", "Prepaid close", "авансовый расчет",
                1, 1, index++));
            paraList.Add(new DotProperty("轻瓦斯跳闸", "Gas","газ",
                1, 1, index++));
            paraList.Add(new DotProperty("重瓦斯跳闸", "High gas","высокое содержание газа",
                1, 1, index++));
            paraList.Add(new DotProperty("油温高", "Oil temperature","температура масла",
                1, 1, index++));
            paraList.Add(new DotProperty("超高温", "High temperature","Превышение температуры",
                1, 1, index++));
            paraList.Add(new DotProperty("重合压板", "Reclose enable", "АПВ включено",
                1, 1, index++));
            paraList.Add(new DotProperty("保护压板", "Protect enable","Защита включена",
                1, 1, index++));
            paraList.Add(new DotProperty("远方", "Remote", "далёкий",
                1, 1, index++));
            paraList.Add(new DotProperty("就地", "Local", "местный",
                1, 1, index++));
            paraList.Add(new DotProperty("低气压闭锁", "Low gas lock","барометрический замок",
                1, 1, index++));
            paraList.Add(new DotProperty("手动闭锁", "Manual lock","ручной замок",
                1, 1, index++));
            paraList.Add(new DotProperty("电池欠压", "Low batt voltage","недостаточное напряжение батареи",
                1, 1, index++));
            // Taken from the counter, so activeBattLoc still points at this entry if earlier
            // entries change.
            activeBattLoc = index; 
            paraList.Add(new DotProperty("电池活化", "Active batt", "Активация батареи",
                1, 1, index++));
            paraList.Add(new DotProperty("远方分", "Remote trip", "Дистанционно ОТКЛ",
                1, 1, index++));
            paraList.Add(new DotProperty("远方合", "Remote close","Дистанционно ВКЛ",
                1, 1, index++));
            paraList.Add(new DotProperty("事故总", "All fault","авария",
                1, 1, index++));
            paraList.Add(new DotProperty("弹簧未储能", "Spring not ready","тревога:  пониженное напряжение",
                1, 1, index++));
            paraList.Add(new DotProperty("过流I段动作", "OC1 trip", "МТЗ OC1",
                1, 1, index++));
            paraList.Add(new DotProperty("过流II段动作", "OC2 trip","МТЗ OC2",
                1, 1, index++));
            paraList.Add(new DotProperty("过流III段动作", "OC3 trip","МТЗ OC3",
                1, 1, index++));
            paraList.Add(new DotProperty("过负荷动作", "Overload trip","перегрузка",
                1, 1, index++));
            paraList.Add(new DotProperty("过流I段告警", "Alm:OC1", "тревога: OC1",
                1, 1, index++));
            paraList.Add(new DotProperty("过流II段告警", "Alm:OC2","тревога: OC2",
                1, 1, index++));
            paraList.Add(new DotProperty("过流III段告警", "Alm:OC3","тревога: OC3",
                1, 1, index++));
            paraList.Add(new DotProperty("过负荷告警", "Alm:line overload", "тревога: перегрузка",
                1, 1, index++));
            paraList.Add(new DotProperty("Ia过流动作", "IA Overcurrent", "IA максимальный ток",
                1, 1, index++));
            paraList.Add(new DotProperty("Ib过流动作", "IB Overcurrent", "IB максимальный ток",
                1, 1, index++));
            paraList.Add(new DotProperty("Ic过流动作", "IC Overcurrent","IC максимальный ток",
                1, 1, index++));
            paraList.Add(new DotProperty("零序过流I段动作", "SEF trip","нулевой поток\u00A01",
                1, 1, index++));
            paraList.Add(new DotProperty("零序过流II段动作", "SEF trip2","нулевой поток\u00A02",
                1, 1, index++));
            paraList.Add(new DotProperty("零序过流I段告警", "I0 alarm", "тревога: нулевой поток\u00A01",
                1, 1, index++));
            paraList.Add(new DotProperty("零序过流II段告警", "I0 alarm2","тревога: нулевой поток\u00A02",
                1, 1, index++));
            paraList.Add(new DotProperty("重合闸", "Reclose","снова закрыть",
                1, 1, index++));
            paraList.Add(new DotProperty("上电合闸", "Power on close","верхний выключатель", 
                1, 1, index++));
            paraList.Add(new DotProperty("失压分闸", "Ph.UV trip", "отключение от давления",
                1, 1, index++));
            paraList.Add(new DotProperty("交流失电告警", "Alm:Low voltage", "тревога: утечка тока",
                1, 1, index++));
            paraList.Add(new DotProperty("相间反时限过流", "Inverse OC trip","противоположный OC",
                1, 1, index++));
            paraList.Add(new DotProperty("开门", "Open door","открыть дверь",
                1, 1, index++));
            paraList.Add(new DotProperty("隔离合", "Switch1 close","изолировать",
                1, 1, index++));
            paraList.Add(new DotProperty("隔离分", "Switch1 open","разделение",
                1, 1, index++));
            paraList.Add(new DotProperty("地刀合", "Switch2 close","клин земли",
                1, 1, index++));
            paraList.Add(new DotProperty("地刀分", "Switch2 open","земельный резец",
                1, 1, index++));
            paraList.Add(new DotProperty("手车位置", "Handcart", "тачка",
                1, 1, index++));
            paraList.Add(new DotProperty("试验位置", "Test","экзамен",
                1, 1, index++));
            paraList.Add(new DotProperty("跳闸动作", "Trip Action", "действие отключения",
                1, 1, index++));
            paraList.Add(new DotProperty("合闸动作", "Close Action", "операция закрытия",
                1, 1, index++));
            paraList.Add(new DotProperty("过压分闸", "Ph.OV trip","отключение от перенапряжения",
                1, 1, index++));
            paraList.Add(new DotProperty("低频减载", "Low frequency","низкая частота",
                1, 1, index++));
            paraList.Add(new DotProperty("高频跳闸", "High frequency", "высокая частота",
                1, 1, index++));
            paraList.Add(new DotProperty("交流失压", "Lose voltage", "потеря напряжения",
                1, 1, index++));
            paraList.Add(new DotProperty("装置异常", "Device Error", "Error",
                1, 1, index++));
            paraList.Add(new DotProperty("重合后加速", "Reclose accelerate","ускорение совпадения",
                1, 1, index++));
            paraList.Add(new DotProperty("重合闭锁", "Reclose lock", "Закрытие повторного включения",
                1, 1, index++));
            paraList.Add(new DotProperty("保护动作", "Protection action", "\u00A0Защитные действия",
                1, 1, index++));
            paraList.Add(new DotProperty("合闸出口", "Close enable","Разрешить выключение",
                1, 1, index++));
            paraList.Add(new DotProperty("分闸出口", "Trip enable","\u00A0Разрешить отключение",
                1, 1, index++));
            paraList.Add(new DotProperty("电动跳闸", "Electric Trip","действие отключения",
                1, 1, index++));
            paraList.Add(new DotProperty("电动合闸", "Electric Close", "операция закрытия",
                1, 1, index++));
            // Appending new signals after this entry keeps every existing number unchanged.
            paraList.Add(new DotProperty("备用", "BAK", "запасной",
                1, 1, index++));
        }

    }
}
