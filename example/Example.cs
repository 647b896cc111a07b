/*
 * Walks one contact through the device: putOnPocketPC writes it and returns its OID,
 * getFromPocketPC reads it back by that OID, the copy is compared and hashed, and
 * removeFromPocketPC deletes it, with the device's contact count printed after adding and after
 * removal.
 */
using System;

namespace CoreSync
{
	/// <summary>
	/// The README's example: a contact to the device and back, its hashes, and its removal.
	/// </summary>
	public class Example
	{
		static void Main()
		{
			Contacts oContacts = new Contacts();
			Contact oContact = new Contact();
			oContact.firstName = "Ann";
			oContact.lastName = "Smith";
			oContact.fullName = "Smith, Ann";
			oContact.email = "ann@example.org";
			oContact.birthDate = new DateTime(1980, 5, 17);

			// Passing true adds a new record; the returned OID is the key for reading it back.
			int iOID = oContacts.putOnPocketPC(oContact, true);
			Console.WriteLine("Put contact " + iOID + "; the device holds " + oContacts.getCountFromPocketPC());

			Contact oRead = oContacts.getFromPocketPC(iOID);
			Console.WriteLine("Read back " + oRead.fullName + ", equal: " + oRead.Equals(oContact));
			Console.WriteLine("MD5  " + Utils.GetMD5(oRead));
			Console.WriteLine("SHA1 " + Utils.GetSHA1(oRead));

			oContacts.removeFromPocketPC(oRead);
			Console.WriteLine("Removed; the device holds " + oContacts.getCountFromPocketPC());
		}
	}
}
