using System;

namespace CoreSync
{
	public partial class Field : IDisposable
	{
		/// <summary>
		/// ID and type start at 0. Type 0 matches no case in getValue, so a field whose type was
		/// never set reads back as 0u.
		/// </summary>
		private int pvt_iID=0;
		private int pvt_iType=0;
		/// <summary>
		/// getValue switches on the literal codes, not on these fields, so a code changed here no
		/// longer matches it.
		/// </summary>
		public static int BOOL = 11;
		public static int SHORT = 2;
		public static int INT = 3;
		public static int DOUBLE = 5;
		public static int USHORT = 18;
		public static int UINT = 19;
		public static int STRING = 31;
		public static int DATETIME = 64;

		private string pvt_sValue;
		/// <summary>
		/// One slot backs four getters, so reading at another width reinterprets the bits. For
		/// example, setUIntValue(4000000000) stores -294967296, which getIntValue returns and
		/// getUIntValue turns back into 4000000000.
		/// </summary>
		private int pvt_iValue;	// used for short, int, ushort, uint
		private double pvt_dValue;
		private bool pvt_bValue;
		private DateTime pvt_dtValue;

		/// <summary>
		/// Contructs a new field with a value.
		/// </summary>
		/// <param name="oValue"></param>
		public Field(object oValue)
		{
			setValue(oValue);	
		}
		
		public Field()
		{
		}

		public int getID()
		{
			return pvt_iID;
		}

		public void setID(int iID)
		{
			pvt_iID = iID;
		}

		public int getType()
		{
			return pvt_iType;
		}

		public void setType(int iType)
		{
			// Changing the type converts nothing. getValue just starts reading a different slot,
			// which may still hold its default.
			pvt_iType = iType;

		}

		/// <summary>
		/// Returns the value cast to the type of the field.
		/// An unknown type returns 0 as uint.
		/// </summary>
		public Object getValue()
		{   
			switch(pvt_iType)
			{
				case 2: // short
					return (short)pvt_iValue;
				case 3: // int
					return pvt_iValue;
				case 5: //double
					return pvt_dValue;
				case 11:
					return pvt_bValue;
				case 18: // ushort
					return (ushort)pvt_iValue;
				case 19: // uint
					return (uint)pvt_iValue;
				case 31: // String
					return pvt_sValue;
				case 64: // DateTime
					return pvt_dtValue;
				default:
					return 0u;
			}
		}

		/// <summary>
		/// Sets the type that matches the value (short 2, int 3, double 5,
		/// bool 11, ushort 18, uint 19, string 31, DateTime 64) and stores
		/// the value in its slot, so getValue gives it back.
		/// A value of any other type, null among them, changes nothing.
		/// </summary>
		/// <param name="oValue"></param>
		public void setValue(object oValue)
		{
			switch (oValue)
			{
				case short wValue:
					setType(SHORT);
					setShortValue(wValue);
					break;
				case int dwValue:
					setType(INT);
					setIntValue(dwValue);
					break;
				case double dblValue:
					setType(DOUBLE);
					setDoubleValue(dblValue);
					break;
				case bool bValue:
					setType(BOOL);
					setBoolValue(bValue);
					break;
				case ushort wValue:
					setType(USHORT);
					setUShortValue(wValue);
					break;
				case uint uiValue:
					setType(UINT);
					setUIntValue(uiValue);
					break;
				case string sValue:
					setType(STRING);
					setStringValue(sValue);
					break;
				case DateTime dtValue:
					setType(DATETIME);
					setDateValue(dtValue);
					break;
			}
		}

		/// <summary>
		/// This is used when type = 31 (String)
		/// Returns the value of the Field
		/// </summary>
		/// <returns></returns>
		public String getStringValue()
		{
			return pvt_sValue;
		}

		/// <summary>
		/// this function should only be used when type = 31 (String)
		/// Sets the value of the field.
		/// </summary>
		/// <param name="oString"></param>
		public void setStringValue(String oString)
		{
			pvt_sValue = oString; 
		}

		/// <summary>
		/// Should be used when type = 2 (Short)
		/// Returns the value of the field.
		/// </summary>
		/// <returns></returns>
		public short getShortValue()
		{
			// The cast keeps only the low 16 bits, so an int of 70000 reads back as 4464.
			return (short) pvt_iValue;
		}

		/// <summary>
		/// Should be used when type = 2 (Short)
		/// Sets the value of the field.
		/// </summary>
		/// <param name="wValue"></param>
		public void setShortValue(Int16 wValue)
		{
			// Value setters never touch the type, so setType must agree for getValue to return
			// what was stored.
			pvt_iValue = wValue;
		}

		public ushort getUShortValue()
		{
			return (ushort) pvt_iValue;
		}

		public void setUShortValue(UInt16 wValue)
		{
			pvt_iValue = wValue;

		}

		/// <summary>
		/// Should be used when type = 3 (Int)
		/// Returns the value of the field.
		/// </summary>
		/// <returns></returns>
		public int getIntValue()
		{
			return pvt_iValue;
		}

		/// <summary>
		/// Should be used when type = 3 (Int)
		/// Sets the value of the field.
		/// </summary>
		/// <param name="dwValue"></param>
		public void setIntValue(int dwValue)
		{
			pvt_iValue = dwValue;
			
		}

		/// <summary>
		/// Should be used when type = 5 (Double)
		/// Returns the value of the field.
		/// </summary>
		/// <returns></returns>
		public double getDoubleValue()
		{
			return pvt_dValue;
		}

		/// <summary>
		/// Should be used when type = 5 (Double)
		/// Sets the value of the field.
		/// </summary>
		/// <param name="dblValue"></param>
		public void setDoubleValue(double dblValue)
		{
			pvt_dValue = dblValue;
		}

		public uint getUIntValue()
		{
			return (uint) pvt_iValue;
		}

		public void setUIntValue(uint uiValue)
		{
			pvt_iValue = (int)uiValue;
		}

		public bool getBoolValue()
		{
			return pvt_bValue;
		}

		public void setBoolValue(bool bValue)
		{
			pvt_bValue = bValue;

		}

		public DateTime getDateValue()
		{
			return pvt_dtValue;
		}

		public void setDateValue(DateTime dtValue)
		{
			pvt_dtValue = dtValue;
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
		}


	}
}
