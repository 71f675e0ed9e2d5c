/*
 * Holds the program's shared static state and turns received telemetry frames into it. initApp
 * creates the communication status object and runs the property and language store initialisers,
 * so commuStatus stays null until it runs. Windows are built lazily, one cached instance per
 * numeric id, and getForm, showForm, isFormVisible and setFormNull all key off the same ids. The
 * frame decoders take a buffer and a protocol code (0 for 101, 1 for 104, 2 for DNP3), hand each
 * point to parseDot or parseMeasure to update the status flags and scaled readings, then ask the
 * view window to redraw on its UI thread if it is visible.
 */
using System;
using System.Windows.Forms;   //窗体的引用

namespace RWK151Tool
{
	/// <summary>
	/// Summary description for ApplicationData.
	/// </summary>
	class ApplicationData
	{
		/// <summary>
		/// Assigned by initApp and null before it, so any use of commuStatus has to come after
		/// initApp.
		/// </summary>
		public static CommunicationStatus commuStatus;    //通讯状态
		

		//所有窗体
		private static Form frmMain = null;
		/// <summary>
		/// Each of these fields caches at most one instance of one window: getForm fills it on
		/// first request and setFormNull clears it so the next request builds a new instance.
		/// </summary>
		private static Form frmInitComm = null;
		private static Form frmAbout = null;
		private static Form frmControl = null;
		private static Form frmControlConfig = null;	
		private static Form frmMeterConfig = null;
		private static Form frmBaseConfig = null;
		private static Form frmSignalConfig = null;
		private static Form frmViewBase = null;
		private static Form frmViewPacket = null;

		//窗体Id
		public const int FRM_MAIN = 1;
		/// <summary>
		/// These ids are the only keys that getForm, showForm, isFormVisible and setFormNull
		/// compare against, and each id maps to exactly one cache field.
		/// </summary>
		public const int FRM_INITCOMM = 2;
		public const int FRM_ABOUT = 3;
		public const int FRM_CONTROL = 4;
		public const int FRM_CONTROLCONFIG = 5;
		public const int FRM_METERCONFIG = 6;
		public const int FRM_BASECONFIG = 7;
		public const int FRM_SIGNALCONFIG = 8;
		public const int FRM_VIEWBASE = 9;
		public const int FRM_VIEWPACKET= 10;

		//窗体类型
		public enum FormType
		{
			/// <summary>
			/// Members reuse the window ids as values, so a member cast to int is an id getForm
			/// accepts; the main, about and control windows have no member.
			/// </summary>
			ConfigForm = FRM_INITCOMM,
			CtrlConfigForm = FRM_CONTROLCONFIG,
			MeterConfigForm = FRM_METERCONFIG,
			BaseSetForm = FRM_BASECONFIG,
			SignalConfigForm = FRM_SIGNALCONFIG,
			BaseViewForm = FRM_VIEWBASE,
			PackDataForm = FRM_VIEWPACKET
		}


		public static byte[] lightArray;   //光字数组
		public static int[] measureArray;  //测量数据数组
		
		/*-------------------------------------------------------------------
			Name: initApp
			Function: 初始化应用数据
		-------------------------------------------------------------------*/
		public static void initApp()
		{

			//通讯状态
			commuStatus = new CommunicationStatus();

			//光字数组
			lightArray = new byte[26];

			//测量数据数组
			measureArray = new int[22];
            
        
			//参数属性结构体初始化
			ParaPropertyStore.initParaList();
			//信号属性初始化
			SignalPropertyStore.initParaList();
			//测量属性初始化
			MeterPropertyStore.initParaList();
			//控制属性初始化
			ControlPropertyStore.initParaList();
			
			//语言初始化
			LanguageStore.initDic();
		}

		/*-------------------------------------------------------------------
			Name: getForm
			Function: 获取窗体
		-------------------------------------------------------------------*/
		public static Form getForm(int frmId)
		{
			// f stays null for an id that no branch matches, so such an id returns null.
			Form f = null;
			if(frmId == FRM_MAIN)
			{
				if (frmMain == null)    //还没有，就create一个新的
				{
					// Built on the first request; later calls return this same object, and after
					// setFormNull clears the field the next call builds a new one.
					frmMain = new FrmMain();	
				}

				f = frmMain;
			}
			else if(frmId == FRM_INITCOMM)
			{
				if (frmInitComm == null)    //还没有，就create一个新的
				{
					frmInitComm = new FrmInitComm();	
				}

				f = frmInitComm;
			}
			else if(frmId == FRM_ABOUT)
			{
				if (frmAbout == null)    //还没有，就create一个新的
				{
					frmAbout.MdiParent = frmMain;	
				}

				f = frmAbout;
			}
			else if (frmId == FRM_CONTROL)
			{
				if (frmControl == null)    //还没有，就create一个新的
				{
					frmControl.MdiParent = frmMain;	
				}

				f = frmControl;
			}
			else if (frmId == FRM_CONTROLCONFIG)
			{
				if (frmControlConfig == null)    //还没有，就create一个新的
				{
					frmControlConfig = new FrmControlConfig();	
				}

				f = frmControlConfig;
			}
			else if (frmId == FRM_METERCONFIG)
			{
				if (frmMeterConfig == null)    //还没有，就create一个新的
				{
					frmMeterConfig = new FrmMeterConfig();	
				}

				f = frmMeterConfig;
			}
			else if (frmId == FRM_BASECONFIG)
			{
				if (frmBaseConfig == null)    //还没有，就create一个新的
				{
					frmBaseConfig = new FrmBaseConfig();	
				}

				f = frmBaseConfig;
			}
			else if (frmId == FRM_SIGNALCONFIG)
			{
				if (frmSignalConfig == null)    //还没有，就create一个新的
				{
					frmSignalConfig = new FrmSignalConfig();	
				}

				f = frmSignalConfig;
			}
			else if (frmId == FRM_VIEWBASE)
			{
				if (frmViewBase == null)    //还没有，就create一个新的
				{
					frmViewBase = new FrmViewBase();	
				}

				f = frmViewBase;
			}
			else if (frmId == FRM_VIEWPACKET)
			{
				if (frmViewPacket == null)    //还没有，就create一个新的
				{
					frmViewPacket = new FrmViewPacket();	
				}

				f = frmViewPacket;
			}

			return f;
		}

		/*-------------------------------------------------------------------
			Name: ShowForm
			Function: 显示窗体
		-------------------------------------------------------------------*/
		public static void showForm(int frmId)
		{
			// Every window except FRM_INITCOMM is shown modelessly and Show returns at once;
			// FRM_INITCOMM is made top-level and opened with ShowDialog, which blocks the caller
			// until it closes.
			if (frmId != FRM_INITCOMM)
				getForm(frmId).Show();
			else
			{
				getForm(frmId).TopLevel = true;
				getForm(frmId).ShowDialog();
			}
		}

		/*-------------------------------------------------------------------
			Name: isFormVisible
			Function: 判断窗体是否可见
		-------------------------------------------------------------------*/
		public static bool isFormVisible(int frmId)
		{
			// ret starts true and only a matching branch whose form is null or hidden clears it,
			// so an id outside the ten constants reports true.
			bool ret = true;

			if(frmId == FRM_MAIN)
			{
				// A null field counts as not visible without building the window, unlike getForm.
				if (frmMain == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmMain.Visible)
						ret = false;
				}			
			}
			else if(frmId == FRM_INITCOMM)
			{
				if (frmInitComm == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmInitComm.Visible)
						ret = false;
				}			
			}
			else if(frmId == FRM_ABOUT)
			{
				if (frmAbout == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmAbout.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_CONTROL)
			{
				if (frmControl == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmControl.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_CONTROLCONFIG)
			{
				if (frmControlConfig == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmControlConfig.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_METERCONFIG)
			{
				if (frmMeterConfig == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmMeterConfig.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_BASECONFIG)
			{
				if (frmBaseConfig == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmBaseConfig.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_SIGNALCONFIG)
			{
				if (frmSignalConfig == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmSignalConfig.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_VIEWBASE)
			{
				if (frmViewBase == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmViewBase.Visible)
						ret = false;
				}			
			}
			else if (frmId == FRM_VIEWPACKET)
			{
				if (frmViewPacket == null)
				{
					ret = false;	
				}
				else
				{
					if (!frmViewPacket.Visible)
						ret = false;
				}			
			}

			return ret;
		}

		/*-------------------------------------------------------------------
			Name: setFormNull
			Function: 置窗体指针为null
		-------------------------------------------------------------------*/
		public static void setFormNull(int frmId)
		{
			// Only the cached reference is dropped; the form is neither closed nor disposed here,
			// and an unknown id changes nothing.
			if (frmId == FRM_MAIN)
				frmMain = null;
			else if (frmId == FRM_INITCOMM)
				frmInitComm = null;
			else if (frmId == FRM_ABOUT)
				frmAbout = null;
			else if (frmId == FRM_CONTROL)
				frmControl = null;
			else if (frmId == FRM_CONTROLCONFIG)
				frmControlConfig = null;
			else if (frmId == FRM_METERCONFIG)
				frmMeterConfig = null;
			else if (frmId == FRM_BASECONFIG)
				frmBaseConfig = null;
			else if (frmId == FRM_SIGNALCONFIG)
				frmSignalConfig = null;
			else if (frmId == FRM_VIEWBASE)
				frmViewBase = null;
			else if (frmId == FRM_VIEWPACKET)
				frmViewPacket = null;

			return;
		}

		public static int decPla = 0;
		public static int decPlv = 0;
		public static int decPlm = 0;
		public static int ratioCT = 1;
		public static int ratioPT = 1;
		public static int deviceId = 0;

		/// <summary>
		/// parseDot writes these four flags, each as 0 or 1.
		/// </summary>
		public static int isClose = 0;  //是否处于松闸状态
		public static int isOpen = 0;  //是否处于合闸状态
		public static int isActive = 0;  //是否处于启动充电状态
		public static int isSpringNotReady = 0;  //是否弹簧未储能状态

		public static float mIa = 0;  //接收到的遥测测量数据，根据数据展现窗口保存遥测，方便对比，供参数配置检验时使用
		public static float mIb = 0;
		public static float mIc = 0;
		public static float mI0 = 0;
		public static float mUab = 0;
		public static float mUbc = 0;
		public static float mU0 = 0;

		public static int isDebug = 1; //调试模式 1：调试  0：正式运行

        /*-------------------------------------------------------------------
            Name: parseDot
            Function: 根据光字序号，解析出来光字状态
        -------------------------------------------------------------------*/
        public static void parseDot(int type, int num, byte data)
        {
            // num indexes SignalPropertyStore.destList; points past the end of that list are
            // ignored and leave the flags unchanged.
            if (num >= SignalPropertyStore.destList.Count) return;

            int iVal = 0, locx;

            // type 1 treats a data byte of 1 as on, any other type treats only 2 as on: type 3
            // with data 2 gives iVal 1, but type 1 with data 2 gives 0.
            if (type == 1)
            {
                if (data == 1)
                    iVal = 1;
                else
                    iVal = 0;
            }
            else
            {
                if (data == 2)
                    iVal = 1;
                else
                    iVal = 0;
            }

            // The entry's Locx picks which flag the point drives; each check returns on a match,
            // and a Locx matching none of the four leaves every flag as it was.
            locx = SignalPropertyStore.destList[num].Locx;

            if (locx == SignalPropertyStore.closeLoc)
            {
                // isOpen is also written here as the opposite of isClose, so whichever of the
                // close and open points is parsed later in a frame decides isOpen.
                isClose = iVal;
                if (iVal == 1)
                    isOpen = 0;
                else
                    isOpen = 1;

                return;
            }

            if (locx == SignalPropertyStore.openLoc)
            {
                isOpen = iVal;
                return;
            }

            if (locx == SignalPropertyStore.springLoc)
            {
                // The spring flag is inverted: an on point clears isSpringNotReady and an off
                // point sets it.
                if (iVal == 1)
                    isSpringNotReady = 0;
                else
                    isSpringNotReady = 1;
                return;
            }

            if (locx == SignalPropertyStore.activeBattLoc)
            {
                isActive = iVal;
                return;
            }

        }

        /*-------------------------------------------------------------------
            Name: setLightArray
            Function: 遥信点号写入数组
        -------------------------------------------------------------------*/
        public static void setLightArray(byte[] commData, int protocolType)
		{

            int tmp, i;
			int startLoc;
			int num, obj;

			if (protocolType == 0)
			{  //101
                // Point bytes start at 12; a two-byte address adds 2 and moves the type and count
                // one byte later, and a two-byte COT adds 1. With both, startLoc is 15, the type
                // comes from commData[7] and the count from commData[8].
                startLoc = 12;
				if (ParaPropertyStore.paraList[ParaPropertyStore.addressLenParaLoc].NowValue == 2)
				{  //+两个字节ADDR
					startLoc += 2;
					obj = commData[7];
					// Masking with 0x7F drops the count byte's top bit, so at most 127 points are
					// read.
					num = commData[8] & 0x7F;
				}
				else
				{
					obj = commData[6];
					num = commData[7] & 0x7F;
                    
				}

				if (ParaPropertyStore.paraList[ParaPropertyStore.cotLenParaLoc].NowValue == 2)
				{  //+1个字节COT
					startLoc ++;
				}

				for(i = 0;i < num;i ++)
				{
					// One byte per point: the i-th byte after startLoc is list entry i.
					parseDot(obj, i, commData[startLoc + i]);
				}
			}
			else if (protocolType == 1)
			{  //104

				// 104 uses a fixed layout: type in byte 6, count in byte 7, point bytes from 15.
				startLoc = 15;
				obj = commData[6];
				num = commData[7] & 0x7F;

				for(i = 0;i < num;i ++)
				{
					parseDot(obj, i, commData[startLoc + i]);
				}				
			}
			else if (protocolType == 2)
			{  //DNP3
                // The count is in byte 10 and point bytes start at 12; the loop runs 0 through num
                // inclusive, so a count of 3 reads commData[12] to commData[15]. Only 0x81 counts
                // as on.
                num = commData[10] & 0x7F;
                for (i = 0; i <= num; i++)
                {
                    if (commData[12 + i] == 0x81)
                        parseDot(1, i, 1);
                    else
                        parseDot(1, i, 0);
                }


			}
			else
			{  //MODBUS
				// Sixteen points come from the bits of bytes 3 and 4, least significant first:
				// point 10 gives tmp 1 and tests bit 2 of commData[4].
				for (i = 0; i < 16; i ++)
				{
					tmp = i / 8;
					
					if ((commData[3 + tmp] & (1 << (i % 8))) != 0)
						parseDot(1, i, 1);
					else
						parseDot(1, i, 0);
				}			
			}

			//更新遥信窗体
			if(isFormVisible(FRM_VIEWBASE))
			{
				// Control.Invoke runs refreshLight on the view window's UI thread and waits for
				// it; nothing is redrawn when that window is missing or hidden.
				getForm(FRM_VIEWBASE).Invoke(new EventHandler(delegate {((FrmViewBase)getForm(FRM_VIEWBASE)).refreshLight();}));
			}

		}

		/*-------------------------------------------------------------------
			Name: setLightByChange
			Function: 光字点号写入数组。
		-------------------------------------------------------------------*/
		public static void setLightByChange(byte[] commData, int protocolType)
		{
            int startLoc, num, i, obj;
			if (protocolType == 0)
			{  //101
                // Change records start at 10 before the same address and COT adjustments as
                // setLightArray.
                startLoc = 10;
				if (ParaPropertyStore.paraList[ParaPropertyStore.addressLenParaLoc].NowValue == 2)
				{
					startLoc += 2;
					obj = commData[7];
					num = commData[8] & 0x7F;
				}
				else
				{
                    obj = commData[6];
                    num = commData[7] & 0x7F;
				}

				if (ParaPropertyStore.paraList[ParaPropertyStore.cotLenParaLoc].NowValue == 2)
				{
					startLoc ++;
				}

				
				for (i = 0;i < num;i ++)
				{
					// Each record is three bytes: the first holds a 1-based point number, minus 1
					// for the list index, and the third is the value; for i = 2 these are
					// startLoc+6 and startLoc+8.
					parseDot(obj, commData[startLoc + 3 * i] - 1, commData[startLoc + 3 * i + 2]);
				}

			}
			else if (protocolType == 1)
			{  //104
				startLoc = 12;
				obj = commData[6];
				num = commData[7] & 0x7F;

				for (i = 0;i < num;i ++)
				{
					// Records are four bytes from byte 12, point number in the first and value in
					// the fourth.
					parseDot(obj, commData[startLoc + 4 * i] - 1, commData[startLoc + 4 * i + 3]);
				}
			}
			else if (protocolType == 2)
			{  //DNP3
                // Records are eight bytes: the index at 9+8i is used as given, without subtracting
                // 1, and the next byte must be 0x81 for on.
                num = commData[8] & 0x7F;
                for (i = 0; i < num; i++)
                {
                    if (commData[10 + 8 * i] == 0x81)
                        parseDot(1, commData[9 + 8 * i], 1);
                    else
                        parseDot(1, commData[9 + 8 * i], 0);
                }

			}

			//更新遥信窗体
			if(isFormVisible(FRM_VIEWBASE))
			{
				// The redraw also happens when no branch matched the protocol code, as for MODBUS,
				// which has no case here, so no point changes.
				getForm(FRM_VIEWBASE).Invoke(new EventHandler(delegate {((FrmViewBase)getForm(FRM_VIEWBASE)).refreshLight();}));
			}

		}

        /*-------------------------------------------------------------------
            Name: parseMeasure
        -------------------------------------------------------------------*/
        public static void parseMeasure(int num, float fVal)
        {
            if (num >= MeterPropertyStore.destList.Count) return;

            // Locx picks the field and the value is scaled as fVal * 100 / parameter: fVal 500
            // with a parameter of 1000 stores 50. Ia, Ib and Ic share convertIParaLoc, Uab and Ubc
            // share convertUParaLoc, I0 and U0 have their own; any other Locx stores nothing.
            int locx = MeterPropertyStore.destList[num].Locx;

            if (locx == 8)
                mIa = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc].NowValue;
            else if (locx == 9)
                mIb = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc].NowValue;
            else if (locx == 10)
                mIc = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertIParaLoc].NowValue;
            else if (locx == 11)
                mI0 = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertI0ParaLoc].NowValue;
            else if (locx == 0)
                mUab = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertUParaLoc].NowValue;
            else if (locx == 1)
                mUbc = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertUParaLoc].NowValue;
            else if (locx == 6)
                mU0 = fVal * 100 / ParaPropertyStore.paraList[ParaPropertyStore.convertU0ParaLoc].NowValue;

        }

        /*-------------------------------------------------------------------
            Name: setMeasureArray
        -------------------------------------------------------------------*/
        public static void setMeasureArray(byte[] commData, int protocolType)
		{
			int startLoc;
			int num, i, objNum;
			float fVal = 0;

			if (protocolType == 0)
			{  //101
				// Header offsets follow setLightArray: base 12, plus 2 for a two-byte address,
				// plus 1 for a two-byte COT.
				startLoc = 12;
				if (ParaPropertyStore.paraList[ParaPropertyStore.addressLenParaLoc].NowValue == 2)
				{  //+两个字节ADDR
					startLoc += 2;
					objNum = commData[7];
					num = commData[8] & 0x7F;
				}
				else
				{
					objNum = commData[6];
					num = commData[7] & 0x7F;
				}

				if (ParaPropertyStore.paraList[ParaPropertyStore.cotLenParaLoc].NowValue == 2)
				{  //+1个字节COT
					startLoc ++;
				}

				for(i = 0;i < num;i ++)
				{
					// The type sets the record stride: 9 and 11 read a two-byte little-endian
					// value every three bytes, 21 every two bytes, 13 a float every five. Bytes
					// 0x10, 0x27 give 16 + 256 * 39 = 10000, unsigned, so 0 to 65535. Other types
					// keep the previous point's fVal, 0 for the first.
					if (objNum == 9 || objNum == 11)
					{
						fVal = commData[startLoc + i * 3] + 256 * commData[startLoc + 1 + i * 3];
						
					}
					else if (objNum == 21)
					{
						fVal = commData[startLoc + i * 2] + 256 * commData[startLoc + 1 + i * 2];
					}
					else if (objNum == 13)
					{  //短浮点数
						fVal = CommonUtil.byteToFloat( commData, startLoc + i * 5);
					}

					parseMeasure(i, fVal);
				}
			}

			else if (protocolType == 1)
			{  //104
				startLoc = 15;
				objNum = commData[6];
				num = commData[7] & 0x7F;

				for(i = 0;i < num;i ++)
				{
					if (objNum == 9 || objNum == 11)
					{
						fVal = commData[startLoc + i * 3] + 256 * commData[startLoc + 1 + i * 3];
						
					}
					else if (objNum == 21)
					{
						fVal = commData[startLoc + i * 2] + 256 * commData[startLoc + 1 + i * 2];
					}
					else if (objNum == 13)
					{  //短浮点数
						fVal = CommonUtil.byteToFloat( commData, startLoc + i * 5);
					}

					parseMeasure(i, fVal);
				}

			}
			else if (protocolType == 2)
			{  //DNP3
                // Four bytes per value from byte 12, count in byte 10, loop through num inclusive.
                // Unchecked int arithmetic wraps the sum, so the bytes read as a signed 32-bit
                // value: FF FF FF FF gives -1.
                num = commData[10] & 0x7F;
                for (i = 0; i <= num; i++)
                {
                    if ((commData[15 + i * 4] & (0x80)) != 0)
                    {
                        fVal = commData[12 + i * 4] + 256 * commData[13 + i * 4] + 65536 * commData[14 + i * 4] + 16777216 * commData[15 + i * 4];
                    }
                    else
                    {
                        fVal = commData[12 + i * 4] + 256 * commData[13 + i * 4] + 65536 * commData[14 + i * 4] + 16777216 * commData[15 + i * 4];
                    }

                    parseMeasure(i, fVal);
                }


			}
			else
			{  //MODBUS
				for (i = 0; i < 16; i ++)
				{
					// Registers are high byte first, at 3+2i and 4+2i: bytes 0x01, 0x2C give 300.
					fVal = commData[4 + i * 2] + 256 * commData[3 + i * 2];

					parseMeasure(i, fVal);
				}
			}
		

			//更新遥测窗体
			if(isFormVisible(FRM_VIEWBASE))
			{
				getForm(FRM_VIEWBASE).Invoke(new EventHandler(delegate {((FrmViewBase)getForm(FRM_VIEWBASE)).refreshMeasure();}));
			}
		}
	}
}
