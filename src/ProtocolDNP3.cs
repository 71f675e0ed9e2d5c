/*
 * Acts as a DNP3 master. makeFrame picks the objects for the current task and step, wraps them in
 * one transport segment with an application header, and places that in a link frame with CRCs.
 * receiveFrame strips and checks the CRCs through userData, then acts on the object group of the
 * response. sequence numbers both the transport and application headers. Every response that
 * passes its CRCs clears ImmTask.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace RWK151Tool
{
    /// <summary>
    /// DNP3 master: link frames 05 64 with a CRC after the header and after each 16 bytes of user
    /// data, one transport segment, application requests and the outstation's responses. A frame
    /// with a bad CRC is dropped.
    /// </summary>
    class ProtocolDNP3 : Protocol
    {
        /// <summary>
        /// Incremented for each request. The transport header takes its low 6 bits and the
        /// application control its low 4.
        /// </summary>
        private int sequence;

        public ProtocolDNP3(SerialPort comm, TcpClient client, byte[] receiveArray)
            : base(comm, client, receiveArray)
        {
        }

        //DNP3 CRC：多项式0x3D65(反序0xA6BC)，结果取反
        public static int crc(byte[] data, int start, int len)
        {
            int value = 0;
            for (int i = 0; i < len; i++)
            {
                value ^= data[start + i];
                for (int j = 0; j < 8; j++)
                {
                    // Bitwise, least significant bit first, starting from 0. The complement is
                    // kept to 16 bits.
                    value = (value & 1) != 0 ? (value >> 1) ^ 0xA6BC : value >> 1;
                }
            }
            return ~value & 0xFFFF;
        }

        private static void putCrc(byte[] data, int start, int len)
        {
            int value = crc(data, start, len);
            // Low byte first, directly after the covered bytes.
            data[start + len] = (byte)value;
            data[start + len + 1] = (byte)(value >> 8);
        }

        //链路帧：05 64 长度 控制 目的地址 源地址 CRC，用户数据每16字节一个CRC
        public static byte[] linkFrame(int control, int dest, int source, byte[] user)
        {
            // The length byte counts control, destination and source (5 bytes) plus the user data.
            // The header takes 8 bytes plus its CRC.
            byte[] frame = new byte[length(user.Length + 5)];
            frame[0] = 0x05;
            frame[1] = 0x64;
            frame[2] = (byte)(user.Length + 5);
            frame[3] = (byte)control;
            putLe(frame, 4, dest, 2);
            putLe(frame, 6, source, 2);
            putCrc(frame, 0, 8);
            // Each block of up to 16 user bytes is followed by its own CRC, so block starts
            // advance by 18 from byte 10.
            for (int i = 0, loc = 10; i < user.Length; i += 16, loc += 18)
            {
                int n = Math.Min(16, user.Length - i);
                Array.Copy(user, i, frame, loc, n);
                putCrc(frame, loc, n);
            }
            return frame;
        }

        //由长度字节求整帧长度
        public static int length(int lengthByte)
        {
            int n = lengthByte - 5;
            // Ceiling of n/16 CRCs. For example, 19 user bytes give 10 + 19 + 2 * 2 = 33.
            return 10 + n + 2 * ((n + 15) / 16);
        }

        //去掉CRC后的用户数据，从传输层头开始；CRC错误返回null
        public static byte[] userData(byte[] frame)
        {
            byte[] user = new byte[frame[2] - 5];
            if (crc(frame, 0, 8) != frame[8] + 256 * frame[9]) return null;
            for (int i = 0, loc = 10; i < user.Length; i += 16, loc += 18)
            {
                int n = Math.Min(16, user.Length - i);
                // Any block with a wrong CRC makes the whole frame null.
                if (crc(frame, loc, n) != frame[loc + n] + 256 * frame[loc + n + 1]) return null;
                Array.Copy(frame, loc, user, i, n);
            }
            return user;
        }

        protected override int frameLength(int start)
        {
            if (receiveArray[start] != 0x05 || receiveArray[start + 1] != 0x64) return 0;
            return length(receiveArray[start + 2]);
        }

        /*-------------------------------------------------------------------
            Name: makeFrame
            Function: 启动：读遥信g1v2，读遥测g30v3；测量：读遥测；遥控：CROB选择，执行；空闲：读一级事件
        -------------------------------------------------------------------*/
        protected override byte[] makeFrame()
        {
            // Function 1 is read, and qualifier 0x06 asks for all points.
            int function = 1;
            byte[] objects = null;
            if (CallTask == (int)taskType.startUp && ownStep == 1)
                objects = new byte[] { 1, 2, 0x06 };
            else if (CallTask == (int)taskType.startUp || CallTask == (int)taskType.measure)
                objects = new byte[] { 30, 3, 0x06 };
            else if (CallTask == (int)taskType.remoteControl)
            {
                // Select at the initialize step, then operate.
                function = TaskStep == (int)taskStep.initialize ? 3 : 4;
                //g12v1，限定词0x17，1个，索引，控制码LATCH_ON/LATCH_OFF，次数1
                objects = new byte[] { 12, 1, 0x17, 1, (byte)(controlPoint() - 1), (byte)(controlOn() ? 3 : 4), 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            }
            else if (CallTask == (int)taskType.noTask && Inited == (int)downloadType.hasDownloaded)
                objects = new byte[] { 60, 2, 0x06 };
            if (objects == null) return null;

            byte[] user = new byte[3 + objects.Length];
            // 0xC0 sets FIR and FIN in both headers.
            user[0] = (byte)(0xC0 | (sequence & 0x3F));
            user[1] = (byte)(0xC0 | (sequence & 0x0F));
            user[2] = (byte)function;
            objects.CopyTo(user, 3);
            sequence++;
            // Control 0xC4 is DIR, PRM and unconfirmed user data. The destination is DeviceAddr
            // and the source StationAddr.
            return linkFrame(0xC4, ApplicationData.commuStatus.DeviceAddr, ApplicationData.commuStatus.StationAddr, user);
        }

        protected override void receiveFrame(byte[] frame)
        {
            byte[] data = userData(frame);
            // A CRC failure leaves ImmTask set.
            if (data == null) return;

            if (data.Length > 7)
            {
                // After the transport byte, application control, function and the two IIN bytes,
                // the first object group sits at index 5.
                int group = data[5];
                if (group == 1)
                {
                    ApplicationData.setLightArray(data, 2);
                    // Binary inputs finish startup step 1; the analog read at the next step then
                    // completes the task.
                    if (CallTask == (int)taskType.startUp && ownStep == 1) nextStep();
                }
                else if (group == 30)
                {
                    ApplicationData.setMeasureArray(data, 2);
                    if (CallTask == (int)taskType.startUp || CallTask == (int)taskType.measure) taskDone();
                }
                else if (group == 2)
                {
                    ApplicationData.setLightByChange(data, 2);
                }
                else if (group == 12 && CallTask == (int)taskType.remoteControl)
                {
                    //CROB的状态码，0为成功
                    if (data[20] != 0)
                        controlEnd(false);
                    else if (TaskStep == (int)taskStep.initialize)
                        nextStep();
                    else
                        controlEnd(true);
                }
            }
            // Cleared even when the response changed nothing, so an idle poll can be sent again.
            ImmTask = 0;
        }
    }
}
