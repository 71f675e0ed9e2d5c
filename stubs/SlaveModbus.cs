// FTU stand-in: Modbus RTU slave, also over TCP: 02 reads the signal list's states, 04 its
// measurements, 05 writes the coil of a control point; anything else gets an exception answer.
using System;
using System.Collections.Generic;
using RWK151Tool;

namespace FtuStandIn
{
    class SlaveModbus : Slave
    {
        protected override int frameLength(byte[] buffer, int start)
        {
            return 8;
        }

        protected override void receive(byte[] frame)
        {
            if (!CommonUtil.modbusCrcOk(frame, 6)) return;

            int function = frame[1];
            int first = frame[2] * 256 + frame[3];
            int second = frame[4] * 256 + frame[5];
            List<byte> answer = new List<byte> { frame[0], frame[1] };
            if (function == 2)
            {
                byte[] bits = new byte[(second + 7) / 8];
                for (int i = 0; i < second; i++)
                {
                    int pos = first + i;
                    if (pos < SignalPropertyStore.destList.Count && Device.signal(pos) == 1) bits[i / 8] |= (byte)(1 << (i % 8));
                }
                answer.Add((byte)bits.Length);
                answer.AddRange(bits);
            }
            else if (function == 4)
            {
                answer.Add((byte)(second * 2));
                for (int i = 0; i < second; i++)
                {
                    int pos = first + i;
                    int value = pos < MeterPropertyStore.destList.Count ? (int)Math.Round(Device.measure(pos)) : 0;
                    answer.Add((byte)(value >> 8));
                    answer.Add((byte)value);
                }
            }
            else if (function == 5 && Device.inControlList(first + 1))
            {
                // Any value other than 0xFF00 switches the point off here, whereas Modbus answers
                // values other than 0xFF00 and 0x0000 with exception 03.
                Device.control(first + 1, second == 0xFF00);
                for (int i = 2; i < 6; i++) answer.Add(frame[i]);
            }
            else
            {   //异常：非法功能码01，非法数据地址02
                answer[1] |= 0x80;
                answer.Add((byte)(function == 5 ? 2 : 1));
            }
            answer.AddRange(new byte[2]);
            byte[] reply = answer.ToArray();
            CommonUtil.modbusCrcMake(reply, reply.Length - 2);
            send(reply);
        }
    }
}
