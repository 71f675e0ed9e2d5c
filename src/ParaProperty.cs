/*
 * Holds one device parameter: its name in Chinese, English and Russian, a type code, an attribute
 * byte, an allowed range, a unit, a grid row and two values. ParaPropertyStore treats SrcValue as
 * the value last read from the device and NowValue as the value being edited. Only NowValue
 * changes when a user sets a value. The attribute byte goes to CommonUtil to turn stored integers
 * into display text, and the type code picks a localized type label.
 */
using System;
using System.Collections.Generic;

namespace RWK151Tool
{
    class ParaProperty
    {
        private string cnParaName;
        private string enParaName;
        private string ruParaName;

        private byte paraType,byAttrib;

        private int minValue, maxValue,srcValue,nowValue;
        private string unit;
        private byte locx;

        /// <summary>
        /// Stores every argument as given without checks, so a value outside minValue..maxValue is
        /// accepted here; range checks happen only in ParaPropertyStore.setOnePara.
        /// </summary>
        public ParaProperty(string cnParaName, string enParaName, string ruParaName, byte paraType, byte byAttrib,
            int minValue, int maxValue, int srcValue, int nowValue, string unit, byte locx)
        {
            this.cnParaName = cnParaName;
            this.enParaName = enParaName;
            this.ruParaName = ruParaName;

            this.paraType = paraType;
            this.byAttrib = byAttrib;

            this.minValue=minValue;
            this.maxValue=maxValue;
            this.srcValue = srcValue;
            this.nowValue = nowValue;
            

            this.unit=unit;
            this.locx=locx;
        }

        public string CnParaName
        {
            get { return cnParaName; }
            set { cnParaName = value; }
        }

        public string EnParaName
        {
            get { return enParaName; }
            set { enParaName = value; }
        }

        public string RuParaName
        {
            get { return ruParaName; }
            set { ruParaName = value; }
        }

        public byte ParaType
        {
            get { return paraType; }
            set { paraType = value; }
        }

        public byte ByAttrib
        {
            get { return byAttrib; }
            set { byAttrib = value; }
        }

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set {maxValue = value; }
        }

        public int SrcValue
        {
            get { return srcValue; }
            set { srcValue = value; }
        }

        public int NowValue
        {
            get { return nowValue; }
            set { nowValue = value; }
        }

        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public byte Locx
        {
            get { return locx; }
            set { locx = value; }
        }

        /// <summary>
        /// Formats any raw value, not only this parameter's own, with this parameter's attribute
        /// byte. The store uses it the same way for read, edited, minimum and maximum values.
        /// </summary>
        public String getShowValue(int val)
        {
            return CommonUtil.convertToShow(val, byAttrib);
        }

        public String getShowType()
        {
            // Type 1 gives the list label and 2 the integer label. Any other code, including the 3
            // used for factors, deadbands and timeouts, gives the float label. A language that is
            // neither Chinese nor English falls through to the Russian text.
            if (LanguageStore.isChinese())
            {
                return paraType == 1 ? "列表" :(paraType==2?"整型":"浮点");
            }
            else if (LanguageStore.isEnglish())
            {
                return paraType == 1 ? "List" : (paraType == 2 ? "Integer" : "Float");
            }
            else
            {
                return (paraType == 1 ? "список" : (paraType == 2 ? "целое число" : "колебание"));
            }
        }
    }
}
