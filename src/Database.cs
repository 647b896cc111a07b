using System;
using System.Runtime.InteropServices;

namespace CoreSync
{
	/// <summary>
	/// Holds the handle, name and OID of a database.
	/// </summary>
	public class Database : IDisposable
	{
		private unsafe void* pvt_hDBHandle;
		private string pvt_sName;
		private UInt32 pvt_iOID;

		/// <summary>
		/// Constructs the database with a handle
		/// and an OID.
		/// </summary>
		/// <param name="hDB"></param>
		/// <param name="oid"></param>
		public unsafe Database(void* hDB, UInt32 oid)
		{
			// The name is not set here and stays null until setName.
			pvt_hDBHandle = hDB;
			pvt_iOID = oid;
		}

		/// <summary>
		/// Opens the device database of the given name and keeps
		/// its handle, OID and name.
		/// </summary>
		/// <param name="sName"></param>
		public unsafe Database(string sName)
		{
			pvt_hDBHandle = Module1.CeOpenDatabase(ref pvt_iOID, sName, 0, 0, IntPtr.Zero);
			pvt_sName = sName;
		}

		/// <summary>
		/// Counts the records by seeking to each index in turn
		/// until the device has none.
		/// </summary>
		public unsafe int getRecordCount()
		{
			UInt32 iIndex = 0;
			int iCount = 0;
			while (Module1.CeSeekDatabase(pvt_hDBHandle, Module1.CEDB_SEEK_BEGINNING, (UInt32)iCount, ref iIndex) != 0)
			{
				iCount++;
			}
			return iCount;
		}

		/// <summary>
		/// Returns the record at the given index, 0 being the first,
		/// or null when there is none.
		/// </summary>
		/// <param name="index"></param>
		public Record getRecord(int index)
		{
			return readRecord(Module1.CEDB_SEEK_BEGINNING, (UInt32)index);
		}

		/// <summary>
		/// Returns the record with the given OID, or null when there is none.
		/// </summary>
		/// <param name="iOID"></param>
		public Record getRecordByOID(int iOID)
		{
			return readRecord(Module1.CEDB_SEEK_CEOID, (UInt32)iOID);
		}

		/// <summary>
		/// Seeks and reads the record into one Field per property:
		/// the ID is the high word of propid, the type its low word.
		/// </summary>
		private unsafe Record readRecord(UInt32 iSeekType, UInt32 iValue)
		{
			UInt32 iIndex = 0;
			UInt16 iProps = 0;
			UInt32 iSize = 0;
			IntPtr pBuffer = IntPtr.Zero;
			if (Module1.CeSeekDatabase(pvt_hDBHandle, iSeekType, iValue, ref iIndex) == 0)
			{
				return null;
			}
			UInt32 iOID = Module1.CeReadRecordProps(pvt_hDBHandle, Module1.CEDB_ALLOWREALLOC, ref iProps, null, ref pBuffer, ref iSize);
			if (iOID == 0)
			{
				return null;
			}

			Record oRecord = new Record();
			oRecord.setOID((int)iOID);
			Module1.CEPROPVAL* pProps = (Module1.CEPROPVAL*)pBuffer.ToPointer();
			for (int i = 0; i < iProps; i++)
			{
				Field oField = new Field();
				oField.setID((int)(pProps[i].propid >> 16));
				oField.setType((int)(pProps[i].propid & 0xFFFF));
				switch (oField.getType())
				{
					case 2: // short
						oField.setShortValue(pProps[i].iVal);
						break;
					case 3: // int
						oField.setIntValue(pProps[i].lVal);
						break;
					case 5: // double
						oField.setDoubleValue(pProps[i].dblVal);
						break;
					case 11: // bool
						oField.setBoolValue(pProps[i].boolVal != 0);
						break;
					case 18: // ushort
						oField.setUShortValue(pProps[i].uiVal);
						break;
					case 19: // uint
						oField.setUIntValue(pProps[i].ulVal);
						break;
					case 31: // String
						oField.setStringValue(Marshal.PtrToStringUni(pProps[i].lpwstr));
						break;
					case 64: // DateTime
						oField.setDateValue(DateTime.FromFileTimeUtc(pProps[i].filetime));
						break;
				}
				oRecord.addField(oField);
			}
			Module1.CeRapiFreeBuffer(pBuffer);
			return oRecord;
		}

		/// <summary>
		/// Writes the record's fields: an OID of 0 adds a new record, any
		/// other sets the fields on that record and keeps its others.
		/// Returns the record's OID, or 0 when the device refuses.
		/// </summary>
		/// <param name="oRecord"></param>
		public unsafe int putRecord(Record oRecord)
		{
			int iCount = oRecord.getFieldCount();
			Module1.CEPROPVAL[] aProps = new Module1.CEPROPVAL[iCount];
			for (int i = 0; i < iCount; i++)
			{
				Field oField = oRecord.getField(i);
				aProps[i].propid = (UInt32)((oField.getID() << 16) | oField.getType());
				switch (oField.getType())
				{
					case 2: // short
						aProps[i].iVal = oField.getShortValue();
						break;
					case 3: // int
						aProps[i].lVal = oField.getIntValue();
						break;
					case 5: // double
						aProps[i].dblVal = oField.getDoubleValue();
						break;
					case 11: // bool
						aProps[i].boolVal = oField.getBoolValue() ? 1 : 0;
						break;
					case 18: // ushort
						aProps[i].uiVal = oField.getUShortValue();
						break;
					case 19: // uint
						aProps[i].ulVal = oField.getUIntValue();
						break;
					case 31: // String
						aProps[i].lpwstr = Marshal.StringToHGlobalUni(oField.getStringValue());
						break;
					case 64: // DateTime
						aProps[i].filetime = oField.getDateValue().ToFileTimeUtc();
						break;
				}
			}
			UInt32 iOID = Module1.CeWriteRecordProps(pvt_hDBHandle, (UInt32)oRecord.getOID(), (UInt16)iCount, aProps);
			for (int i = 0; i < iCount; i++)
			{
				if (oRecord.getField(i).getType() == Field.STRING)
				{
					Marshal.FreeHGlobal(aProps[i].lpwstr);
				}
			}
			return (int)iOID;
		}

		/// <summary>
		/// Deletes the record with the given OID. Returns false
		/// when the device has no such record.
		/// </summary>
		/// <param name="iOID"></param>
		public unsafe bool deleteRecord(int iOID)
		{
			return Module1.CeDeleteRecord(pvt_hDBHandle, (UInt32)iOID) != 0;
		}
		
		public string getName()
		{
			return pvt_sName;
		}

		public void setName(string sName)
		{
			pvt_sName = sName;
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The handle is closed only when Dispose is called explicitly. With no finalizer, a
		/// Database never disposed leaves it open.
		/// </summary>
		protected virtual unsafe void Dispose(bool disposing)
		{
			if (disposing)
			{
				Module1.CeCloseHandle(pvt_hDBHandle);
			}
		}



	}
}
