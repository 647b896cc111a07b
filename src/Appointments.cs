/*
 * Keeps appointments in an ArrayList in insertion order, with index-checked access. It offers the
 * same Pocket PC method set as Contacts, but here those methods return fixed values.
 */
using System;
using System.Collections;

namespace CoreSync
{
	/// <summary>
	/// A list of appointments. The Pocket PC
	/// functions do not transfer anything.
	/// </summary>
	public class Appointments : IDisposable
	{
		private ArrayList pvt_oAppointments;
		public Appointments()
		{
			pvt_oAppointments = new ArrayList();
		}
		public int getCount()
		{
			return pvt_oAppointments.Count;
		}
		public Appointment get(int index)
		{
			// Both bounds are checked, so an index of -1 or of Count throws before the cast.
			if(index >= pvt_oAppointments.Count || index < 0)
			{
				throw new Exception("Index out of bound in Appointments::get(int index)");
			}
			return (Appointment) pvt_oAppointments[index];
		}
		public void add(Appointment ap)
		{
			pvt_oAppointments.Add(ap);
		}
		/// <summary>
		/// ArrayList.Remove matches with Object.Equals, which Appointment does not override, so
		/// only the same instance is removed; an absent item leaves the list unchanged.
		/// </summary>
		public void remove(Appointment ap)
		{
			pvt_oAppointments.Remove(ap);
		}
	
		public void remove(int index)
		{
			// Only the upper bound is checked here; a negative index reaches ArrayList.RemoveAt,
			// which throws its own ArgumentOutOfRangeException.
			if (index < pvt_oAppointments.Count)
			{
				pvt_oAppointments.RemoveAt(index);
			}
			else
			{
				throw new Exception("Index out of bound in Appointments::remove(int index)");
			}
		}
		public int getCountFromPocketPC()
		{
			return 0;
		}
		public Appointment getFromPocketPC(int OID)
		{   				
			return new Appointment();
		}
		public int putOnPocketPC(Appointment oAppointment, bool bAdd)
		{
			return 0;
		}
		
		public bool removeFromPocketPC(int OID)
		{
			return false;
		}
		public bool removeFromPocketPC(Appointment oAppointment)
		{
			return false;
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
