namespace CoreSync
{
	/// <summary>
	/// An appointment with a display name and a location.
	/// </summary>
	public class Appointment
	{
		public string displayName;
		public string location;
		

		/// <summary>
		/// Initialises an empty Appointment
		/// </summary>
		public Appointment()
		{
			string def = "";
			displayName = def;
			location = def;
		}

		public bool Equals(Appointment ap)
		{
			bool bEquals  = true;

			// String == compares by value and accepts null fields, but a null ap throws
			// NullReferenceException.
			bEquals =  ap.displayName == displayName && bEquals;
			bEquals =  ap.location== location && bEquals;

			return bEquals;
		}
	}
}
