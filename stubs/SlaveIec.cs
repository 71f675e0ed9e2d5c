// FTU stand-in: the ASDUs of IEC 60870-5-101 and -104: answers to a general interrogation and to
// a remote control, and spontaneous signal changes, in the stand-in's own "Signal type",
// "Meter type" and "Control type".
using System;
using System.Collections.Generic;
using RWK151Tool;

namespace FtuStandIn
{
    abstract class SlaveIec : Slave
    {
        private int commonAddr;

        protected abstract int cotLen { get; }
        protected abstract int addrLen { get; }
        protected abstract int ioaLen { get; }
        protected abstract void output(byte[] asdu);

        private void output(int ti, int vsq, int cot, List<byte> body)
        {
            output(ProtocolIec.asdu(ti, vsq, cot, cotLen, commonAddr, addrLen, body.ToArray()));
        }

        //遥信报文类型 1:单点(TI 1) 2:双点(TI 3)
        private int signalTi
        {
            get { return Device.para(ParaPropertyStore.controlParaLoc - 1) == 2 ? 3 : 1; }
        }

        private void addSignal(List<byte> body, int pos)
        {
            int state = Device.signal(pos);
            body.Add((byte)(signalTi == 1 ? state : state + 1));
        }

        //处理主站的命令，loc为类型标识的位置
        protected void command(byte[] frame, int loc)
        {
            int ti = frame[loc];
            int cot = frame[loc + 2] & 0x3F;
            int bodyLoc = loc + 2 + cotLen + addrLen;
            commonAddr = readLe(frame, loc + 2 + cotLen, addrLen);
            List<byte> echo = new List<byte>();
            for (int i = bodyLoc; i < frame.Length && i <= bodyLoc + ioaLen; i++) echo.Add(frame[i]);

            // Any other command gets no answer here, whereas IEC 60870-5-101/104 answers an
            // unknown type identification with cause 44 and a deactivation (cause 8) with its
            // confirmation.
            if (ti == 100 && cot == 6)
            {
                output(100, 1, 7, echo);
                interrogation();
                output(100, 1, 10, echo);
            }
            else if ((ti == 45 || ti == 46) && cot == 6)
            {
                int point = readLe(frame, bodyLoc, ioaLen) - 0x6000;
                int value = frame[bodyLoc + ioaLen];
                bool select = (value & 0x80) != 0;
                bool on = ti == 45 ? (value & 0x03) == 1 : (value & 0x03) == 2;
                //遥控报文类型 1:单点(TI 45) 2:双点(TI 46)
                bool ok = ti == (Device.para(ParaPropertyStore.controlParaLoc) == 2 ? 46 : 45) && Device.inControlList(point);
                output(ti, 1, ok ? 7 : 0x47, echo);
                if (ok && !select)
                {
                    output(ti, 1, 10, echo);
                    spontaneous(Device.control(point, on));
                }
            }
        }

        private void interrogation()
        {
            List<byte> body = new List<byte>();
            int count = SignalPropertyStore.destList.Count;
            addLe(body, 1, ioaLen);
            for (int i = 0; i < count; i++) addSignal(body, i);
            output(signalTi, 0x80 | count, 20, body);

            //遥测报文类型 1:归一化(TI 9) 2:标度化(TI 11) 3:短浮点(TI 13) 4:不带品质的归一化(TI 21)
            int meterType = Device.para(ParaPropertyStore.controlParaLoc + 1);
            body.Clear();
            count = MeterPropertyStore.destList.Count;
            addLe(body, 0x4001, ioaLen);
            for (int i = 0; i < count; i++)
            {
                double value = Device.measure(i);
                if (meterType == 3)
                    body.AddRange(BitConverter.GetBytes((float)value));
                else
                    addLe(body, (long)Math.Round(value), 2);
                if (meterType != 4) body.Add(0);   //品质描述词
            }
            output(new int[] { 9, 11, 13, 21 }[meterType - 1], 0x80 | count, 20, body);
        }

        //突发遥信：信息体地址为列表中的位置，从1开始
        private void spontaneous(List<int> changed)
        {
            if (changed.Count == 0) return;
            List<byte> body = new List<byte>();
            foreach (int pos in changed)
            {
                addLe(body, pos + 1, ioaLen);
                addSignal(body, pos);
            }
            output(signalTi, changed.Count, 3, body);
        }
    }
}
