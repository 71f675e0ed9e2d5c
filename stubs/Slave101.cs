// FTU stand-in: IEC 60870-5-101 link layer. Balanced: the stand-in sends its data itself.
// Unbalanced: its data waits in class 1 until the tool polls for it.
using System.Collections.Generic;
using RWK151Tool;

namespace FtuStandIn
{
    class Slave101 : SlaveIec
    {
        private bool balanced, fcb;
        private int linkAddr;
        private Queue<byte[]> class1 = new Queue<byte[]>();

        public Slave101(bool balanced)
        {
            this.balanced = balanced;
        }

        protected override int cotLen
        {
            get { return Protocol101.cotLen; }
        }

        protected override int addrLen
        {
            get { return Protocol101.addrLen; }
        }

        protected override int ioaLen
        {
            get { return 2; }
        }

        protected override int frameLength(byte[] buffer, int start)
        {
            if (buffer[start] == 0x10) return 4 + addrLen;
            if (buffer[start] == 0x68) return buffer[start + 1] + 6;
            return 0;
        }

        protected override void receive(byte[] frame)
        {
            bool isFixed = frame[0] == 0x10;
            // The tool's FCB is never checked, so a repeated frame is handled again rather than
            // getting its last answer again as the IEC 60870-5-101 link layer requires.
            int control = frame[isFixed ? 1 : 4];
            linkAddr = readLe(frame, isFixed ? 2 : 5, addrLen);
            int function = control & 0x0F;
            if ((control & 0x40) == 0) return;   //主站对本站数据的确认

            if (!isFixed)
            {   //用户数据：先确认，再处理
                reply(0x00);
                command(frame, 5 + addrLen);
            }
            else if (function == 9)
                reply(0x0B);
            else if (function == 0)
            {
                class1.Clear();
                reply(0x00);
            }
            else if (function == 10 && class1.Count > 0)
            {
                byte[] asdu = class1.Dequeue();
                send(Protocol101.varFrame(class1.Count > 0 ? 0x28 : 0x08, linkAddr, asdu));
            }
            else if (function == 10 || function == 11)
                reply(0x09);
        }

        //从动站应答，非平衡时ACD表示有一级数据
        private void reply(int control)
        {
            send(Protocol101.fixedFrame(control | (class1.Count > 0 ? 0x20 : 0), linkAddr));
        }

        protected override void output(byte[] asdu)
        {
            if (balanced)
            {
                fcb = !fcb;
                send(Protocol101.varFrame(fcb ? 0x73 : 0x53, linkAddr, asdu));
            }
            else
                class1.Enqueue(asdu);
        }
    }
}
