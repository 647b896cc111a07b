using System;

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
		protected virtual unsafe void Dispose(bool e)
		{
			if (e)
			{
				Module1.CeCloseHandle(pvt_hDBHandle);
			}
		}



	}
}
