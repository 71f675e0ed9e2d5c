// FTU stand-in: DNP3 outstation. Answers reads of the binary inputs (g1v2), the analogs (g30v3)
// and class 1 events (g2v2), and CROB select and operate (g12v1); keeps a binary input event for
// each change of state until it is read.
using System;
using System.Collections.Generic;
using RWK151Tool;

namespace FtuStandIn
{
    class SlaveDnp3 : Slave
    {
        private List<byte> events = new List<byte>();
        private int eventCount;

        protected override int frameLength(byte[] buffer, int start)
        {
            return buffer[start] == 0x05 && buffer[start + 1] == 0x64 ? ProtocolDNP3.length(buffer[start + 2]) : 0;
        }

        protected override void receive(byte[] frame)
        {
            byte[] request = ProtocolDNP3.userData(frame);
            if (request == null || request.Length < 6) return;

            int function = request[2];
            int group = request[3];
            List<byte> response = new List<byte> { request[0], request[1], 0x81, 0, 0 };
            if (function == 1 && group == 1)
            {   //g1v2，限定词0x01，起止序号，每点一个标志字节，0x81为合
                int count = SignalPropertyStore.destList.Count;
                response.AddRange(new byte[] { 1, 2, 0x01, 0, 0, (byte)(count - 1), (byte)((count - 1) >> 8) });
                for (int i = 0; i < count; i++) response.Add((byte)(Device.signal(i) == 1 ? 0x81 : 0x01));
            }
            else if (function == 1 && group == 30)
            {   //g30v3，每点4字节
                int count = MeterPropertyStore.destList.Count;
                response.AddRange(new byte[] { 30, 3, 0x01, 0, 0, (byte)(count - 1), (byte)((count - 1) >> 8) });
                for (int i = 0; i < count; i++) addLe(response, (long)Math.Round(Device.measure(i)), 4);
            }
            else if (function == 1 && group == 60 && eventCount > 0)
            {   //g2v2，限定词0x17，个数，每个事件：序号 标志 6字节时间
                response.AddRange(new byte[] { 2, 2, 0x17, (byte)eventCount });
                response.AddRange(events);
                events.Clear();
                eventCount = 0;
            }
            else if ((function == 3 || function == 4) && group == 12)
            {   //CROB：序号在request[7]，控制码在request[8]，状态码在request[18]
                int point = request[7] + 1;
                for (int i = 3; i < request.Length; i++) response.Add(request[i]);
                response[20] = (byte)(Device.inControlList(point) ? 0 : 4);
                // An operate runs without a matching earlier select, unlike DNP3
                // select-before-operate, which refuses such an operate with status 2 (no select).
                if (function == 4 && Device.inControlList(point))
                {
                    foreach (int pos in Device.control(point, request[8] == 3))
                    {
                        events.Add((byte)pos);
                        events.Add((byte)(Device.signal(pos) == 1 ? 0x81 : 0x01));
                        addLe(events, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds, 6);
                        eventCount++;
                    }
                }
            }
            send(ProtocolDNP3.linkFrame(0x44, readLe(frame, 6, 2), readLe(frame, 4, 2), response.ToArray()));
        }
    }
}
