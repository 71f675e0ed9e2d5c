/*
 * Owns the link to the device, over a serial port or TCP, with a 1024-byte receive buffer and
 * three timers. On serial, DataReceived appends bytes under a lock and the 5 ms timer treats five
 * unchanged ticks as a frame's end, hands the count to the protocol object's receiveTask and
 * shifts later bytes forward; on TCP the same timer reads the stream straight into the buffer. The
 * 300 ms timer calls sendTask and the 30 s timer queues a measurement request. openCommu closes
 * any link, opens the chosen one, starts the timers and builds the protocol object around the
 * shared buffer.
 */
using System;
using System.IO.Ports;
using System.Timers;
using System.Net.Sockets;

namespace RWK151Tool
{
	/// <summary>
	/// Summary description for CommunicationStatus.
	/// </summary>
	class CommunicationStatus
	{
		private bool isConnected;
		private int comInterface;    //0:串口通讯； 1: 网口模式
		private string comIp;   //目标IP
		private int comPort;		//端口
		/// <summary>
		/// An index, not a rate: openCom maps 0 to 3 onto 2400, 4800, 9600 and 19200.
		/// </summary>
		private int baudrate;		//波特率
		private int protocol;       //0:101 1:104 2:DNP3 3:MODBUS
		private int isBalance;     //平衡或非平衡 1:平衡  0:非平衡
		private int deviceAddr;     //装置地址
		private int stationAddr;	//站地址，只对101 103 104有效

		/// <summary>
		/// Passed to the protocol object's constructor, so receiveTask works on these bytes;
		/// receiveNum counts the valid bytes at its start.
		/// </summary>
		private byte[] receiveArray;   //接收数组
		private int receiveNum;        //接收字符个数
		/// <summary>
		/// Detect a serial frame's end: the last count seen and how many ticks it has stayed the
		/// same.
		/// </summary>
		private int lastReceiveNum;
		private int lastReceiveTimes;
		private int inReceive;		//正在接收报文中


		private SerialPort comm;
        private TcpClient commClient;
		private Protocol protocolProcess; //具体的协议操作类

		
		private System.Timers.Timer tmReceive;
		/// <summary>
		/// Counted in 5 ms ticks while inReceive is 1; past 600 ticks, about 3 s, the protocol's
		/// ImmTask is reset.
		/// </summary>
		private int receiveTimeout;     //接收超时计数

		private System.Timers.Timer tmSend ;
		private System.Timers.Timer tmMeasure;

		public bool IsConnected
		{
			get {return this.isConnected;}
			set {this.isConnected = value;}
		}

		public int ComInterface
		{
			get {return this.comInterface;}
			set {this.comInterface = value;}
		}

		public string ComIp
		{
			get {return this.comIp;}
			set {this.comIp = value;}
		}

		public int ComPort
		{
			get {return this.comPort;}
			set {this.comPort = value;}
		}

		public int Baudrate
		{
			get {return this.baudrate;}
			set {this.baudrate = value;}
		}

		public int Protocol
		{
			get {return this.protocol;}
			set {this.protocol = value;}
		}

		public int IsBalance
		{
			get {return this.isBalance;}
			set {this.isBalance = value;}
		}

		public int DeviceAddr
		{
			get {return this.deviceAddr;}
			set {this.deviceAddr = value;}
		}

		public int StationAddr
		{
			get {return this.stationAddr;}
			set {this.stationAddr = value;}
		}

		public byte[] ReceiveArray
		{
			get {return this.receiveArray;}
			set {this.receiveArray = value;}
		}

		public int ReceiveNum
		{
			get {return this.receiveNum;}
			set {this.receiveNum = value;}
		}

		public int InReceive
		{
			get {return this.inReceive;}
			set {this.inReceive = value;}
		}

		public SerialPort Comm
		{
			get {return this.comm;}
			set {this.comm = value;}
		}

		public TcpClient CommClient
		{
			get {return this.commClient;}
			set {this.commClient = value;}
		}

		public Protocol ProtocolProcess
		{
			get {return this.protocolProcess;}
			set {this.protocolProcess = value;}
		}

		public System.Timers.Timer TmReceive
		{
			get {return this.tmReceive;}
			set {this.tmReceive = value;}
		}

		public int ReceiveTimeout
		{
			get {return this.receiveTimeout;}
			set {this.receiveTimeout = value;}
		}


		public System.Timers.Timer TmSend
		{
			get {return this.tmSend;}
			set {this.tmSend = value;}
		}

		public System.Timers.Timer TmMeasure
		{
			get {return this.tmMeasure;}
			set {this.tmMeasure = value;}
		}

		//构造函数
		/*-------------------------------------------------------------------
			Name: Communication
		-------------------------------------------------------------------*/
		public CommunicationStatus()
		{
			// isBalance and comInterface stay 0, so a new object defaults to serial and, with
			// protocol 0, to Protocol101F.
			this.isConnected = false;
			this.comPort = 0;
			this.baudrate = 2;  //默认9600波特
			this.protocol = 0;	//默认101
			this.deviceAddr = 1;
			this.stationAddr = 2;
			
			this.comm = new SerialPort();   
			this.comm.DataBits = 8;
			this.comm.StopBits = StopBits.One;
			this.comm.Parity = Parity.None;
			this.comm.Handshake = Handshake.None;
			this.comm.RtsEnable = true;   //默认允许RTS线
			this.comm.DtrEnable = true;   //默认允许DTR线
			
			this.receiveArray = new byte[1024];
			this.receiveNum = 0;
			this.lastReceiveNum = 0;
			this.lastReceiveTimes = 0;

			// SerialPort raises DataReceived on a secondary thread, so it and tm_Receive guard
			// receiveArray with a lock on it.
			this.comm.DataReceived += new SerialDataReceivedEventHandler(comm_DataReceived);

			// All timers start disabled until an open succeeds; System.Timers.Timer raises Elapsed
			// on thread-pool threads, so a slow handler can overlap the next tick.
			this.tmReceive = new System.Timers.Timer(5);	//5ms的间隔接收处理
			this.tmReceive.Elapsed +=new ElapsedEventHandler(this.tm_Receive);
			this.tmReceive.AutoReset = true;
			this.tmReceive.Enabled = false;

			this.tmSend = new System.Timers.Timer(300);	       //300ms的间隔发送处理
			this.tmSend.Elapsed +=new ElapsedEventHandler(this.tm_Send);
			this.tmSend.AutoReset = true;
			this.tmSend.Enabled = false;

			this.tmMeasure = new System.Timers.Timer(30*1000);	       //30s的间隔测量处理
			this.tmMeasure.Elapsed +=new ElapsedEventHandler(this.tm_Measure);
			this.tmMeasure.AutoReset = true;
			this.tmMeasure.Enabled = false;
		}

        /*-------------------------------------------------------------------
            Name: comm_DataReceived
            Function: 串口事件处理
        -------------------------------------------------------------------*/
		public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			try
			{
				int i = this.comm.BytesToRead;
				byte[] readArray = new byte[i];
				this.comm.Read(readArray, 0, i) ;

				lock (this.receiveArray)
				{
					// Bytes beyond the 1024-byte capacity are dropped, not wrapped over earlier
					// data.
					for (int j = 0; j < i && this.receiveNum < this.receiveArray.Length; j++) 
					{
						this.receiveArray[this.receiveNum] = readArray[j];
						this.receiveNum++;
						
					}
				}

			}
			catch(Exception)
			{
				throw;
			}
		}

		/*-------------------------------------------------------------------
			Name: tm_Receive
			Function: 接收处理
		-------------------------------------------------------------------*/
		public void tm_Receive(object source, ElapsedEventArgs e)
		{
			if (this.comInterface == 1)
			{   //tcp
				try
				{
					// On TCP each tick reads up to 1024 bytes into the buffer's start, replacing
					// its contents, and passes that one read's count to receiveTask, with no
					// quiet-period wait.
					NetworkStream myStream = this.commClient.GetStream();
					if (this.commClient.Available > 0)
					{
						this.receiveNum = myStream.Read(receiveArray, 0, receiveArray.Length);
						this.inReceive = 1;

						this.protocolProcess.receiveTask(this.receiveNum);

						this.inReceive = 0;
						this.receiveTimeout = 0;
					}
					else
					{
						if (this.inReceive == 1)
						{
							this.receiveTimeout++;
							if (this.receiveTimeout > 600)
							{   //3000ms
								this.protocolProcess.ImmTask = 0;
								this.inReceive = 0;
								this.receiveTimeout = 0;
		
							}					
						}
					}
				}
				catch(Exception)
				{
					throw;
				}
			}
			else
			{  //com
				// A frame counts as complete once receiveNum stays the same for five ticks: with
				// 10 bytes, one tick stores 10 and five equal ticks take lastReceiveTimes to 5,
				// about 25 ms after the last byte.
				if (this.receiveNum > 0)
				{
					//判断五个5ms内，接收的数据个数是否没有发生变化，如果没有说明接收已经结束
					this.inReceive = 1;

					if (this.lastReceiveNum == this.receiveNum)
					{
						this.lastReceiveTimes ++ ;
						if (this.lastReceiveTimes == 5)
						{   
							// A snapshot, since DataReceived can keep appending while receiveTask
							// runs.
							int num = this.receiveNum;
							try
							{
								// Exceptions from receiveTask are discarded so the buffer is still
								// shifted and the counters reset.
								this.protocolProcess.receiveTask(num);
							}
							catch(Exception)
							{
							}

							//处理期间串口事件线程新收到的字节留在数组开头
							lock (this.receiveArray)
							{
								// Keeps bytes that came in meanwhile: num 10 with 13 counted
								// leaves receiveNum 3, and bytes 10 to 12 move to 0 to 2.
								this.receiveNum = Math.Max(this.receiveNum - num, 0);
								Array.Copy(this.receiveArray, num, this.receiveArray, 0, this.receiveNum);
							}
							this.lastReceiveNum = 0;
							this.lastReceiveTimes = 0;
							this.receiveTimeout = 0;
							this.inReceive = 0;
							
						}
					}
					else
					{
						this.lastReceiveNum = this.receiveNum;
						this.lastReceiveTimes = 0;
					}
				}
				else
				{
					if (this.inReceive == 1)
					{
						this.receiveTimeout++;
						if (this.receiveTimeout > 600)
						{   //3000ms
							this.protocolProcess.ImmTask = 0;
							this.inReceive = 0;
							this.receiveTimeout = 0;
		
						}					
					}
					this.lastReceiveNum = 0;
					this.lastReceiveTimes = 0;
				}
			}

		}

		/*-------------------------------------------------------------------
			Name: tm_Measure
			Function: 30秒到了之后发送一次测量查询命令。
		-------------------------------------------------------------------*/
		public void tm_Measure(object source, ElapsedEventArgs e)
		{
			// Queues a measurement only after the protocol reports its download done and no call
			// task is pending; it sets CallTask and TaskStep and sends nothing itself.
			if (this.protocolProcess.Inited == (int)downloadType.hasDownloaded && this.protocolProcess.CallTask == (int)taskType.noTask)
			{
				this.protocolProcess.CallTask = (int)taskType.measure;
				this.protocolProcess.TaskStep = (int)taskStep.initialize;
			}
		}

		/*-------------------------------------------------------------------
			Name: tm_Send
			Function: 300毫秒定时处理发送任务
		-------------------------------------------------------------------*/
		public void tm_Send(object source, ElapsedEventArgs e)
		{
			protocolProcess.sendTask();
		}

        /*-------------------------------------------------------------------
            Name: openCom
            Function: 打开串口
        -------------------------------------------------------------------*/
		private bool openCom()
		{
			// comPort is zero-based, so 0 opens com1.
			this.comm.PortName = "com" + (this.comPort + 1).ToString();	//win32系统，从第一个com1开始。
			
			// An index outside 0 to 3 leaves the port's current BaudRate.
			if (this.baudrate == 0)
			{
				this.comm.BaudRate = 2400;
			}
			else if (this.baudrate == 1)
			{
				this.comm.BaudRate = 4800;
			}
			else if (this.baudrate == 2)
			{
				this.comm.BaudRate = 9600;
			}
			else if (this.baudrate == 3)
			{
				this.comm.BaudRate = 19200;
			}

			try
			{  		
				// Open throws when the port can't be opened; the catch closes it, marks the link
				// down and stops the timers.
				this.comm.Open();    
				if (this.comm.IsOpen)
				{
					this.isConnected = true;
					//开启定时器
					this.tmReceive.Enabled = true;
					this.tmSend.Enabled = true;
					this.tmMeasure.Enabled = true;

					//初始化receiveArray
					this.receiveNum = 0;
					this.lastReceiveNum = 0;
					this.lastReceiveTimes = 0;
					this.inReceive = 0;

					// Protocol 0 builds Protocol101 when isBalance is 1 and Protocol101F
					// otherwise; a code outside 0 to 3 keeps the previous protocolProcess.
					if (this.protocol == 0)
					{
						 if (isBalance == 1)
						 {
						      this.protocolProcess = new Protocol101(this.comm, null, this.receiveArray);
						 }
						 else
						 {
						      this.protocolProcess = new Protocol101F(this.comm, null, this.receiveArray);
						 }
					}
						
					else if (this.protocol == 1)
						this.protocolProcess = new Protocol104(this.comm, null, this.receiveArray);
					else if (this.protocol == 2)
						this.protocolProcess = new ProtocolDNP3(this.comm, null, this.receiveArray);
					else if (this.protocol == 3)
						this.protocolProcess = new ProtocolModbus(this.comm, null, this.receiveArray);

					return true;
				}
				else
				{
					this.isConnected = false;
					//关闭定时器
					this.tmReceive.Enabled = false;
					this.tmSend.Enabled = false;
					this.tmMeasure.Enabled = false;

					return false;
				}
			}
			catch(Exception)
			{
				//打开失败
				this.comm.Close();
				
				this.isConnected = false;
				//关闭定时器
				this.tmReceive.Enabled = false;
				this.tmSend.Enabled = false;
				this.tmMeasure.Enabled = false;

				return false;
			}
		}

        /*-------------------------------------------------------------------
            Name: openTcp
            Function: 打开网络连接
        -------------------------------------------------------------------*/
		private bool openTcp()
		{
			try
			{
				// The constructor connects synchronously and throws on failure, turned into false
				// below; ComPort serves here as the TCP port, but openCom treats it as a serial
				// index.
				this.commClient = new TcpClient(this.ComIp, this.ComPort);
				this.commClient.SendTimeout = 5;

				this.isConnected = true;
				//开启定时器
				this.tmReceive.Enabled = true;
				this.tmSend.Enabled = true;
				this.tmMeasure.Enabled = true;

				//初始化receiveArray
				this.receiveNum = 0;
				this.lastReceiveNum = 0;
				this.lastReceiveTimes = 0;
				this.inReceive = 0;
				if (this.protocol == 0)
				{
					 if (isBalance == 1)
					 {
					     this.protocolProcess = new Protocol101(this.comm, this.commClient, this.receiveArray);
					 }
					 else
					 {
					      this.protocolProcess = new Protocol101F(this.comm, this.commClient, this.receiveArray);
					 }
				}
					
				// Separate from the test above, but 0 matches none of these cases, so the 101
				// object stands.
				if (this.protocol == 1)
					this.protocolProcess = new Protocol104(this.comm, this.commClient, this.receiveArray);
				else if (this.protocol == 2)
					this.protocolProcess = new ProtocolDNP3(this.comm, this.commClient, this.receiveArray);
				else if (this.protocol == 3)
					this.protocolProcess = new ProtocolModbus(this.comm, this.commClient, this.receiveArray);
	
				return true;
			}
			catch(Exception)
			{
				this.commClient = null;
				this.isConnected = false;
				//关闭定时器
				this.tmReceive.Enabled = false;
				this.tmSend.Enabled = false;
				this.tmMeasure.Enabled = false;
				return false;
			}
		}
        
        /*-------------------------------------------------------------------
            Name: openCommu
            Function: 打开通讯
        -------------------------------------------------------------------*/
		public bool openCommu()  //调用之前，请确认端口可以打开。
		{
            // Closing first makes a reopen with new settings start from a closed port, no TCP
            // client and stopped timers.
            closeCommu();
			if (this.comInterface == 0)  
			{   
				return openCom();
			}
			else
			{
				return openTcp();
			}
		}

		/*-------------------------------------------------------------------
			Name: CloseCommu
			Function: 关闭通讯
		-------------------------------------------------------------------*/
		public bool closeCommu()
		{
			try
			{
				// Both links are checked; the timers stop on success and failure alike, false
				// comes only when a close throws, and protocolProcess is kept.
				if (this.comm.IsOpen)
				{
					this.comm.Close();
				}
				
				if (this.commClient != null)
				{
					this.commClient.Close();
					this.commClient = null;
				}

				this.isConnected = false;
				//关闭定时器
				this.tmReceive.Enabled = false;
				this.tmSend.Enabled = false;
				this.tmMeasure.Enabled = false;

				return true;
			}
			catch(Exception)
			{
				this.isConnected = false;
				//关闭定时器
				this.tmReceive.Enabled = false;
				this.tmSend.Enabled = false;
				this.tmMeasure.Enabled = false;

				return false;
			}
		}

	}
}
