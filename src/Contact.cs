/*
 * Holds one contact's text fields, dates and device OID, and serializes to XML as a contact
 * element. It offers three whole-record operations: a field-by-field comparison, an overwrite from
 * another contact, and a fill-in of only the empty fields. The constructor sets every string to ""
 * and action to "0", and both Equals and MergeWith rely on that. Equals calls Equals on this
 * object's strings, so a null field throws, while MergeWith treats "" as missing. Import and
 * MergeWith both build fullName from the source's last and first names instead of copying it.
 */
using System;
using System.Xml.Serialization;
namespace CoreSync
{
	/// <summary>
	/// A contact that can be serialized to XML.
	/// </summary>
	[XmlRootAttribute("contact")]
	public class Contact
	{
		/// <summary>
		/// Has no XmlElement attribute, so XmlSerializer writes it under its field name.
		/// Contacts.putOnPocketPC reads 0 as a new record and stores the OID the device returns
		/// here after a write.
		/// </summary>
		public int OID;

		/// <summary>
		/// The constructor sets this to "0". Equals, Import and MergeWith all skip it, so it stays
		/// with this object.
		/// </summary>
		[XmlElement("action")]
		public string action;

		[XmlElement("assistant")]
		public string assistant;

		[XmlElement("assistantTel")]
		public string assistantTel;

		[XmlElement("carTel")]
		public string carTel;

		[XmlElement("children")]
		public string children;

		[XmlElement("email")]
		public string email;

		[XmlElement("email2")]
		public string email2;

		[XmlElement("email3")]
		public string email3;

		[XmlElement("homeFax")]
		public string homeFax;

		[XmlElement("homeTel")]
		public string homeTel;

		[XmlElement("homeTel2")]
		public string homeTel2;

		[XmlElement("mobileTel")]
		public string mobileTel;

		[XmlElement("beeper")]
		public string beeper;

		[XmlElement("radioTel")]
		public string radioTel;

		[XmlElement("spouse")]
		public string spouse;

		[XmlElement("webpage")]
		public string webpage;

		[XmlElement("officeFax")]
		public string officeFax;

		[XmlElement("officeTel")]
		public string officeTel;

		[XmlElement("officeTel2")]
		public string officeTel2;

		[XmlElement("fullName")]
		public string fullName;

		[XmlElement("society")]
		public string society;

		[XmlElement("unit")]
		public string unit;

		[XmlElement("firstName")]
		public string firstName;

		[XmlElement("lastName")]
		public string lastName;

		[XmlElement("middleName")]
		public string middleName;

		[XmlElement("title")]
		public string title;

		[XmlElement("officeLocation")]
		public string officeLocation;

		[XmlElement("suffix")]
		public string suffix;

		[XmlElement("job")]
		public string job;

		[XmlElement("homeStreet")]
		public string homeStreet;

		[XmlElement("homeCity")]
		public string homeCity;

		[XmlElement("homeProvince")]
		public string homeProvince;

		[XmlElement("homeZipcode")]
		public string homeZipcode;

		[XmlElement("homeCountry")]
		public string homeCountry;

		[XmlElement("officeStreet")]
		public string officeStreet;

		[XmlElement("officeCity")]
		public string officeCity;

		[XmlElement("officeProvince")]
		public string officeProvince;

		[XmlElement("officeZipcode")]
		public string officeZipcode;

		[XmlElement("officeCountry")]
		public string officeCountry;

		[XmlElement("otherStreet")]
		public string otherStreet;

		[XmlElement("otherCity")]
		public string otherCity;

		[XmlElement("otherProvince")]
		public string otherProvince;

		[XmlElement("otherZipcode")]
		public string otherZipcode;

		[XmlElement("otherCountry")]
		public string otherCountry;

		/// <summary>
		/// The constructor does not set this date, so it stays at default(DateTime), whose Ticks is
		/// 0; MergeWith reads Ticks 0 as unset.
		/// </summary>
		[XmlElement("birthDate")]
		public DateTime birthDate;

		[XmlElement("anniversary")]
		public DateTime anniversary;

		/// <summary>
		/// Compared by Equals, copied by Import and filled by MergeWith when empty.
		/// </summary>
		[XmlElement("customID")]
		public string customID;

		/// <summary>
		/// Equals compares it and Import copies it, but MergeWith never fills it, so an empty
		/// hashValue stays empty after a merge.
		/// </summary>
		[XmlElement("hashValue")]
		public string hashValue;

		/// <summary>
		/// Like hashValue, this is compared and imported but not merged; it stays at
		/// default(DateTime) until Import or deserialization sets it.
		/// </summary>
		[XmlElement("timeStamp")]
		public DateTime timeStamp;
	

		public Contact()
		{
			OID = 0;

			action = "0";
			// One shared empty string keeps every text field non-null after construction; strings
			// are immutable, so sharing the reference ties no fields together.
			string def = "";
			assistant = def;
			assistantTel = def;
			carTel = def;
			children = def;
			email = def;
			email2 = def;
			email3 = def;
			homeFax = def;
			homeTel = def;
			homeTel2 = def;
			mobileTel = def;
			beeper = def;
			radioTel = def;
			spouse = def;
			webpage = def;
			officeFax = def;
			officeTel = def;
			officeTel2 = def;
			fullName = def;
			society = def;
			unit = def;
			firstName = def;
			lastName = def;
			middleName = def;
			title = def;
			officeLocation = def;
			suffix = def;
			job = def;
			homeStreet = def;
			homeCity = def;
			homeProvince = def;
			homeZipcode = def;
			homeCountry = def;
			officeStreet = def;
			officeCity = def;
			officeProvince = def;
			officeZipcode = def;
			officeCountry = def;
			otherStreet = def;
			otherCity = def;
			otherProvince = def;
			otherZipcode = def;
			otherCountry = def;
			customID = def;
			hashValue = def;

		}

		/// <summary>
		/// Compares all attributes except OID and action
		/// with those of the given contact.
		/// </summary>
		/// <param name="ct"></param>
		/// <returns></returns>
		public bool Equals(Contact ct)
		{
			// Starts true and ANDs in each result with the comparison on the left, so every line
			// runs even after a mismatch. As a result, a null field on this object throws wherever
			// it appears in the list. This is an overload taking Contact, not an override of
			// Object.Equals, so ArrayList.Remove in Contacts still matches by reference.
			bool bEquals  = true;
         		// string.Equals is ordinal and case-sensitive: "abc" and "ABC" differ, and a null
         		// field on ct gives false instead of throwing.
         		bEquals =  assistant.Equals(ct.assistant) && bEquals;
			bEquals =  assistantTel.Equals(ct.assistantTel) && bEquals;
			bEquals =  carTel.Equals(   ct.carTel) && bEquals;
			bEquals =  children.Equals(     ct.children) && bEquals;
			bEquals =  email.Equals(		ct.email) && bEquals;
			bEquals =  email2.Equals(       ct.email2) && bEquals;
			bEquals =  email3.Equals(       ct.email3) && bEquals;
			bEquals =  homeFax.Equals(       ct.homeFax) && bEquals;
			bEquals =  homeTel.Equals(       ct.homeTel) && bEquals;
			bEquals =  homeTel2.Equals(      ct.homeTel2) && bEquals;
			bEquals =  mobileTel.Equals(     ct.mobileTel) && bEquals;
			bEquals =  beeper.Equals(      ct.beeper) && bEquals;
			bEquals =  radioTel.Equals(      ct.radioTel) && bEquals;
			bEquals =  spouse.Equals(        ct.spouse) && bEquals;
			bEquals =  webpage.Equals(       ct.webpage) && bEquals;
			bEquals =  officeFax.Equals(      ct.officeFax) && bEquals;
			bEquals =  officeTel.Equals(      ct.officeTel) && bEquals;
			bEquals =  officeTel2.Equals(     ct.officeTel2) && bEquals;
			bEquals =  fullName.Equals(       ct.fullName) && bEquals;
			bEquals =  society.Equals(        ct.society) && bEquals;
			bEquals =  unit.Equals(           ct.unit) && bEquals;
			bEquals =  firstName.Equals(    ct.firstName) && bEquals;
			bEquals =  lastName.Equals(     ct.lastName) && bEquals;
			bEquals =  middleName.Equals(    ct.middleName) && bEquals;
			bEquals =  title.Equals(       ct.title) && bEquals;
			bEquals =  officeLocation.Equals(     ct.officeLocation) && bEquals;
			bEquals =  suffix.Equals(     ct.suffix) && bEquals;
			bEquals =  job.Equals(        ct.job) && bEquals;
			bEquals =  homeStreet.Equals(    ct.homeStreet) && bEquals;
			bEquals =  homeCity.Equals(     ct.homeCity) && bEquals;
			bEquals =  homeProvince.Equals(  ct.homeProvince) && bEquals;
			bEquals =  homeZipcode.Equals(   ct.homeZipcode) && bEquals;
			bEquals =  homeCountry.Equals(    ct.homeCountry) && bEquals;
			bEquals =  officeStreet.Equals(   ct.officeStreet) && bEquals;
			bEquals =  officeCity.Equals(    ct.officeCity) && bEquals;
			bEquals =  officeProvince.Equals(ct.officeProvince) && bEquals;
			bEquals =  officeZipcode.Equals(  ct.officeZipcode) && bEquals;
			bEquals =  officeCountry.Equals(   ct.officeCountry) && bEquals;
			bEquals =  otherStreet.Equals(    ct.otherStreet) && bEquals;
			bEquals =  otherCity.Equals(     ct.otherCity) && bEquals;
			bEquals =  otherProvince.Equals(  ct.otherProvince) && bEquals;
			bEquals =  otherZipcode.Equals(    ct.otherZipcode) && bEquals;
			bEquals =  otherCountry.Equals(   ct.otherCountry) && bEquals;
			bEquals =  customID.Equals(      ct.customID) && bEquals;
			// DateTime.Equals compares ticks only, so two dates with the same clock value but a
			// different Kind count as equal.
			bEquals =  birthDate.Equals(     ct.birthDate) && bEquals;
			bEquals =  anniversary.Equals(   ct.anniversary) && bEquals;
			bEquals =  timeStamp.Equals(     ct.timeStamp) && bEquals;
			bEquals =  hashValue.Equals(     ct.hashValue) && bEquals;
			return bEquals;
		}


		/// <summary>
		/// Overwrite the object with the given argument.
		/// </summary>
		public void Import(Contact ct)
		{ 
			    // Copies every field except OID and action, so this object keeps its device
			    // identity while taking all of its data from ct. A null ct throws on this first
			    // line, before anything is changed.
			    assistant = ct.assistant;
			    assistantTel = ct.assistantTel;
			    carTel = ct.carTel;
			    children = ct.children;
			    email = ct.email;
			    email2 = ct.email2;
			    email3 = ct.email3;
			    homeFax = ct.homeFax;
			    homeTel = ct.homeTel;
			    homeTel2 = ct.homeTel2;
			    mobileTel = ct.mobileTel;
			    beeper = ct.beeper;
			    radioTel = ct.radioTel;
			    spouse = ct.spouse;
			    webpage = ct.webpage;
			    officeFax = ct.officeFax;
			    officeTel = ct.officeTel;
			    officeTel2 = ct.officeTel2;
				 // ct's own fullName is ignored and the name is rebuilt as lastName, comma, space,
				 // firstName: lastName "X" and firstName "Y" give "X, Y", and two empty names give
				 // ", ".
				 fullName = ct.lastName + ", " + ct.firstName;
			    society = ct.society;
			    unit = ct.unit;
			    firstName = ct.firstName;
			    lastName = ct.lastName;
			    middleName = ct.middleName;
			    title = ct.title;
			    officeLocation = ct.officeLocation;
			    suffix = ct.suffix;
			    job = ct.job;
			    homeStreet = ct.homeStreet;
			    homeCity = ct.homeCity;
			    homeProvince = ct.homeProvince;
			    homeZipcode = ct.homeZipcode;
			    homeCountry = ct.homeCountry;
			    officeStreet = ct.officeStreet;
			    officeCity = ct.officeCity;
			    officeProvince = ct.officeProvince;
			    officeZipcode = ct.officeZipcode;
			    officeCountry = ct.officeCountry;
			    otherStreet = ct.otherStreet;
			    otherCity = ct.otherCity;
			    otherProvince = ct.otherProvince;
			    otherZipcode = ct.otherZipcode;
			    otherCountry = ct.otherCountry;
			    customID = ct.customID;
			    // Dates are copied as whole values, including timeStamp, so a later Equals against
			    // ct also matches on the dates.
			    birthDate = ct.birthDate; 
			    anniversary = ct.anniversary;  
			    timeStamp = ct.timeStamp;
			    hashValue = ct.hashValue;    		
		}

		/// <summary>
		/// Merges the contact with the given Contact.
		/// All empty strings are filled with the contents of the
		/// given contact
		/// </summary>
		/// <param name="ct"></param>
		public void MergeWith(Contact ct)
		{ 
			// Fills only fields that equal ""; a non-empty field is never replaced, so this
			// object's data wins over ct's. A null field is not equal to "" and stays null.
			if (assistant == ""){
                    assistant = ct.assistant;}
			if (assistantTel == ""){
                    assistantTel = ct.assistantTel;}
			if (carTel == ""){
                    carTel = ct.carTel;}
			if (children == ""){
                    children = ct.children;}
			if (email == ""){
                    email = ct.email;}
			if (email2 == ""){
                    email2 = ct.email2;}
			if (email3 == ""){
                    email3 = ct.email3;}
			if (homeFax == ""){
                    homeFax = ct.homeFax;}
			if (homeTel == ""){
                    homeTel = ct.homeTel;}
			if (homeTel2 == ""){
                    homeTel2 = ct.homeTel2;}
			if (mobileTel == ""){
                    mobileTel = ct.mobileTel;}
			if (beeper == ""){
                    beeper = ct.beeper;}
			if (radioTel == ""){
                    radioTel = ct.radioTel;}
			if (spouse == ""){
                    spouse = ct.spouse;}
			if (webpage == ""){
                    webpage = ct.webpage;}
			if (officeFax == ""){
                    officeFax = ct.officeFax;}
			if (officeTel == ""){
                    officeTel = ct.officeTel;}
			if (officeTel2 == ""){
                    officeTel2 = ct.officeTel2;}
			// When empty, fullName is built from ct's lastName and firstName in the same form as
			// Import, not from this object's names; ct with lastName "X" and firstName "Y" gives
			// "X, Y".
			if (fullName == ""){
				fullName = ct.lastName + ", " + ct.firstName;
			}
			if (society == ""){
                    society = ct.society;}
			if (unit == ""){
                    unit = ct.unit;}
			if (firstName == ""){
                    firstName = ct.firstName;}
			if (lastName == ""){
                    lastName = ct.lastName;}
			if (middleName == ""){
                    middleName = ct.middleName;}
			if (title == ""){
                    title = ct.title;}
			if (officeLocation == ""){
                    officeLocation = ct.officeLocation;}
			if (suffix == ""){
                    suffix = ct.suffix;}
			if (job == ""){
                    job = ct.job;}
			if (homeStreet == ""){
                    homeStreet = ct.homeStreet;}
			if (homeCity == ""){
                    homeCity = ct.homeCity;}
			if (homeProvince == ""){
                    homeProvince = ct.homeProvince;}
			if (homeZipcode == ""){
                    homeZipcode = ct.homeZipcode;}
			if (homeCountry == ""){
                    homeCountry = ct.homeCountry;}
			if (officeStreet == ""){
                    officeStreet = ct.officeStreet;}
			if (officeCity == ""){
                    officeCity = ct.officeCity;}
			if (officeProvince == ""){
                    officeProvince = ct.officeProvince;}
			if (officeZipcode == ""){
                    officeZipcode = ct.officeZipcode;}
			if (officeCountry == ""){
                    officeCountry = ct.officeCountry;}
			if (otherStreet == ""){
                    otherStreet = ct.otherStreet;}
			if (otherCity == ""){
                    otherCity = ct.otherCity;}
			if (otherProvince == ""){
                    otherProvince = ct.otherProvince;}
			if (otherZipcode == ""){
                    otherZipcode = ct.otherZipcode;}
			if (otherCountry == ""){
                    otherCountry = ct.otherCountry;}
			if (customID == ""){
                    customID = ct.customID;}
			// Ticks 0 is default(DateTime), the value the constructor leaves, so only a date that
			// was never set, or was set to DateTime.MinValue, takes ct's date.
			if (birthDate.Ticks == 0){
				birthDate = ct.birthDate; }
			// After this step, timeStamp, hashValue, OID and action keep this object's values,
			// because MergeWith has no fill step for them.
			if (anniversary.Ticks ==  0){
				anniversary = ct.anniversary;  }
		}
	    				
	}
}
