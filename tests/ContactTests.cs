/*
 * Tests of the contact model that need no device. They cover field-by-field equality, Import,
 * MergeWith, XML serialization of one contact and of a list, the MD5 and SHA1 hashes, and the
 * index and identity rules of the Contacts and Appointments lists. Most tests compare against
 * fresh calls to filled(), so every call must build an equal contact. DeviceTests reuses filled()
 * too.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Xunit;

namespace CoreSync.Tests
{
	public class ContactTests
	{
		/// <summary>
		/// A contact whose every string but action holds its own field's name, with all three dates set.
		/// </summary>
		internal static Contact filled()
		{
			Contact oContact = new Contact();
			foreach (FieldInfo oField in typeof(Contact).GetFields())
			{
				// Each string field gets its own name as its value, so no two string fields share
				// a value and a value copied into the wrong field breaks equality; action keeps
				// whatever the constructor gives it.
				if (oField.FieldType == typeof(string) && oField.Name != "action")
					oField.SetValue(oContact, oField.Name);
			}
			// The dates are set to non-default values so tests can tell them from unset ones,
			// which are DateTime's default of zero ticks.
			oContact.birthDate = new DateTime(1980, 5, 17);
			oContact.anniversary = new DateTime(2004, 6, 1);
			oContact.timeStamp = new DateTime(2026, 12, 13, 10, 30, 0);
			return oContact;
		}

		[Fact]
		public void EqualsComparesEveryFieldButOIDAndAction()
		{
			Contact oOther = filled();
			// OID and action differ from a fresh filled() yet Equals still holds, so neither is
			// compared.
			oOther.OID = 7;
			oOther.action = "2";
			Assert.True(filled().Equals(oOther));
			foreach (FieldInfo oField in typeof(Contact).GetFields())
			{
				if (oField.Name == "OID" || oField.Name == "action")
					continue;
				Contact oChanged = filled();
				// Each remaining field is changed on its own and must break equality, with the
				// field name as the failure message; this assumes every public field other than
				// OID is a string or a DateTime, since SetValue throws for any other type.
				oField.SetValue(oChanged, oField.FieldType == typeof(string) ? (object)"changed" : new DateTime(1999, 1, 1));
				Assert.False(filled().Equals(oChanged), oField.Name);
			}
		}

		[Fact]
		public void ImportKeepsOIDAndActionAndRebuildsFullName()
		{
			Contact oContact = new Contact();
			oContact.OID = 3;
			oContact.action = "1";
			Contact oSource = filled();
			oSource.OID = 9;
			oSource.action = "2";
			// Import takes the source's fields but keeps the target's own OID and action; fullName
			// is rebuilt from lastName and firstName rather than copied.
			oContact.Import(oSource);
			Assert.Equal(3, oContact.OID);
			Assert.Equal("1", oContact.action);
			Assert.Equal("lastName, firstName", oContact.fullName);
			// Aligning fullName first lets Equals confirm that every other field was copied.
			oSource.fullName = oContact.fullName;
			Assert.True(oContact.Equals(oSource));
		}

		[Fact]
		public void MergeWithFillsOnlyEmptyStringsAndUnsetDates()
		{
			Contact oContact = new Contact();
			oContact.email = "kept@example.org";
			// Null rather than empty: the merge fills empty strings, and a null one stays null.
			oContact.spouse = null;
			oContact.birthDate = new DateTime(1970, 1, 2);
			Contact oOther = filled();
			oContact.MergeWith(oOther);
			Assert.Equal("kept@example.org", oContact.email);
			Assert.Equal("homeCity", oContact.homeCity);
			Assert.Null(oContact.spouse);
			Assert.Equal("lastName, firstName", oContact.fullName);
			// The set birthDate is kept while the unset anniversary is taken; timeStamp and
			// hashValue stay unset and empty although the source has values, so these two are
			// never merged.
			Assert.Equal(new DateTime(1970, 1, 2), oContact.birthDate);
			Assert.Equal(oOther.anniversary, oContact.anniversary);
			Assert.Equal(0, oContact.timeStamp.Ticks);
			Assert.Equal("", oContact.hashValue);
		}

		[Fact]
		public void ContactWrittenAndReadBackWithXmlSerializer()
		{
			Contact oContact = filled();
			oContact.OID = 5;
			XmlSerializer oSerializer = new XmlSerializer(typeof(Contact));
			StringWriter oText = new StringWriter();
			oSerializer.Serialize(oText, oContact);
			Contact oRead = (Contact)oSerializer.Deserialize(new StringReader(oText.ToString()));
			Assert.True(oRead.Equals(oContact));
			// OID is checked on its own because Equals ignores it; this shows OID is serialized as
			// well.
			Assert.Equal(5, oRead.OID);
		}

		[Fact]
		public void ContactsWrittenWithOneItemPerContactAndReadBack()
		{
			Contacts oContacts = new Contacts();
			Contact oSecond = new Contact();
			oSecond.firstName = "Ann";
			oContacts.add(filled());
			oContacts.add(oSecond);
			XmlSerializer oSerializer = new XmlSerializer(typeof(Contacts));
			StringWriter oText = new StringWriter();
			oSerializer.Serialize(oText, oContacts);
			Assert.Contains("<contacts", oText.ToString());
			// The list is written under a contacts element with one item element per contact, so
			// two contacts give two matches.
			Assert.Equal(2, Regex.Matches(oText.ToString(), "<item>").Count);
			Contacts oRead = (Contacts)oSerializer.Deserialize(new StringReader(oText.ToString()));
			Assert.Equal(2, oRead.getCount());
			// Order is kept, and the mostly empty second contact comes back equal, so unset fields
			// survive the round trip.
			Assert.True(oRead.get(0).Equals(filled()));
			Assert.True(oRead.get(1).Equals(oSecond));
		}

		[Fact]
		public void HashesAreUpperHexOfTheFieldsButCustomIDHashValueTimeStampAndOID()
		{
			// A new contact's text is its two unset dates' ticks, "00", taken as UTF-16.
			Assert.Equal("7CEE495091E11FF9560D3D0165133322", Utils.GetMD5(new Contact()));
			Assert.Equal("E5C37D372367C69DCD30FE688631A1B0CE49EA73", Utils.GetSHA1(new Contact()));
			string sMD5 = Utils.GetMD5(filled());
			string sSHA1 = Utils.GetSHA1(filled());
			// Upper-case hex with 32 digits for MD5's 16 bytes and 40 for SHA1's 20.
			Assert.Matches("^[0-9A-F]{32}$", sMD5);
			Assert.Matches("^[0-9A-F]{40}$", sSHA1);
			Contact oSame = filled();
			oSame.customID = "other";
			oSame.hashValue = sMD5;
			oSame.timeStamp = DateTime.Now;
			oSame.OID = 12;
			// customID, hashValue, timeStamp and OID were all changed and both hashes stayed the
			// same, so these four are left out of the hashed text; storing the hash in hashValue
			// therefore doesn't change it.
			Assert.Equal(sMD5, Utils.GetMD5(oSame));
			Assert.Equal(sSHA1, Utils.GetSHA1(oSame));
			oSame.email = "changed";
			Assert.NotEqual(sMD5, Utils.GetMD5(oSame));
			Assert.NotEqual(sSHA1, Utils.GetSHA1(oSame));
		}

		[Fact]
		public void ContactsListChecksBoundsAndRemovesOnlyTheSameInstance()
		{
			Contacts oContacts = new Contacts();
			Contact oContact = filled();
			oContacts.add(oContact);
			// An equal but distinct instance is not removed, so removal goes by reference, not by
			// Equals.
			oContacts.remove(filled());
			Assert.Equal(1, oContacts.getCount());
			// Out-of-range indexes throw a plain Exception; Assert.Throws wants the exact type, so
			// a derived exception would fail these checks.
			Assert.Throws<Exception>(() => oContacts.get(1));
			Assert.Throws<Exception>(() => oContacts.get(-1));
			Assert.Throws<Exception>(() => oContacts.remove(1));
			oContacts.remove(oContact);
			Assert.Equal(0, oContacts.getCount());
		}

		[Fact]
		public void AppointmentsHoldWhatIsAdded()
		{
			Appointments oList = new Appointments();
			Appointment oFirst = new Appointment();
			Appointment oSecond = new Appointment();
			Appointment oThird = new Appointment();
			oList.add(oFirst);
			oList.add(oSecond);
			oList.add(oThird);
			Assert.Equal(3, oList.getCount());
			Assert.Same(oSecond, oList.get(1));
			oList.remove(0);
			// After index 0 and oThird are removed, oSecond is left alone at index 0, so later
			// items shift down.
			oList.remove(oThird);
			Assert.Equal(1, oList.getCount());
			Assert.Same(oSecond, oList.get(0));
			Assert.Throws<Exception>(() => oList.get(1));
			Assert.Throws<Exception>(() => oList.get(-1));
			Assert.Throws<Exception>(() => oList.remove(1));
		}

		[Fact]
		public void AppointmentEqualsComparesNameAndLocation()
		{
			Appointment oAppointment = new Appointment();
			Appointment oOther = new Appointment();
			Assert.True(oAppointment.Equals(oOther));
			oOther.displayName = "Dentist";
			// Changing displayName alone, or location alone, is enough to make two new
			// appointments unequal.
			Assert.False(oAppointment.Equals(oOther));
			oOther = new Appointment();
			oOther.location = "Office";
			Assert.False(oAppointment.Equals(oOther));
		}
	}
}
