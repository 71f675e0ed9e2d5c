/*
 * Holds one item's Chinese, English and Russian names and turns each into a label by appending a
 * colon.
 */
namespace RWK151Tool
{
	/// <summary>
	/// Summary description for CnEnName.
	/// </summary>
	class CnEnName
	{
		private string cnName;
		private string enName;
		private string ruName;

		public CnEnName(string cnName, string enName, string ruName)
		{
			this.cnName = cnName;
			this.enName = enName;
			this.ruName = ruName;
		}

		public string CnName
		{
			get {return this.cnName;}
			set {this.cnName = value;}
		}

		public string EnName
		{
			get {return this.enName;}
			set {this.enName = value;}
		}

		public string RuName
		{
			get {return this.ruName;}
			set {this.ruName = value;}
		}

		public string getCnLabel()
		{
			// The Chinese label gets a full-width colon; the English and Russian labels get an
			// ASCII one.
			return cnName + "：";
		}

		public string getEnLabel()
		{
			return enName + ":";
		}

		public string getRuLabel()
		{
			return ruName + ":";
		}
	}
}
