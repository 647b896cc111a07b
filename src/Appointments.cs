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
		}
		/// <summary>
		/// This always returns 0, whatever add was given, so loops bounded by getCount never run.
		/// </summary>
		public int getCount()
		{
			return 0;
		}
		/// <summary>
		/// Any index, even a negative one, yields a new empty Appointment.
		/// </summary>
		public Appointment get(int index)
		{
			return new Appointment();
		}
		public void add(Appointment ap)
		{
		}
		public void remove(Appointment ap)
		{
		}
	
		public void remove(int index)
		{
		}
		public int getCountFromPocketPC()
		{
			return 0;
		}
		public Appointment getFromPocketPC(int OID)
		{   				
			return new Appointment();
		}
		public int putOnPocketPC(Appointment oContact, bool bAdd)
		{
			return 0;
		}
		
		public bool removeFromPocketPC(int OID)
		{
			return false;
		}
		public bool removeFromPocketPC(Appointment oContact)
		{
			return false;
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool e)
		{
		}

	}
}
