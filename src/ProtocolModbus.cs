/*
 * Runs a Modbus master exchange. Startup and measure read 16 discrete inputs (02), then 16 input
 * registers (04), and the register reply completes the task. A remote control writes the point's
 * coil (05), reads the inputs and ends on their reply. Replies are checked by CRC and routed by
 * function code.
 */
using System.IO.Ports;
using System.Net.Sockets;

namespace RWK151Tool
{
    /// <summary>
    /// Modbus RTU master, also over TCP: function 02 reads the 16 signals, 04 the 16 measurements,
    /// 05 writes the control point's coil. An answer with a bad CRC or an exception is not data.
    /// </summary>
    class ProtocolModbus : Protocol
    {
        public ProtocolModbus(SerialPort comm, TcpClient client, byte[] receiveArray)
            : base(comm, client, receiveArray)
        {
        }

        protected override int frameLength(int start)
        {
            int function = receiveArray[start + 1];
            // An exception reply is address, function | 0x80, code and CRC.
            if ((function & 0x80) != 0) return 5;
            if (function == 5) return 8;
            // Three header bytes, the byte count and the CRC. For example, 16 registers give a
            // count of 32 and 37 bytes.
            if (function == 2 || function == 4) return 5 + receiveArray[start + 2];
            return 0;
        }

        //地址 功能码 起始地址 数量(或线圈值) CRC
        private byte[] request(int function, int first, int second)
        {
            // Fields are big-endian, and the CRC covers the first 6 bytes.
            byte[] frame = new byte[8];
            frame[0] = (byte)ApplicationData.commuStatus.DeviceAddr;
            frame[1] = (byte)function;
            frame[2] = (byte)(first >> 8);
            frame[3] = (byte)first;
            frame[4] = (byte)(second >> 8);
            frame[5] = (byte)second;
            CommonUtil.modbusCrcMake(frame, 6);
            return frame;
        }

        /*-------------------------------------------------------------------
            Name: makeFrame
            Function: 启动和测量：读遥信，读遥测；遥控：写线圈，再读遥信
        -------------------------------------------------------------------*/
        protected override byte[] makeFrame()
        {
            if (CallTask == (int)taskType.remoteControl && TaskStep == (int)taskStep.initialize)
                return request(5, controlPoint() - 1, controlOn() ? 0xFF00 : 0);
            if ((CallTask == (int)taskType.startUp || CallTask == (int)taskType.measure) && ownStep == 2)
                return request(4, 0, 16);
            // Inputs are read at startup and measure step 1, and by a remote control after its
            // coil is written.
            if (CallTask == (int)taskType.startUp || CallTask == (int)taskType.measure || CallTask == (int)taskType.remoteControl)
                return request(2, 0, 16);
            return null;
        }

        protected override void receiveFrame(byte[] frame)
        {
            // A bad CRC leaves ImmTask set.
            if (!CommonUtil.modbusCrcOk(frame, frame.Length - 2)) return;

            int function = frame[1];
            if ((function & 0x80) != 0)
            {
                if (CallTask == (int)taskType.remoteControl)
                    controlEnd(false);
                else
                    ImmTask = 0;
            }
            else if (function == 2)
            {
                // protocolType 3 marks Modbus for the stores.
                ApplicationData.setLightArray(frame, 3);
                if (CallTask == (int)taskType.remoteControl)
                    controlEnd(true);
                else
                    nextStep();
            }
            else if (function == 4)
            {
                ApplicationData.setMeasureArray(frame, 3);
                taskDone();
            }
            else if (function == 5)
            {
                // The coil echo moves on to reading the inputs.
                nextStep();
            }
        }
    }
}
