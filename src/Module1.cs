using System;
using System.Runtime.InteropServices;

namespace CoreSync
{
	/// <summary>
	/// The RAPI calls that Database makes on the device's databases, the layout
	/// of a property value and RAPI's codes.
	/// </summary>
	public class Module1
	{
		/// <summary>
		/// CeSeekDatabase: go to the record whose OID is the value.
		/// </summary>
		public const UInt32 CEDB_SEEK_CEOID = 1;
		/// <summary>
		/// CeSeekDatabase: go to the value-th record, 0 being the first.
		/// </summary>
		public const UInt32 CEDB_SEEK_BEGINNING = 2;
		/// <summary>
		/// CeReadRecordProps: the device allocates the buffer, freed with CeRapiFreeBuffer.
		/// </summary>
		public const UInt32 CEDB_ALLOWREALLOC = 1;

		/// <summary>
		/// One property of a record: propid holds the property ID in its high word
		/// and the type in its low word, the value follows at offset 8.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 16)]
		public struct CEPROPVAL
		{
			[FieldOffset(0)] public UInt32 propid;
			[FieldOffset(4)] public UInt16 wLenData;
			[FieldOffset(6)] public UInt16 wFlags;
			[FieldOffset(8)] public Int16 iVal;
			[FieldOffset(8)] public UInt16 uiVal;
			[FieldOffset(8)] public Int32 lVal;
			[FieldOffset(8)] public UInt32 ulVal;
			[FieldOffset(8)] public Int32 boolVal;
			[FieldOffset(8)] public double dblVal;
			[FieldOffset(8)] public Int64 filetime;
			[FieldOffset(8)] public IntPtr lpwstr;
		}

		[DllImport("rapi.dll", CharSet = CharSet.Unicode)]
		public static extern unsafe void* CeOpenDatabase(ref UInt32 poid, string lpszName, UInt32 propid, UInt32 dwFlags, IntPtr hwndNotify);

		[DllImport("rapi.dll")]
		public static extern unsafe UInt32 CeSeekDatabase(void* hDatabase, UInt32 dwSeekType, UInt32 dwValue, ref UInt32 lpdwIndex);

		[DllImport("rapi.dll")]
		public static extern unsafe UInt32 CeReadRecordProps(void* hDbase, UInt32 dwFlags, ref UInt16 lpcPropID, UInt32* rgPropID, ref IntPtr lplpBuffer, ref UInt32 lpcbBuffer);

		[DllImport("rapi.dll")]
		public static extern int CeRapiFreeBuffer(IntPtr Buffer);

		[DllImport("rapi.dll")]
		public static extern unsafe UInt32 CeWriteRecordProps(void* hDbase, UInt32 oidRecord, UInt16 cPropID, CEPROPVAL[] rgPropVal);

		[DllImport("rapi.dll")]
		public static extern unsafe int CeDeleteRecord(void* hDatabase, UInt32 oidRecord);

		[DllImport("rapi.dll")]
		public static extern unsafe int CeCloseHandle(void* hObject);
	}
}
