using System;
using System.Collections;

namespace CoreSync
{
	/// <summary>
	/// A record is a combination of fields
	/// which contain the actual data together
	/// with an oid.
	/// </summary>
	public class Record : IDisposable
	{
		/// <summary>
		/// Fields keep insertion order. getField and removeField use that position, not the field
		/// ID.
		/// </summary>
		ArrayList pvt_oFields;
		private int pvt_iOID;

		public Record()
		{
			pvt_oFields = new ArrayList();
		}

		public int getOID()
		{
			return pvt_iOID;
		}

		public void setOID(int iOID)
		{
			pvt_iOID = iOID;
		}

		/// <summary>
		/// Returns the field with the specified index.
		/// To find a field by its ID use getFieldByID.
		/// </summary>
		/// <param name="iField"></param>
		/// <returns></returns>
		public Field getField(int iField)
		{
			// Only the upper bound is checked here. A negative index reaches ArrayList, which
			// throws ArgumentOutOfRangeException instead.
			if (iField < pvt_oFields.Count)
			{
				return (Field)pvt_oFields[iField] ;		
			}
			else
			{
				throw new Exception("Index out of bound in Record::getField(int index)");
			}

		}
		public Field getFieldByID(int iID)
		{
			// This is a linear search. If IDs repeat, the first field added wins, and null comes
			// back when no field has the ID.
			for (int i=0; i<pvt_oFields.Count; i++)
			{
				Field oField = (Field)pvt_oFields[i];
				if (oField.getID() == iID)
				{
					return oField;
				}
			}
			return null;
		}
		/// <summary>
		/// Adds a field to the internal array list
		/// </summary>
		/// <param name="oField"></param>
		public void addField(Field oField)
		{
			pvt_oFields.Add(oField);
		}


		/// <summary>
		/// Removes the field. You can reuse it and add it to
		/// another record
		/// </summary>
		/// <param name="iField"></param>
		public void removeField(int iField)
		{
			if (iField < pvt_oFields.Count)
			{
				// Every later field moves down one index.
				pvt_oFields.RemoveAt(iField);		
			}
			else
			{
				throw new Exception("Index out of bound in Record::removeField(int index)");
			}
		}

		public int getFieldCount()
		{
			return pvt_oFields.Count;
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
