// FTU stand-in: IEC 60870-5-104 APCI: STARTDT and TESTFR are confirmed, I frames carry the ASDUs.
using RWK151Tool;

namespace FtuStandIn
{
    class Slave104 : SlaveIec
    {
        private int sendNum, receiveNum;

        protected override int cotLen
        {
            get { return 2; }
        }

        protected override int addrLen
        {
            get { return 2; }
        }

        protected override int ioaLen
        {
            get { return 3; }
        }

        protected override int frameLength(byte[] buffer, int start)
        {
            return buffer[start] == 0x68 ? buffer[start + 1] + 2 : 0;
        }

        protected override void receive(byte[] frame)
        {
            if ((frame[2] & 0x01) == 0)
            {
                receiveNum++;
                command(frame, 6);
            }
            else if (frame[2] == 0x07 || frame[2] == 0x43)
            {   //STARTDT、TESTFR激活 -> 确认
                // IEC 60870-5-104 also confirms STOPDT act (0x13); here it goes unanswered.
                send(Protocol104.apdu(((frame[2] & 0xFC) << 1) | 0x03, 0, new byte[0]));
            }
        }

        protected override void output(byte[] asdu)
        {
            send(Protocol104.apdu(sendNum++ << 1, receiveNum << 1, asdu));
        }
    }
}
