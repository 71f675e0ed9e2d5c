// FTU stand-in: the device's state. This runs as its own process, so the tool's stores hold the
// stand-in's parameter block and its three point lists; beside them a state for each signal and a
// value for each measurement of the catalogues.
using System;
using System.Collections.Generic;
using RWK151Tool;

namespace FtuStandIn
{
    static class Device
    {
        public static int[] states;
        public static double[] values;

        //PROTOCOL PORT name=value ...: a measurement, a signal or a parameter by its English name
        public static void init(string[] args)
        {
            ParaPropertyStore.initParaList();
            SignalPropertyStore.initParaList();
            MeterPropertyStore.initParaList();
            ControlPropertyStore.initParaList();
            //默认列表：合位 分位 弹簧储能 电池活化；Uab Ubc U0 Ia Ib Ic I0；合闸 电池活化
            foreach (int locx in new int[] { SignalPropertyStore.closeLoc, SignalPropertyStore.openLoc, SignalPropertyStore.springLoc, SignalPropertyStore.activeBattLoc })
                SignalPropertyStore.destList.Add(SignalPropertyStore.paraList[locx]);
            foreach (int locx in new int[] { 0, 1, 6, 8, 9, 10, 11 })
                MeterPropertyStore.destList.Add(MeterPropertyStore.paraList[locx]);
            foreach (int locx in new int[] { 0, 2 })
                ControlPropertyStore.destList.Add(ControlPropertyStore.paraList[locx]);

            states = new int[SignalPropertyStore.paraList.Count];
            values = new double[MeterPropertyStore.paraList.Count];
            for (int i = 2; i < args.Length; i++)
            {
                int split = args[i].LastIndexOf('=');
                string name = args[i].Substring(0, split);
                double value = double.Parse(args[i].Substring(split + 1));
                MeterPropertyStore.paraList.ForEach(p => { if (p.EnParaName == name) values[p.Locx] = value; });
                SignalPropertyStore.paraList.ForEach(p => { if (p.EnParaName == name) states[p.Locx] = (int)value; });
                ParaPropertyStore.paraList.ForEach(p => { if (p.EnParaName == name) p.NowValue = (int)value; });
            }
        }

        public static int para(int loc)
        {
            return ParaPropertyStore.paraList[loc].NowValue;
        }

        //遥信列表第pos个点的状态
        public static int signal(int pos)
        {
            return states[SignalPropertyStore.destList[pos].Locx];
        }

        //遥测列表第pos个点发出的值：v x 系数 / 100
        public static double measure(int pos)
        {
            int locx = MeterPropertyStore.destList[pos].Locx;
            int factorLoc;
            if (locx == 6)
                factorLoc = ParaPropertyStore.convertU0ParaLoc;
            else if (locx < 8)
                factorLoc = ParaPropertyStore.convertUParaLoc;
            else if (locx < 11)
                factorLoc = ParaPropertyStore.convertIParaLoc;
            else if (locx == 11)
                factorLoc = ParaPropertyStore.convertI0ParaLoc;
            else if (locx >= 13 && locx <= 15)
                factorLoc = ParaPropertyStore.convertU0ParaLoc + 2;   //P系数
            else if (locx == 16)
                factorLoc = ParaPropertyStore.convertU0ParaLoc + 4;   //COS系数
            else
                factorLoc = ParaPropertyStore.convertU0ParaLoc + 6;   //Other系数
            return values[locx] * para(factorLoc) / 100;
        }

        //遥控点号：遥控列表中的位置，从1开始
        public static bool inControlList(int point)
        {
            return point >= 1 && point <= ControlPropertyStore.destList.Count;
        }

        //执行遥控，返回状态改变的遥信在列表中的位置
        public static List<int> control(int point, bool on)
        {
            List<int> changed = new List<int>();
            int command = ControlPropertyStore.destList[point - 1].Locx;
            if (command <= 1)
            {   //合闸、分闸
                bool close = (command == 0) == on;
                set(SignalPropertyStore.closeLoc, close ? 1 : 0, changed);
                set(SignalPropertyStore.openLoc, close ? 0 : 1, changed);
            }
            else if (command <= 3)
            {   //电池活化、活化退出
                set(SignalPropertyStore.activeBattLoc, (command == 2) == on ? 1 : 0, changed);
            }
            return changed;
        }

        private static void set(int locx, int state, List<int> changed)
        {
            if (states[locx] == state) return;
            states[locx] = state;
            for (int i = 0; i < SignalPropertyStore.destList.Count; i++)
            {
                if (SignalPropertyStore.destList[i].Locx == locx) changed.Add(i);
            }
        }

        /*-------------------------------------------------------------------
            Block frame: EB 90 | address | 1 read, 2 write | block | n | data | CRC.
            A write replaces the block; both are answered with the current block.
        -------------------------------------------------------------------*/
        public static byte[] block(byte[] request)
        {
            int block = request[4];
            Func<byte[]>[] encode = { ParaPropertyStore.getParaByteArray, SignalPropertyStore.getParaByteArray,
                MeterPropertyStore.getParaByteArray, ControlPropertyStore.getParaByteArray };
            Action[] decode = { ParaPropertyStore.byteArrayToParaList, SignalPropertyStore.byteArrayToParaList,
                MeterPropertyStore.byteArrayToParaList, ControlPropertyStore.byteArrayToParaList };
            int[] sizes = { ParaPropertyStore.paraList.Count * 2, SignalPropertyStore.maxNum, MeterPropertyStore.maxNum, ControlPropertyStore.maxNum };
            int n = sizes[block];

            if (request[3] == 2)
            {   //写入存储的字节数组，再解码
                Array.Copy(request, 7, encode[block](), 0, n);
                decode[block]();
            }
            byte[] answer = new byte[9 + n];
            Array.Copy(request, answer, 5);
            answer[5] = (byte)n;
            answer[6] = (byte)(n >> 8);
            Array.Copy(encode[block](), 0, answer, 7, n);
            CommonUtil.modbusCrcMake(answer, 7 + n);
            return answer;
        }
    }
}
