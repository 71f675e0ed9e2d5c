// FTU stand-in: the connection to the tool. Splits what arrives into frames; block frames go to
// the device, the others to the protocol of the stand-in.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace FtuStandIn
{
    abstract class Slave
    {
        private NetworkStream stream;

        public void serve(NetworkStream stream)
        {
            this.stream = stream;
            byte[] buffer = new byte[4096];
            int count = 0;
            while (true)
            {
                int n = stream.Read(buffer, count, buffer.Length - count);
                if (n <= 0) return;
                count += n;

                int start = 0;
                while (count - start >= (buffer[start] == 0xEB ? 7 : 3))
                {
                    int len = buffer[start] == 0xEB ? 9 + buffer[start + 5] + 256 * buffer[start + 6] : frameLength(buffer, start);
                    if (len <= 0)
                    {   //不是帧：丢弃收到的数据
                        start = count;
                        break;
                    }
                    if (start + len > count) break;   //等待帧的其余部分

                    byte[] frame = new byte[len];
                    Array.Copy(buffer, start, frame, 0, len);
                    if (frame[0] == 0xEB)
                        send(Device.block(frame));
                    else
                        receive(frame);
                    start += len;
                }
                Array.Copy(buffer, start, buffer, 0, count - start);
                count -= start;
            }
        }

        protected abstract int frameLength(byte[] buffer, int start);
        protected abstract void receive(byte[] frame);

        protected void send(byte[] frame)
        {
            stream.Write(frame, 0, frame.Length);
        }

        //按低字节在前读取len个字节
        protected static int readLe(byte[] data, int loc, int len)
        {
            int value = 0;
            for (int i = len - 1; i >= 0; i--)
            {
                value = value * 256 + data[loc + i];
            }
            return value;
        }

        protected static void addLe(List<byte> data, long value, int len)
        {
            for (int i = 0; i < len; i++)
            {
                data.Add((byte)(value >> (8 * i)));
            }
        }
    }
}
