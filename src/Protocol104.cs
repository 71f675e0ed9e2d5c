using System.IO.Ports;
using System.Net.Sockets;

namespace RWK151Tool
{
    /// <summary>
    /// IEC 60870-5-104: APCI with I, S and U frames, cause 2 bytes, common address StationAddr in
    /// 2 bytes, IOA 3 bytes. Every I frame received is acknowledged with an S frame.
    /// </summary>
    class Protocol104 : ProtocolIec
    {
        private int sendNum, receiveNum;   //发送、接收序号

        public Protocol104(SerialPort comm, TcpClient client, byte[] receiveArray)
            : base(comm, client, receiveArray)
        {
        }

        //APCI：68 长度 控制域1(2字节) 控制域2(2字节)，后接ASDU
        public static byte[] apdu(int control1, int control2, byte[] asdu)
        {
            // The length byte counts the four control bytes and the ASDU. An empty ASDU gives 68
            // 04 followed by the control bytes.
            byte[] frame = new byte[6 + asdu.Length];
            frame[0] = 0x68;
            frame[1] = (byte)(4 + asdu.Length);
            putLe(frame, 2, control1, 2);
            putLe(frame, 4, control2, 2);
            asdu.CopyTo(frame, 6);
            return frame;
        }

        protected override int frameLength(int start)
        {
            // The length byte plus the two bytes 68 and the length itself.
            return receiveArray[start] == 0x68 ? receiveArray[start + 1] + 2 : 0;
        }

        /*-------------------------------------------------------------------
            Name: makeFrame
            Function: 启动：STARTDT，总召唤；测量：总召唤；遥控：选择，执行
        -------------------------------------------------------------------*/
        protected override byte[] makeFrame()
        {
            if (CallTask == (int)taskType.startUp && ownStep == 1)
                return apdu(0x07, 0, new byte[0]);
            if (CallTask == (int)taskType.startUp || CallTask == (int)taskType.measure || CallTask == (int)taskType.remoteControl)
                return apdu(sendNum++ << 1, receiveNum << 1, commandAsdu(2, 2, 3));
            return null;
        }

        protected override void receiveFrame(byte[] frame)
        {
            if ((frame[2] & 0x01) == 0)
            {   //I帧
                // Incremented before the S frame, so its N(R) includes this frame.
                receiveNum++;
                receiveAsdu(frame, 6, 1);
                send(apdu(0x01, receiveNum << 1, new byte[0]));
            }
            else if (frame[2] == 0x0B && CallTask == (int)taskType.startUp && ownStep == 1)
            {   //STARTDT确认
                nextStep();
            }
            else if (frame[2] == 0x43)
            {   //TESTFR激活
                send(apdu(0x83, 0, new byte[0]));
            }
        }
    }
}
