/*
 * Static helpers for fixed-point text, byte dumps, reading a float from a buffer and the MODBUS
 * CRC; modbusCrcOk and modbusCrcMake both rest on modbusCrcCalc and keep the CRC low byte first.
 */
namespace RWK151Tool
{
	/// <summary>
	/// Summary description for CommonUtil.
	/// </summary>
	class CommonUtil
	{
		//根据小数点位置求出字符串
		#region 辅助函数
		//根据小数点位置求出字符串
		/*-------------------------------------------------------------------
			Name: getDotString
		-------------------------------------------------------------------*/
		public static string getDotString(int val, int decPlace)
		{
			// decPlace 1 to 3 divides by 10, 100 or 1000 and prints that many decimals in the
			// current culture, so 1234 with 2 gives 12.34; any other decPlace prints val
			// unchanged.
			string str = "0";

			switch(decPlace)
			{
			case 0:
				str = val.ToString();
				break;

			case 1:
				str = ((float)(((double)val)/10)).ToString("f1");
				break;
				
			case 2:
				str = ((float)(((double)val / 100))).ToString("f2");
				break;

			case 3:
				str = ((float)(((double)val / 1000))).ToString("f3");
				break;
			
			default:
				str = val.ToString();
				break;
			}

			return str;
		}

		/*-------------------------------------------------------------------
			Name: isEmpty
			Function: 判空
		-------------------------------------------------------------------*/
		public static bool isEmpty(object o)
		{
			if (o == null) return true;

			if (o.ToString() == "")
				return true;
			
			return false;	
		}
		#endregion


		//根据小数位计算二进制数对应的十进制值并返回字符串，如：val = 1110对应十进制值14，小数位数为1，则字符串返回1.4
		/*-------------------------------------------------------------------
			Name: convertToShow
		-------------------------------------------------------------------*/
		public static string convertToShow(int val, byte attr)
		{
			int temp = val;
			string vstr = "";

			// Only attr's low four bits count. val 5 with two places builds "5", then "05", then
			// "0.05".
			byte preloc = (byte)(attr & 0x0F);
			for(int i = 0; i < preloc; i ++)
			{
				vstr = (temp % 10).ToString() + vstr;
				temp = (temp - temp % 10) / 10;
			}

			if (preloc != 0) vstr = "." + vstr;
			vstr = temp.ToString() + vstr;

			return vstr;
		}

		//根据小数位计算strIn字符串对应的二进制数并返回。如：字符串strIn = "1.4", 小数位数为1，所以计算出val = 14
		/*-------------------------------------------------------------------
			Name: convertToVal
		-------------------------------------------------------------------*/
		public static int convertToVal(string strIn, byte attr)
		{
			// double.Parse uses the current culture and throws FormatException on non-numeric
			// text; the cast truncates after rounding.
			double val = double.Parse(strIn);
		
			byte preloc = (byte)(attr & 0x0F);
			for(int i = 0; i < preloc; i ++)
				val *= 10;

			//舍去二进制小数的乘法误差，如1.13*100=112.99999999999999
			return (int)System.Math.Round(val, 6);
		}

		//将byteArr字符串转换为每个字符占长度2个字节的十六进制数字符串表示如：{10, 20}转换为1020
		/*-------------------------------------------------------------------
			Name: convertByteToHex
		-------------------------------------------------------------------*/
		public static string convertByteToHex(byte[] byteArr, int len)
		{
			System.Text.StringBuilder ts = new System.Text.StringBuilder();

			// {10, 20} with len 2 gives "0A 14 ", each byte as two uppercase hex digits and a
			// space; len must not exceed the array length.
			for(int i = 0; i < len; i ++)
			{
				ts.Append(byteArr[i].ToString("X2"));
				ts.Append(" ");
			}

			return ts.ToString();
		}

        /*-------------------------------------------------------------------
			Name: byteToFloat
			Function: 浮点变换函数
		-------------------------------------------------------------------*/
		public static unsafe float byteToFloat(byte[] data, int loc) 
		{
			float flValue = 0;
			// All four bytes must lie inside the array: with 20 bytes, loc 16 passes and 17
			// throws. They are copied into the float in the machine's own byte order.
			if (loc < 0 || loc > data.Length - 4)
				throw new System.ArgumentOutOfRangeException("loc");
			fixed (byte* pfData = data)
			{
				void * destObj = &flValue;
				for(byte i=0; i< 4; i++)
					((byte *)destObj)[i] = (pfData+loc)[i];
			}
                
			return flValue;
		}

		/*-------------------------------------------------------------------
			Name: ModbusCrcCalc
			Function: 计算整个数组的ModbusCrc值
		-------------------------------------------------------------------*/
		public static int modbusCrcCalc(byte[] p, int len)
		{
			byte ucCRCHi = 0;
			byte ucCRCLo = 0;
			byte ucTemp = 127;
			byte ucCRCHiPoly = 0x01;
			byte ucCRCLoPoly = 0xA0;

			byte ucTemp2;
			byte ucTemp3;
			int i,j;

			// Standard MODBUS CRC-16: start at 0xFFFF, shift right per bit and XOR 0xA001 when the
			// bit shifted out was 1. ucCRCHi holds the register's low byte, hence the input XOR
			// into it and the carry from ucCRCLo into its top bit.
			ucCRCHi=0xFF;
			ucCRCLo=0xFF;

			for(i=0;i<len;i++)
			{
				ucCRCHi=(byte)((ucCRCHi^p[i])&0xFF);
				for(j=0;j<8;j++)
				{
					ucTemp2 = ucCRCLo;
					ucTemp3 = ucCRCHi;

					ucCRCLo=(byte)((ucCRCLo&0xFF)>>1);
					ucCRCLo&=ucTemp;

					ucCRCHi=(byte)((ucCRCHi&0xFF)>>1);
					ucCRCHi&=ucTemp;
					if((ucTemp2&0x01)==1)  ucCRCHi = (byte)((ucCRCHi|0x80)&0xFF);  //如果低位为1，高位右移后加0x80，否则为0
					if((ucTemp3&0x01)==1)
					{
						ucCRCHi = (byte)((ucCRCHi^ucCRCHiPoly)&0xFF);
						ucCRCLo = (byte)((ucCRCLo^ucCRCLoPoly)&0xFF);
					}
				}
			}

			// ucCRCHi goes into the low byte, so the result is the register value; empty input
			// gives 0xFFFF.
			return CommonUtil.makeWord(ucCRCHi, ucCRCLo);
		}
		
		/*-------------------------------------------------------------------
			Name: modbusCrcOk
			Function: 判断最后两个字节的modbus校验是否正确
		-------------------------------------------------------------------*/
		public static bool modbusCrcOk(byte[] pSrc, int lSize)
		{			
			int wExpCrc;
			int wCalcCrc;

			// lSize counts the covered bytes; the CRC sits at lSize and lSize+1, so the array
			// needs lSize + 2 bytes.
			wExpCrc = CommonUtil.makeWord(pSrc[lSize], pSrc[lSize + 1]);
			wCalcCrc = modbusCrcCalc(pSrc, lSize);

			return (wExpCrc == wCalcCrc);
		}

		/*-------------------------------------------------------------------
			Name: modbusCrcMake
			Function: 将计算出来的modbus校验放到最后两个字节中
		-------------------------------------------------------------------*/
		public static void modbusCrcMake(byte[] pSrc, int lSize)
		{
			int wCrc;
			wCrc = modbusCrcCalc(pSrc, lSize);

			pSrc[lSize] = (byte)(wCrc & 0xFF);
			pSrc[lSize + 1] = (byte)(wCrc >> 8);
		}

		/*-------------------------------------------------------------------
			Name: makeWord
			Function: 将两个字节合并成一个整数
		-------------------------------------------------------------------*/
		public static int makeWord(byte lo, byte hi)
		{
			return (lo & 0xFF) + (hi & 0xFF) * 256;
		}
	}
}
