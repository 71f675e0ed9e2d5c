/*
 * Keeps the device parameter table as static state shared across the program: a list of
 * ParaProperty entries and a byte buffer that mirrors it at two bytes per entry. initParaList must
 * run first, since it creates both and records where some parameters sit. Device data enters
 * through setParaByteArray, which fills the buffer, unpacks it into the list and refreshes the
 * base config grid if that form is open. Edits reach NowValue through setOnePara, and
 * getParaByteArray packs the list back into the buffer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RWK151Tool
{
    class ParaPropertyStore
    {
        //参数列表
        public static List<ParaProperty> paraList;

        //CT,PT变比
        public static int ratioCT,ratioPT, ratioPTS;

        //报文种类位置
        public static int controlParaLoc, addressLenParaLoc, cotLenParaLoc;

        //转换系数位置
        public static int convertIParaLoc, convertI0ParaLoc, convertUParaLoc, convertU0ParaLoc;

        /// <summary>
        /// Overwritten by each setOnePara call with the parameter it looked up.
        /// </summary>
        public static ParaProperty tempPara;

        //参数转化的数组
        public static byte[] paraByteArray;

        //将参数列表转化为byte数组
        public static byte[] getParaByteArray()
        {
            // Packs each NowValue as two bytes, low byte first, at offsets 2i and 2i+1. For
            // example, 9600 (0x2580) becomes 0x80 then 0x25. Bits above the low 16 are dropped,
            // but no table maximum exceeds 65535. Bytes past the last parameter keep whatever they
            // held.
            int loc = 0;
            for (int i = 0; i < paraList.Count; i++)
            {
                paraByteArray[loc++] = (byte)paraList[i].NowValue;
                paraByteArray[loc++] = (byte)(paraList[i].NowValue >> 8);
            }
            return paraByteArray;
        }

        //读参数
        public static void setParaByteArray(byte step, byte[] receiveArray)
        {
            // Parameter bytes start at offset 7 of the received frame. receiveArray must therefore
            // hold at least 7 + 2 × paraList.Count bytes (95 for 44 entries), or the copy throws.
            int startArrayLoc = 7;
            bool isGridOpen = ApplicationData.isFormVisible(ApplicationData.FRM_BASECONFIG);

           
            for (int i = 0; i < paraList.Count * 2; i++)
            {
                paraByteArray[i] = receiveArray[startArrayLoc + i];
            }
            // Unpacking sets both SrcValue and NowValue, so edits not yet written are replaced by
            // what the device reports.
            byteArrayToParaList();

            if (isGridOpen)
            {
                if (ApplicationData.commuStatus.ProtocolProcess.Inited == (int)downloadType.hasDownloaded)
                {
                    MessageBox.Show(LanguageStore.getName(LanguageStore.ID_DOWNLOAD_SUCCESS), "Success", MessageBoxButtons.OK);
                }
                FrmBaseConfig frm = (FrmBaseConfig)ApplicationData.getForm(ApplicationData.FRM_BASECONFIG);
                // Invoke runs setGridByComm on the thread that owns the form, as WinForms requires
                // when this is called from another thread.
                frm.Invoke((EventHandler)delegate
                {
                    frm.setGridByComm();
                });
            }
        }

        //参数数组转化为列表值
        public static void byteArrayToParaList()
        {
            // Reverses getParaByteArray: bytes 0x80 and 0x25 give 128 + 37 × 256 = 9600. Copying
            // into SrcValue makes the received value the new baseline, so no pending change
            // remains.
            int loc = 0;
            for (int i = 0; i < paraList.Count; i++)
            {
                paraList[i].NowValue = paraByteArray[loc] + paraByteArray[loc + 1] * 256;
                paraList[i].SrcValue = paraList[i].NowValue;
                loc += 2;
            }
        }

        //将参数列转换设置值参数到grid上
        public static void setGridByParaList(DataGridView grid)
        {
            // Each parameter fills the row numbered by its Locx, so the grid needs at least the
            // highest Locx plus one rows. The number column shows Locx 1-based.
            foreach (ParaProperty p in paraList)
            {
                grid.Rows[p.Locx].Cells[(int)columnIndex.num].Value = p.Locx + 1;
                if (LanguageStore.isChinese())
                {
                    grid.Rows[p.Locx].Cells[(int)columnIndex.name].Value = p.CnParaName;
                }
                else if (LanguageStore.isEnglish())
                {
                    grid.Rows[p.Locx].Cells[(int)columnIndex.name].Value = p.EnParaName;
                }
                else
                {
                    grid.Rows[p.Locx].Cells[(int)columnIndex.name].Value = p.RuParaName;
                }
                // The current-value column shows SrcValue and the modify column NowValue. These
                // and the limits all use the same attribute-based formatting.
                grid.Rows[p.Locx].Cells[(int)columnIndex.nowValue].Value = p.getShowValue(p.SrcValue);
                grid.Rows[p.Locx].Cells[(int)columnIndex.modifyValue].Value = p.getShowValue(p.NowValue);
                grid.Rows[p.Locx].Cells[(int)columnIndex.unit].Value = p.Unit;
                grid.Rows[p.Locx].Cells[(int)columnIndex.minValue].Value = p.getShowValue(p.MinValue);
                grid.Rows[p.Locx].Cells[(int)columnIndex.maxValue].Value = p.getShowValue(p.MaxValue);
                grid.Rows[p.Locx].Cells[(int)columnIndex.type].Value = p.getShowType();
            }
        }

        //设置参数到指定位置中
        public static bool setOnePara(String setString, int loc, DataGridView grid)
        {
            // loc is a list index; the grid row comes from Locx, which initParaList makes equal to
            // that index.
            tempPara = paraList[loc];
            int setValue = CommonUtil.convertToVal(setString, tempPara.ByAttrib);

            // Limits are inclusive and compared on the converted integer: a value equal to
            // MaxValue passes, one above fails. On rejection neither the list nor the grid
            // changes.
            if (setValue > tempPara.MaxValue || setValue < tempPara.MinValue)
            {
                return false;
            }
            else
            {
                // Only NowValue changes; SrcValue keeps the last read value so the grid can show
                // both.
                paraList[loc].NowValue = setValue;
                grid.Rows[tempPara.Locx].Cells[(int)columnIndex.modifyValue].Value = CommonUtil.convertToShow(setValue, tempPara.ByAttrib);
                return true;
            }
        }

        public static void initParaList()
        {
            // loc counts up from 0 with each Add, so every entry's Locx equals its list index; as
            // a byte it can number at most 256 entries.
            byte loc = 0;
            ratioCT = 1;
            ratioPT = 1;
            ratioPTS = 1;

            // Recreating the buffer and list discards earlier values, so calling this again resets
            // everything to the defaults below.
            paraByteArray = new byte[500];

            // Arguments are, in order: three names, type code, attribute byte, minimum, maximum,
            // read value, edited value, unit and grid row. The order of Add calls fixes each
            // parameter's two-byte offset in paraByteArray. Inserting an entry shifts every later
            // offset and the recorded location indexes.
            paraList = new List<ParaProperty>();
            //第1组
            paraList.Add(new ParaProperty("通讯1投退", "Comm1 Status", "откат связи 1", 1,
                16, 0, 1, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("通讯1波特率", "Comm1 Baud", "процент Поттера 1", 2,
                80, 0, 38400, 9600, 9600, "", loc++));
            paraList.Add(new ParaProperty("通讯1协议", "Comm1 Protocol", "Протокол 1", 1,
                16, 1, 4, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("通讯1平衡", "Comm1 Balance", "Баланс 1", 1,
                16,0, 1, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("通讯1地址", "Comm1 Address", "Адрес устройства 1", 2,
                80, 1, 65535, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("主站地址1", "Comm1 Report", "Адрес станции 1", 2,
                80, 0, 65535, 0, 0, "", loc++));
            paraList.Add(new ParaProperty("上传事件1", "Comm1 Upload", "событие загрузки 1", 1,
                16, 0, 1, 1, 1, "", loc++));

            //第2组
            paraList.Add(new ParaProperty("通讯2投退", "Comm2 Status", "откат связи 2", 1,
                16, 0, 1, 0, 0, "", loc++));
            paraList.Add(new ParaProperty("通讯2波特率", "Comm2 Baud", "процент Поттера 2", 2,
                80, 0, 38400, 9600, 9600,"",
                loc++));
            paraList.Add(new ParaProperty("通讯2协议", "Comm2 Protocol", "Протокол 2", 1,
                16, 1, 4, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("通讯2平衡", "Comm2 Balance", "Баланс 2", 1,
                16, 0, 1, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("通讯2地址", "Comm2 Address", "Адрес устройства 2", 2,
                80, 1, 65535, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("主站地址2", "Comm2 Report", "Адрес станции 2", 2,
                80, 0, 65535, 0, 0, "", loc++));
            paraList.Add(new ParaProperty("上传事件2", "Comm2 Upload", "событие загрузки 2", 1,
                16, 0, 1, 0, 0, "", loc++));
            paraList.Add(new ParaProperty("遥信报文类型", "Signal type", "тип теленовостей", 1,
                16, 1, 2, 1, 1, "", loc++));

            // Reading loc before the next Add's loc++ stores the index of that entry, here 15.
            controlParaLoc = loc;
            paraList.Add(new ParaProperty("遥控报文类型", "Control type", "тип телесообщения", 1,
                16, 1, 2, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("遥测报文类型", "Meter type", "тип телеметрический", 1,
                16, 1, 4, 1, 1, "", loc++));

            addressLenParaLoc = loc;
            paraList.Add(new ParaProperty("地址长度", "Address Len", "длина адреса", 1,
                16, 1, 2, 2, 2, "BYTE", loc++));
            cotLenParaLoc = loc;
            paraList.Add(new ParaProperty("原因长度", "COT Len", "длина COT", 1,
                16, 1, 2, 2, 2, "BYTE", loc++));

            convertIParaLoc = loc;
            paraList.Add(new ParaProperty("I系数", "I factor", "I фактор", 3,
                50, 1, 10000, 100, 100, "", loc++));
            paraList.Add(new ParaProperty("I死区", "I deadband", "I мёртвая зона", 3,
                65, 1, 10000, 50, 50, "A", loc++));
            convertI0ParaLoc = loc;
            paraList.Add(new ParaProperty("I0系数", "I0 factor", "I0 фактор", 3,
                50, 1, 10000, 10, 10, "", loc++));
            paraList.Add(new ParaProperty("I0死区", "I0 deadband", "I0 мёртвая зона", 3,
                65, 1, 10000, 10, 10, "A", loc++));
            convertUParaLoc = loc;
            paraList.Add(new ParaProperty("U系数", "U factor", "U фактор", 3,
                50, 1, 10000, 100, 100, "", loc++));
            paraList.Add(new ParaProperty("U死区", "U deadband", "U мёртвая зона", 3,
                65, 1, 10000, 2000, 2000, "V", loc++));
            convertU0ParaLoc = loc;
            paraList.Add(new ParaProperty("U0系数", "U0 factor", "U0 фактор", 3,
                50, 1, 10000, 100, 100, "", loc++));
            paraList.Add(new ParaProperty("U0死区", "U0 deadband", "U0 мёртвая зона", 3,
                65, 1, 10000, 2000, 2000, "V", loc++));
            paraList.Add(new ParaProperty("P系数", "P factor", "P фактор", 3,
                50, 1, 10000, 100, 100, "", loc++));
            paraList.Add(new ParaProperty("P死区", "P deadband", "P мёртвая зона",3,
                65, 1, 10000, 100, 100, "KW", loc++));
            paraList.Add(new ParaProperty("COS系数", "COS factor", "COS фактор", 3,
                50, 1, 10000, 10000, 10000, "", loc++));
            paraList.Add(new ParaProperty("COS死区", "COS deadband", "COS мёртвая зона", 3,
                18, 1, 100, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("Other系数", "OTH factor", "Otros фактор", 3,
                50, 1, 10000, 10000, 10000, "", loc++));
            paraList.Add(new ParaProperty("Other死区", "OTH deadband", "Otros мёртвая зона", 3,
                18, 1, 100, 30, 30, "", loc++));
            paraList.Add(new ParaProperty("模拟量等级", "CLASSA", "CLASSA", 1,
                16, 0, 3, 2, 2, "", loc++));
            paraList.Add(new ParaProperty("遥信等级", "CLASSB", "CLASSB", 1,
                16, 0, 3, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("选择超时", "Select Timeout", "время ожидания", 3,
                33, 0, 300, 100, 100, "S",loc++));
            paraList.Add(new ParaProperty("链路确认", "Confirm Link", "подтверждение ссылок", 1,
                16, 0, 1, 1, 1, "", loc++));
            paraList.Add(new ParaProperty("链路重发次数", "Link Retry Times", "число повторений цепи", 2,
                32, 0, 15, 3, 3, "", loc++));
            paraList.Add(new ParaProperty("链路超时", "Link Timeout", "время ожидания цепи", 3,
                33, 0, 500, 200, 200, "S",loc++));
            paraList.Add(new ParaProperty("上传确认", "Upload Confirm", "подтверждение загрузки", 1,
                16, 0, 1, 0, 0, "", loc++));
            paraList.Add(new ParaProperty("上传超时", "Upload Timeout", "задержка загрузки", 3,
                33, 0, 500, 20, 20, "S", loc++));
            paraList.Add(new ParaProperty("上传重发次数", "Upload Retry Times", "количество повторений", 2,
                32, 2, 10, 3, 3, "", loc++));
            paraList.Add(new ParaProperty("自动复归投退", "Auto Refresh", "Автообновление", 1,
                16, 0, 1, 0, 0, "", loc++));
            paraList.Add(new ParaProperty("自动复归时间", "Refresh time", "Время обновления", 2,
                80, 0, 65535, 10, 10, "", loc++));
        }
    }
}
