/*
 * Drives a request and answer exchange with a device over a serial port or a TCP client. sendTask
 * builds the frame for the current CallTask and TaskStep, sends it and sets ImmTask, which holds
 * back further sends. receiveTask cuts the received bytes into frames and routes block frames to
 * receiveBlock and all others to the subclass's receiveFrame. Those handlers move the task on
 * through nextStep, endTask, taskDone or controlEnd, each of which clears ImmTask so the next
 * sendTask can go out. In a startup task, steps 1 to blockSteps read the four blocks before the
 * subclass's own steps begin.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// Base of the protocol classes. CallTask is the task and TaskStep its step: sendTask sends the
    /// request of the current step and sets ImmTask until receiveTask has handled the answer.
    /// The block frames that read and write the parameter block and the three point lists are the
    /// same for every protocol:
    /// EB 90 | address | function (1 read, 2 write) | block | n (low, high) | n data | CRC.
    /// </summary>
    abstract class Protocol
    {
        protected SerialPort comm;
        protected TcpClient client;
        /// <summary>
        /// Buffer shared with the receiving side; receiveTask reads frames from its first len
        /// bytes.
        /// </summary>
        protected byte[] receiveArray;

        /// <summary>
        /// taskStep starts at initialize, the same value endTask restores.
        /// </summary>
        private int inited, callTask, taskStep = (int)RWK151Tool.taskStep.initialize, immTask, controlCmd;

        //启动任务先读四个数据块
        protected const int blockSteps = 4;

        public int Inited
        {
            get { return inited; }
            set { inited = value; }
        }

        public int CallTask
        {
            get { return callTask; }
            set { callTask = value; }
        }

        public int TaskStep
        {
            get { return taskStep; }
            set { taskStep = value; }
        }

        /// <summary>
        /// 1 while a request waits for its answer; sendTask sends nothing then.
        /// </summary>
        public int ImmTask
        {
            get { return immTask; }
            set { immTask = value; }
        }

        //遥控命令，ControlType
        public int ControlCmd
        {
            get { return controlCmd; }
            set { controlCmd = value; }
        }

        public Protocol(SerialPort comm, TcpClient client, byte[] receiveArray)
        {
            this.comm = comm;
            this.client = client;
            this.receiveArray = receiveArray;
        }

        /*-------------------------------------------------------------------
            Name: sendTask
            Function: 发送当前任务步骤的请求
        -------------------------------------------------------------------*/
        public void sendTask()
        {
            // Only one request is outstanding at a time.
            if (immTask == 1) return;

            byte[] frame;
            // Task types from uploadPara on map in pairs to a block and a direction: an even
            // offset reads, an odd one writes. For example, offset 3 gives block 1 written.
            int task = callTask - (int)taskType.uploadPara;
            // A startup's steps up to blockSteps read block taskStep - 1, so steps 1 to 4 read
            // blocks 0 to 3; later steps go to makeFrame.
            if (callTask == (int)taskType.startUp && taskStep <= blockSteps)
            {
                frame = blockFrame(taskStep - 1, false);
            }
            else if (task >= 0)
            {
                frame = blockFrame(task / 2, task % 2 == 1);
            }
            else if (callTask == (int)taskType.remoteControl && taskStep == (int)RWK151Tool.taskStep.initialize && controlPoint() == 0)
            {
                // A control command that has no point in the control list fails at once, and
                // nothing is sent.
                controlEnd(false);
                return;
            }
            else
            {
                frame = makeFrame();
            }

            // makeFrame gives null when this protocol has nothing to send in the current state;
            // ImmTask stays 0, so the next call tries again.
            if (frame == null) return;
            immTask = 1;
            send(frame);
        }

        /*-------------------------------------------------------------------
            Name: receiveTask
            Function: 逐帧处理接收数组中的前len个字节
        -------------------------------------------------------------------*/
        public void receiveTask(int len)
        {
            int start = 0;
            while (start < len)
            {
                // Block frames are recognised by their EB 90 start in every protocol. All other
                // frames are measured by the subclass.
                bool isBlock = receiveArray[start] == 0xEB && receiveArray[start + 1] == 0x90;
                // A block frame is 7 header bytes, n data bytes and 2 CRC bytes. For example, n =
                // 4 gives 13 bytes.
                int n = isBlock ? 9 + receiveArray[start + 5] + 256 * receiveArray[start + 6] : frameLength(start);
                // Zero means the subclass did not recognise the frame, and start + n > len means
                // the frame is not complete. Either way the loop ends, and the later bytes are not
                // handled in this call.
                if (n <= 0 || start + n > len) break;

                byte[] frame = new byte[n];
                Array.Copy(receiveArray, start, frame, 0, n);
                showPacket("RX", frame);
                if (isBlock)
                    receiveBlock(frame);
                else
                    receiveFrame(frame);
                start += n;
            }
        }

        //按低字节在前写入len个字节
        protected static void putLe(byte[] data, int loc, int value, int len)
        {
            // For example, value 0x1234 with len 2 gives 34 12. Bits above len bytes are cut off.
            for (int i = 0; i < len; i++)
            {
                data[loc + i] = (byte)(value >> (8 * i));
            }
        }

        //协议自身的帧：长度，组帧，处理
        protected abstract int frameLength(int start);
        protected abstract byte[] makeFrame();
        protected abstract void receiveFrame(byte[] frame);

        protected void send(byte[] frame)
        {
            showPacket("TX", frame);
            //等待应答，3秒无应答则tm_Receive清除ImmTask
            ApplicationData.commuStatus.InReceive = 1;

            // TCP is used whenever a client was given; otherwise the serial port is used.
            if (client != null)
                client.GetStream().Write(frame, 0, frame.Length);
            else
                comm.Write(frame, 0, frame.Length);
        }

        private void showPacket(string direction, byte[] frame)
        {
            // Packets are shown only while the packet view form is visible.
            if (ApplicationData.isFormVisible(ApplicationData.FRM_VIEWPACKET))
            {
                ((FrmViewPacket)ApplicationData.getForm(ApplicationData.FRM_VIEWPACKET)).addPacket(direction, frame);
            }
        }

        /*-------------------------------------------------------------------
            Name: blockFrame
            Function: 读或写一个数据块：0参数 1遥信 2遥测 3遥控
        -------------------------------------------------------------------*/
        private byte[] blockFrame(int block, bool write)
        {
            // A read request carries no data, so its frame is 9 bytes with n = 0.
            int n = 0;
            byte[] data = null;
            if (write)
            {
                if (block == 0)
                {
                    data = ParaPropertyStore.getParaByteArray();
                    // The parameter block takes two bytes per parameter.
                    n = ParaPropertyStore.paraList.Count * 2;
                }
                else if (block == 1)
                {
                    data = SignalPropertyStore.getParaByteArray();
                    n = SignalPropertyStore.maxNum;
                }
                else if (block == 2)
                {
                    data = MeterPropertyStore.getParaByteArray();
                    n = MeterPropertyStore.maxNum;
                }
                else
                {
                    data = ControlPropertyStore.getParaByteArray();
                    n = ControlPropertyStore.maxNum;
                }
            }

            byte[] frame = new byte[9 + n];
            frame[0] = 0xEB;
            frame[1] = 0x90;
            frame[2] = (byte)ApplicationData.commuStatus.DeviceAddr;
            frame[3] = (byte)(write ? 2 : 1);
            frame[4] = (byte)block;
            frame[5] = (byte)n;
            frame[6] = (byte)(n >> 8);
            if (write) Array.Copy(data, 0, frame, 7, n);
            // The CRC is computed over the first 7 + n bytes. The frame keeps two bytes after them
            // for it.
            CommonUtil.modbusCrcMake(frame, 7 + n);
            return frame;
        }

        private void receiveBlock(byte[] frame)
        {
            // On a bad CRC nothing happens: the task does not advance and ImmTask stays set.
            if (!CommonUtil.modbusCrcOk(frame, frame.Length - 2)) return;

            //先推进任务，再交给数据存储（它可能弹出对话框）
            byte step = (byte)taskStep;
            // A startup reads several blocks in sequence. Any other block task is a single upload
            // or download, so its answer ends it.
            if (callTask == (int)taskType.startUp)
                nextStep();
            else
                endTask();

            FrmViewPacket.whileBoxOpen(delegate
            {
                // Byte 4 echoes the block number, and it picks the store. The parameter store also
                // gets the step captured before advancing.
                if (frame[4] == 0)
                    ParaPropertyStore.setParaByteArray(step, frame);
                else if (frame[4] == 1)
                    SignalPropertyStore.setParaByteArray(frame);
                else if (frame[4] == 2)
                    MeterPropertyStore.setParaByteArray(frame);
                else
                    ControlPropertyStore.setParaByteArray(frame);
            });
        }

        //协议自身的步骤号：启动任务要减去读数据块的步骤
        protected int ownStep
        {
            // For example, startup step 5 is own step 1.
            get { return callTask == (int)taskType.startUp ? taskStep - blockSteps : taskStep; }
        }

        protected virtual void nextStep()
        {
            // Clearing ImmTask lets sendTask send the next step's request.
            taskStep++;
            immTask = 0;
        }

        protected virtual void endTask()
        {
            callTask = (int)taskType.noTask;
            taskStep = (int)RWK151Tool.taskStep.initialize;
            immTask = 0;
        }

        //任务最后一步完成：启动任务完成后置Inited
        protected void taskDone()
        {
            // Inited is set only when a startup, and not some other task, reaches its last step.
            if (callTask == (int)taskType.startUp) inited = (int)downloadType.hasDownloaded;
            endTask();
        }

        //遥控点号：遥控列表中的位置，从1开始，0表示不在列表中
        protected int controlPoint()
        {
            return ControlPropertyStore.findDotByControlType(controlCmd);
        }

        //合闸、电池活化为ON，分闸、活化退出为OFF
        protected bool controlOn()
        {
            return controlCmd == (int)ControlType.cmdClose || controlCmd == (int)ControlType.cmdActive;
        }

        protected void controlEnd(bool success)
        {
            // The task ends before any message shows. A failure message appears only while the
            // base view form is visible.
            endTask();
            if (!success && ApplicationData.isFormVisible(ApplicationData.FRM_VIEWBASE))
            {
                FrmViewPacket.whileBoxOpen(delegate
                {
                    MessageBox.Show(LanguageStore.getName(LanguageStore.ID_FAIL), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                });
            }
        }
    }
}
