/*
 * Builds and parses IEC 60870-5-101 FT1.2 frames: fixed frames 10 ... 16 and variable frames 68 L
 * L 68 ... 16. The widths of the link address and the cause come from the parameter list. A
 * startup requests the link status (function 9) and waits for status 11, resets the link (function
 * 0) and waits for ACK 0, then sends a general interrogation. Later steps of that task are driven
 * by receiveAsdu. Each variable frame from the FTU is confirmed when its PRM bit is set.
 * receiveReply and dir are the points where the unbalanced subclass changes behaviour.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace RWK151Tool
{
    /// <summary>
    /// IEC 60870-5-101, balanced: FT1.2 frames, link address DeviceAddr and common address
    /// StationAddr of "Address Len" bytes, cause of "COT Len" bytes. The FTU sends its data itself
    /// and the tool confirms each frame.
    /// </summary>
    class Protocol101 : ProtocolIec
    {
        /// <summary>
        /// Toggled for each frame with FCV set and reset to false at link reset. Function 0 has no
        /// FCV, so the first interrogation after a reset carries FCB = 1.
        /// </summary>
        private bool fcb;
        protected bool waitData;   //非平衡：命令已确认，轮询一级数据直到应答到来

        public Protocol101(SerialPort comm, TcpClient client, byte[] receiveArray)
            : base(comm, client, receiveArray)
        {
        }

        public static int addrLen
        {
            // Width in bytes of the link address and of the common address.
            get { return ParaPropertyStore.paraList[ParaPropertyStore.addressLenParaLoc].NowValue; }
        }

        public static int cotLen
        {
            get { return ParaPropertyStore.paraList[ParaPropertyStore.cotLenParaLoc].NowValue; }
        }

        //平衡模式下主站发出的帧DIR=1
        protected virtual int dir
        {
            // 0x80 is the DIR bit; the unbalanced subclass returns 0.
            get { return 0x80; }
        }

        //固定帧长：10 C A CS 16
        public static byte[] fixedFrame(int control, int addr)
        {
            // For example, with addrLen 1 the frame is 5 bytes: 10 C A CS 16. The checksum covers
            // C and A.
            byte[] frame = new byte[4 + addrLen];
            frame[0] = 0x10;
            frame[1] = (byte)control;
            putLe(frame, 2, addr, addrLen);
            frame[2 + addrLen] = checkSum(frame, 1, 1 + addrLen);
            frame[3 + addrLen] = 0x16;
            return frame;
        }

        //可变帧长：68 L L 68 C A ASDU CS 16
        public static byte[] varFrame(int control, int addr, byte[] asdu)
        {
            // L counts the control byte, the address and the ASDU. For example, addrLen 1 and a
            // 10-byte ASDU give L = 12 and an 18-byte frame.
            int len = 1 + addrLen + asdu.Length;
            byte[] frame = new byte[len + 6];
            frame[0] = frame[3] = 0x68;
            frame[1] = frame[2] = (byte)len;
            frame[4] = (byte)control;
            putLe(frame, 5, addr, addrLen);
            Array.Copy(asdu, 0, frame, 5 + addrLen, asdu.Length);
            frame[4 + len] = checkSum(frame, 4, len);
            frame[5 + len] = 0x16;
            return frame;
        }

        private static byte checkSum(byte[] frame, int start, int len)
        {
            // Arithmetic sum of the bytes, kept modulo 256 by the byte cast.
            int sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += frame[start + i];
            }
            return (byte)sum;
        }

        //启动站控制域：功能码3、10、11带FCV，每帧翻转FCB
        protected int control(int function)
        {
            // PRM is 0x40, FCV 0x10 and FCB 0x20. For example, dir 0x80 with FCB now true and
            // function 3 gives 0xF3. Function 9 gives 0xC9, with no FCV.
            if (function == 3 || function >= 10)
            {
                fcb = !fcb;
                return dir | 0x50 | (fcb ? 0x20 : 0) | function;
            }
            return dir | 0x40 | function;
        }

        protected override int frameLength(int start)
        {
            // 0 for any other start byte makes receiveTask stop.
            if (receiveArray[start] == 0x10) return 4 + addrLen;
            if (receiveArray[start] == 0x68) return receiveArray[start + 1] + 6;
            return 0;
        }

        /*-------------------------------------------------------------------
            Name: makeFrame
            Function: 启动：请求链路状态，复位链路，总召唤；测量：总召唤；遥控：选择，执行
        -------------------------------------------------------------------*/
        protected override byte[] makeFrame()
        {
            int addr = ApplicationData.commuStatus.DeviceAddr;
            if (CallTask == (int)taskType.startUp && ownStep == 1)
                return fixedFrame(control(9), addr);
            if (CallTask == (int)taskType.startUp && ownStep == 2)
            {
                fcb = false;
                return fixedFrame(control(0), addr);
            }
            // Measure and remote control skip the link steps; commandAsdu picks the interrogation
            // or the control command.
            if (CallTask == (int)taskType.startUp || CallTask == (int)taskType.measure || CallTask == (int)taskType.remoteControl)
                return varFrame(control(3), addr, commandAsdu(cotLen, addrLen, 2));
            return null;
        }

        protected override void receiveFrame(byte[] frame)
        {
            if (frame[0] == 0x10)
            {
                int function = frame[1] & 0x0F;
                // Step 1 is answered by link status (11), and step 2 by ACK (0). Any other fixed
                // frame goes to receiveReply.
                if (CallTask == (int)taskType.startUp && ((ownStep == 1 && function == 11) || (ownStep == 2 && function == 0)))
                    nextStep();
                else
                    receiveReply(frame[1]);
            }
            else
            {
                //FTU作为启动站发来的数据要确认
                if ((frame[4] & 0x40) != 0)
                    send(fixedFrame(dir, ApplicationData.commuStatus.DeviceAddr));
                // The ASDU begins after 68 L L 68 C A; protocolType 0 marks 101 for the stores.
                receiveAsdu(frame, 5 + addrLen, 0);
                receiveReply(frame[4]);
            }
        }

        //从动站的应答：平衡模式下FTU自己发送数据，无需处理
        protected virtual void receiveReply(int control)
        {
        }

        /// <summary>
        /// A new step or an ended task no longer waits for class 1 data.
        /// </summary>
        protected override void nextStep()
        {
            waitData = false;
            base.nextStep();
        }

        protected override void endTask()
        {
            waitData = false;
            base.endTask();
        }
    }
}
