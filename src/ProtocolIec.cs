/*
 * Shared IEC 60870-5-101/104 ASDU handling. commandAsdu builds either a station interrogation or a
 * single or double command for the current control point. receiveAsdu sends point information and
 * measured values to the application stores, ends the task on interrogation termination, and
 * advances or ends a remote control on its confirmation. The cause and address widths are passed
 * in by the caller, together with protocolType (0 for 101, 1 for 104).
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace RWK151Tool
{
    /// <summary>
    /// What IEC 60870-5-101 and -104 share: the ASDU of a general interrogation or a remote control
    /// command, and the handling of the ASDUs that the FTU sends.
    /// </summary>
    abstract class ProtocolIec : Protocol
    {
        public ProtocolIec(SerialPort comm, TcpClient client, byte[] receiveArray)
            : base(comm, client, receiveArray)
        {
        }

        //ASDU：类型标识 可变结构限定词 传送原因 公共地址 信息体
        public static byte[] asdu(int ti, int vsq, int cot, int cotLen, int commonAddr, int addrLen, byte[] body)
        {
            // For example, an interrogation in 104 has a 4-byte body (IOA 3 + QOI), so 2 + 2 + 2 +
            // 4 = 10 bytes.
            byte[] data = new byte[2 + cotLen + addrLen + body.Length];
            data[0] = (byte)ti;
            data[1] = (byte)vsq;
            putLe(data, 2, cot, cotLen);
            putLe(data, 2 + cotLen, commonAddr, addrLen);
            Array.Copy(body, 0, data, 2 + cotLen + addrLen, body.Length);
            return data;
        }

        /*-------------------------------------------------------------------
            Name: commandAsdu
            Function: 当前任务的命令：总召唤，或遥控的选择、执行
        -------------------------------------------------------------------*/
        protected byte[] commandAsdu(int cotLen, int addrLen, int ioaLen)
        {
            int ti = 100;
            byte[] body = new byte[ioaLen + 1];
            // Without a control task this is TI 100 with IOA 0 and QOI 20, a station
            // interrogation.
            body[ioaLen] = 20;
            if (CallTask == (int)taskType.remoteControl)
            {
                //遥控报文类型 1:单点 2:双点
                ti = ParaPropertyStore.paraList[ParaPropertyStore.controlParaLoc].NowValue == 2 ? 46 : 45;
                // For example, point 2 gives IOA 0x6002, which is 02 60 00 in 3 bytes.
                putLe(body, 0, 0x6000 + controlPoint(), ioaLen);
                // A single command uses 1 for on and 0 for off; a double command uses 2 for on and
                // 1 for off.
                int state = ti == 45 ? (controlOn() ? 1 : 0) : (controlOn() ? 2 : 1);
                // The 0x80 bit selects at the initialize step; the next step executes.
                body[ioaLen] = (byte)((TaskStep == (int)taskStep.initialize ? 0x80 : 0) | state);
            }
            // VSQ 1 means one object, and cause 6 is activation.
            return asdu(ti, 1, 6, cotLen, ApplicationData.commuStatus.StationAddr, addrLen, body);
        }

        /*-------------------------------------------------------------------
            Name: receiveAsdu
            Function: 处理FTU发来的ASDU，loc为类型标识的位置
        -------------------------------------------------------------------*/
        protected void receiveAsdu(byte[] frame, int loc, int protocolType)
        {
            int ti = frame[loc];
            // Only the first cause byte is read: bit 0x40 is the negative flag and the low 6 bits
            // the cause.
            int cot = frame[loc + 2];
            if (ti == 1 || ti == 3)
            {
                // Cause 3 (spontaneous) is a change. Any other cause, such as an interrogation
                // reply, replaces the whole array.
                if ((cot & 0x3F) == 3)
                    ApplicationData.setLightByChange(frame, protocolType);
                else
                    ApplicationData.setLightArray(frame, protocolType);
            }
            else if (ti == 9 || ti == 11 || ti == 13 || ti == 21)
            {
                ApplicationData.setMeasureArray(frame, protocolType);
            }
            else if (ti == 100 && cot == 10)
            {
                //总召唤结束
                taskDone();
            }
            else if ((ti == 45 || ti == 46) && (cot & 0x3F) == 7 && CallTask == (int)taskType.remoteControl)
            {
                if ((cot & 0x40) != 0)
                    controlEnd(false);
                else if (TaskStep == (int)taskStep.initialize)
                    nextStep();
                else
                    controlEnd(true);
            }
        }
    }
}
