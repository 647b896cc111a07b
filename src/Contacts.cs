using System;
using System.Collections;
using System.Xml.Serialization;

namespace CoreSync
{
	/// <summary>
	/// A list of contacts which can be read from
	/// and written to the Pocket PC.
	/// </summary>
	[XmlRootAttribute("contacts")]
	public class Contacts : IDisposable
	{
		[XmlElement("item", typeof(Contact))]
		public ArrayList pvt_oContacts;	
		public Contacts()
		{
			pvt_oContacts = new ArrayList();
		}
		public int getCount()
		{
			return pvt_oContacts.Count;
		}
		public Contact get(int index)
		{
			if(index >= pvt_oContacts.Count || index < 0)
			{
				throw new Exception("Index out of bound in Contacts::get(int index)"); 	
			}
			return (Contact) pvt_oContacts[index];
		}
		public void add(Contact oContact)
		{
			pvt_oContacts.Add(oContact);
		}
		/// <summary>
		/// ArrayList.Remove uses object.Equals, which Contact does not override, so only this exact
		/// instance is removed and a content-equal copy stays. Nothing happens if it is absent.
		/// </summary>
		public void remove(Contact oContact)
		{
			pvt_oContacts.Remove(oContact);
		}


		public void remove(int index)
		{
			// A negative index passes this check, and ArrayList then throws
			// ArgumentOutOfRangeException.
			if (index < pvt_oContacts.Count)
			{
				pvt_oContacts.RemoveAt(index);		
			}
			else
			{
				throw new Exception("Index out of bound in Contacts::remove(int index)");
			}
		}
		public int getCountFromPocketPC()
		{
			return ObjectStore.getContactsCount();
		}

		public Contact getFromPocketPC(int OID)
		{   				
			return ObjectStore.getContact(OID);
		}

		public int putOnPocketPC(Contact oContact, bool bAdd)
		{
			// Adding forces OID 0 so the store creates a record, and the caller's contact is
			// changed even if the store fails.
			if (bAdd == true) 
			{
				oContact.OID = 0; // zero OID means add
			}
			else if (oContact.OID==0)
			{
				return 0; // overwrite means OID != 0
			}
			int oid = ObjectStore.putContact(oContact);
			// The contact keeps its previous OID unless the store returned a non-zero one.
			if (oid != 0)
				oContact.OID = oid;

			return oid;
		}
		
		public bool removeFromPocketPC(int OID)
		{
			return ObjectStore.removeContact(OID);
		}

		/// <summary>
		/// Removes a Contact from the Pocket PC - equals to  removeFromPocketPC(int OID)
		/// </summary>
		/// <param name="oContact"></param>
		/// <returns></returns>
		public bool removeFromPocketPC(Contact oContact)
		{
			return ObjectStore.removeContact(oContact.OID);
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
