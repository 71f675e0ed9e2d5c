using System.IO.Ports;
using System.Net.Sockets;

namespace RWK151Tool
{
    /// <summary>
    /// IEC 60870-5-101, unbalanced: the tool is the only primary station. It polls class 1 data
    /// after a command has been confirmed, and class 1 or 2 data while no task runs.
    /// </summary>
    class Protocol101F : Protocol101
    {
        private bool acd;   //从站有一级数据

        public Protocol101F(SerialPort comm, TcpClient client, byte[] receiveArray)
            : base(comm, client, receiveArray)
        {
        }

        protected override int dir
        {
            get { return 0; }
        }

        protected override byte[] makeFrame()
        {
            if (waitData || (CallTask == (int)taskType.noTask && Inited == (int)downloadType.hasDownloaded))
                return fixedFrame(control(waitData || acd ? 10 : 11), ApplicationData.commuStatus.DeviceAddr);
            return base.makeFrame();
        }

        protected override void receiveReply(int control)
        {
            acd = (control & 0x20) != 0;
            //命令的确认：之后轮询一级数据
            if ((control & 0x0F) == 0 && CallTask != (int)taskType.noTask)
                waitData = true;
            ImmTask = 0;
        }
    }
}
