/*
 * Reads and writes device contacts through RAPI, mapping records of "Contacts Database" to and
 * from Contact objects by numeric field ID. A static counter shared by these methods tracks nested
 * sessions: only the first Init starts RAPI, and only the UnInit that brings the counter back to
 * zero stops it. getContactsCount, getContact, putContact and removeContact go through
 * useContactsDatabase, which pairs Init with UnInit around one Database. getContactFromRecord is
 * the read mapping, and putContact builds the write mapping with addField. getDatabase hands back
 * a Database for any name and leaves the session to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace CoreSync
{
    public class ObjectStore
    {
        /// <summary>
        /// Counts Init calls not yet matched by UnInit. Init and getContacts raise it, UnInit
        /// lowers it, and it is reset to zero whenever it would go below.
        /// </summary>
        private static int pvt_iInitCount = 0;

        /// <summary>
        /// The integer result of CeRapiInit is compared against one value, both in Init and in
        /// getContacts.
        /// </summary>
        [DllImport("rapi.dll")]
        private static extern int CeRapiInit();

        [DllImport("rapi.dll")]
        private static extern int CeRapiUninit();

        /// <summary>
        /// Returns false only when this call is the first and CeRapiInit returns the one failure
        /// value checked. A nested call returns true without touching RAPI.
        /// </summary>
        public static bool Init()
        {
            bool bInit = true;
            if (pvt_iInitCount == 0)
            {
                // Only this exact return value counts as failure, and any other result is taken as
                // started.
                if (CeRapiInit() == -2147467259)
                {
                    bInit = false;
                }
            }

            // The counter rises even after a failed start. Each call, whether it returns true or
            // false, must therefore be matched by one UnInit, as useContactsDatabase does.
            pvt_iInitCount++;
            return bInit;
        }

        public static void UnInit()
        {
            // After two Init calls the count is 2. The first UnInit drops it to 1 and leaves RAPI
            // running, and the second drops it to 0 and stops RAPI.
            pvt_iInitCount--;
            if (pvt_iInitCount == 0)
            {
                CeRapiUninit();
            }

            // An UnInit with no matching Init pushes the count to -1. That skips the CeRapiUninit
            // call above, and the count is reset to 0 here.
            if (pvt_iInitCount < 0)
            {
                pvt_iInitCount = 0;
            }
        }

        /// <summary>
        /// Starts or joins the RAPI session the same way Init does. It then maps every record of
        /// "Contacts Database" through getContactFromRecord, so the collection follows the device's
        /// record index order.
        /// </summary>
        public static Contacts getContacts()
        {
            bool bInit = true;
            Contact pContact;
            Record pRecord;
            int i;
            int cnt;
            Database pDatabase;
            Contacts collContacts;
            // The same start logic as Init, written inline. The counter is raised before the
            // failure check, exactly as in Init.
            if (pvt_iInitCount == 0) { if (CeRapiInit() == -2147467259) { bInit = false; } }

            pvt_iInitCount++;
            if (bInit == false)
            {
                throw new Exception("Could not initialize RAPI. ObjectStore::Init() failed.");
            }

            collContacts = new Contacts();
            // Opened by the same fixed name that useContactsDatabase uses.
            pDatabase = new Database("Contacts Database");
            cnt = pDatabase.getRecordCount();
            i = 0;
            // With zero records the loop body never runs and an empty collection is returned.
            if (0 < cnt)
            {
                do
                {
                    // Records are fetched by position, not by OID, with i running from 0 to cnt−1.
                    pRecord = pDatabase.getRecord(i);
                    pContact = getContactFromRecord(pRecord);

                    collContacts.add(pContact);
                    i++;
                }
                while (i < cnt);
            }

            return collContacts;
        }

        /// <summary>
        /// Maps one record of "Contacts Database" into a Contact. Each field is looked up by
        /// numeric ID, and the OID is the record's own.
        /// </summary>
        private static Contact getContactFromRecord(Record pRecord)
        {
            Contact pContact;
            Field pF;
            Field fAssistant;
            Field fFirstName;
            Field fOtherProvince;
            Field fCustomID;
            Field fEmail2;
            Field fOtherStreet;
            Field fAnniversary;
            Field fOtherCity;
            Field fHomeProvince;
            Field fOfficeProvince;
            Field fOtherCountry;
            Field fHashValue;
            Field fHomeCity;
            Field fTitle;
            Field fAssistantTel;
            Field fBirthDate;
            Field fEmail3;
            Field fCarTel;
            Field fChildren;
            Field fBeeper;
            Field fEmail;
            Field fFullName;
            Field fHomeCountry;
            Field fHomeFax;
            Field fHomeStreet;
            Field fHomeTel;
            Field fHomeTel2;
            Field fHomeZipcode;
            Field fJob;
            Field fLastName;
            Field fMiddleName;
            Field fMobileTel;
            Field fOfficeCity;
            Field fOfficeCountry;
            Field fOfficeFax;
            Field fOfficeLocation;
            Field fOfficeStreet;
            Field fOfficeTel;
            Field fOfficeTel2;
            Field fOfficeZipcode;
            Field fUnit;
            Field fWebpage;
            // Each lookup below returns null when the record lacks that ID, and the matching
            // Contact member then keeps the value new Contact() gave it. The order of the lookups
            // has no effect on the result.
            pContact = new Contact();
            fAnniversary = pRecord.getFieldByID(16387);
            if (fAnniversary != null)
            {
                // Anniversary, birthDate and timeStamp are read as dates, and every other member
                // is read as a string.
                pContact.anniversary = fAnniversary.getDateValue();
            }

            fAssistant = pRecord.getFieldByID(16386);
            if (fAssistant != null)
            {
                pContact.assistant = fAssistant.getStringValue();
            }

            fAssistantTel = pRecord.getFieldByID(16388);
            if (fAssistantTel != null)
            {
                pContact.assistantTel = fAssistantTel.getStringValue();
            }

            fBeeper = pRecord.getFieldByID(16393);
            if (fBeeper != null)
            {
                pContact.beeper = fBeeper.getStringValue();
            }

            fBirthDate = pRecord.getFieldByID(16385);
            if (fBirthDate != null)
            {
                pContact.birthDate = fBirthDate.getDateValue();
            }

            fCarTel = pRecord.getFieldByID(14878);
            if (fCarTel != null)
            {
                pContact.carTel = fCarTel.getStringValue();
            }

            fChildren = pRecord.getFieldByID(16390);
            if (fChildren != null)
            {
                pContact.children = fChildren.getStringValue();
            }

            // These IDs must stay the same as the ones putContact writes, or a contact written and
            // then read back loses that member.
            fCustomID = pRecord.getFieldByID(43680);
            if (fCustomID != null)
            {
                pContact.customID = fCustomID.getStringValue();
            }

            fEmail = pRecord.getFieldByID(16515);
            if (fEmail != null)
            {
                pContact.email = fEmail.getStringValue();
            }

            fEmail2 = pRecord.getFieldByID(16531);
            if (fEmail2 != null)
            {
                pContact.email2 = fEmail2.getStringValue();
            }

            fEmail3 = pRecord.getFieldByID(16547);
            if (fEmail3 != null)
            {
                pContact.email3 = fEmail3.getStringValue();
            }

            fFirstName = pRecord.getFieldByID(14854);
            if (fFirstName != null)
            {
                pContact.firstName = fFirstName.getStringValue();
            }

            fFullName = pRecord.getFieldByID(16403);
            if (fFullName != null)
            {
                pContact.fullName = fFullName.getStringValue();
            }

            fHashValue = pRecord.getFieldByID(43682);
            if (fHashValue != null)
            {
                pContact.hashValue = fHashValue.getStringValue();
            }

            fHomeCity = pRecord.getFieldByID(16449);
            if (fHomeCity != null)
            {
                pContact.homeCity = fHomeCity.getStringValue();
            }

            fHomeCountry = pRecord.getFieldByID(16452);
            if (fHomeCountry != null)
            {
                pContact.homeCountry = fHomeCountry.getStringValue();
            }

            fHomeFax = pRecord.getFieldByID(14885);
            if (fHomeFax != null)
            {
                pContact.homeFax = fHomeFax.getStringValue();
            }

            fHomeProvince = pRecord.getFieldByID(16450);
            if (fHomeProvince != null)
            {
                pContact.homeProvince = fHomeProvince.getStringValue();
            }

            fHomeStreet = pRecord.getFieldByID(16448);
            if (fHomeStreet != null)
            {
                pContact.homeStreet = fHomeStreet.getStringValue();
            }

            fHomeTel = pRecord.getFieldByID(14857);
            if (fHomeTel != null)
            {
                pContact.homeTel = fHomeTel.getStringValue();
            }

            fHomeTel2 = pRecord.getFieldByID(14895);
            if (fHomeTel2 != null)
            {
                pContact.homeTel2 = fHomeTel2.getStringValue();
            }

            fHomeZipcode = pRecord.getFieldByID(16451);
            if (fHomeZipcode != null)
            {
                pContact.homeZipcode = fHomeZipcode.getStringValue();
            }

            fJob = pRecord.getFieldByID(14871);
            if (fJob != null)
            {
                pContact.job = fJob.getStringValue();
            }

            fLastName = pRecord.getFieldByID(14865);
            if (fLastName != null)
            {
                pContact.lastName = fLastName.getStringValue();
            }

            fMiddleName = pRecord.getFieldByID(16420);
            if (fMiddleName != null)
            {
                pContact.middleName = fMiddleName.getStringValue();
            }

            fMobileTel = pRecord.getFieldByID(14876);
            if (fMobileTel != null)
            {
                pContact.mobileTel = fMobileTel.getStringValue();
            }

            fOfficeCity = pRecord.getFieldByID(16454);
            if (fOfficeCity != null)
            {
                pContact.officeCity = fOfficeCity.getStringValue();
            }

            fOfficeCountry = pRecord.getFieldByID(16457);
            if (fOfficeCountry != null)
            {
                pContact.officeCountry = fOfficeCountry.getStringValue();
            }

            fOfficeFax = pRecord.getFieldByID(14884);
            if (fOfficeFax != null)
            {
                pContact.officeFax = fOfficeFax.getStringValue();
            }

            fOfficeLocation = pRecord.getFieldByID(14873);
            if (fOfficeLocation != null)
            {
                pContact.officeLocation = fOfficeLocation.getStringValue();
            }

            fOfficeProvince = pRecord.getFieldByID(16455);
            if (fOfficeProvince != null)
            {
                pContact.officeProvince = fOfficeProvince.getStringValue();
            }

            fOfficeStreet = pRecord.getFieldByID(16453);
            if (fOfficeStreet != null)
            {
                pContact.officeStreet = fOfficeStreet.getStringValue();
            }

            fOfficeTel = pRecord.getFieldByID(14856);
            if (fOfficeTel != null)
            {
                pContact.officeTel = fOfficeTel.getStringValue();
            }

            fOfficeTel2 = pRecord.getFieldByID(16391);
            if (fOfficeTel2 != null)
            {
                pContact.officeTel2 = fOfficeTel2.getStringValue();
            }

            fOfficeZipcode = pRecord.getFieldByID(16456);
            if (fOfficeZipcode != null)
            {
                pContact.officeZipcode = fOfficeZipcode.getStringValue();
            }

            // The OID comes from the record itself rather than from a field, and is set whether or
            // not any field exists.
            pContact.OID = pRecord.getOID();
            fOtherCity = pRecord.getFieldByID(16459);
            if (fOtherCity != null)
            {
                pContact.otherCity = fOtherCity.getStringValue();
            }

            fOtherCountry = pRecord.getFieldByID(16462);
            if (fOtherCountry != null)
            {
                pContact.otherCountry = fOtherCountry.getStringValue();
            }

            fOtherProvince = pRecord.getFieldByID(16460);
            if (fOtherProvince != null)
            {
                pContact.otherProvince = fOtherProvince.getStringValue();
            }

            fOtherStreet = pRecord.getFieldByID(16458);
            if (fOtherStreet != null)
            {
                pContact.otherStreet = fOtherStreet.getStringValue();
            }

            // From here on one variable, pF, is reused for each lookup. Each result is checked for
            // null before use, so no value carries over from the previous field.
            pF = pRecord.getFieldByID(16461);
            if (pF != null)
            {
                pContact.otherZipcode = pF.getStringValue();
            }

            pF = pRecord.getFieldByID(14877);
            if (pF != null)
            {
                pContact.radioTel = pF.getStringValue();
            }

            pF = pRecord.getFieldByID(14870);
            if (pF != null)
            {
                pContact.society = pF.getStringValue();
            }

            pF = pRecord.getFieldByID(16394);
            if (pF != null)
            {
                pContact.spouse = pF.getStringValue();
            }

            pF = pRecord.getFieldByID(14853);
            if (pF != null)
            {
                pContact.suffix = pF.getStringValue();
            }

            pF = pRecord.getFieldByID(43681);
            if (pF != null)
            {
                pContact.timeStamp = pF.getDateValue();
            }

            fTitle = pRecord.getFieldByID(16419);
            if (fTitle != null)
            {
                pContact.title = fTitle.getStringValue();
            }

            fUnit = pRecord.getFieldByID(14872);
            if (fUnit != null)
            {
                pContact.unit = fUnit.getStringValue();
            }

            fWebpage = pRecord.getFieldByID(16392);
            if (fWebpage != null)
            {
                pContact.webpage = fWebpage.getStringValue();
            }

            return pContact;
        }

        /// <summary>
        /// Opens the device database of the given name. The caller brackets its use with Init and
        /// UnInit.
        /// </summary>
        public static Database getDatabase(string sName)
        {
            // Nothing here starts RAPI or disposes the Database, so the caller owns the returned
            // object and any cleanup of it.
            return new Database(sName);
        }

        /// <summary>
        /// Counts the records of "Contacts Database". Throws if RAPI cannot be started.
        /// </summary>
        public static int getContactsCount()
        {
            // Each call opens its own session and database, so two calls can see different counts
            // if the device changes between them.
            return useContactsDatabase(pDatabase => pDatabase.getRecordCount());
        }

        /// <summary>
        /// Reads the contact with the given OID, or null when the device has none.
        /// Throws if RAPI cannot be started.
        /// </summary>
        public static Contact getContact(int OID)
        {
            return useContactsDatabase(pDatabase =>
            {
                // The mapping runs inside the job, while the database is still open, because
                // useContactsDatabase disposes the database as soon as the job returns.
                Record pRecord = pDatabase.getRecordByOID(OID);
                return pRecord == null ? null : getContactFromRecord(pRecord);
            });
        }

        /// <summary>
        /// Writes every field that getContacts reads, under the same IDs: strings as type 31 and
        /// dates as type 64, leaving out a date of zero ticks (unset). An OID of 0 adds a new
        /// record; any other overwrites that record. Returns the record's OID, or 0 when the
        /// device refuses. Throws if RAPI cannot be started.
        /// </summary>
        public static int putContact(Contact oContact)
        {
            // The record is built before RAPI is started, so building it does not hold the
            // session. The device sees the record only in putRecord.
            Record pRecord = new Record();
            pRecord.setOID(oContact.OID);
            // Each member reaches addField as object. DateTime members are boxed so the zero-tick
            // check can spot them, and strings pass straight to the Field constructor.
            addField(pRecord, 16387, oContact.anniversary);
            addField(pRecord, 16386, oContact.assistant);
            addField(pRecord, 16388, oContact.assistantTel);
            addField(pRecord, 16393, oContact.beeper);
            addField(pRecord, 16385, oContact.birthDate);
            addField(pRecord, 14878, oContact.carTel);
            addField(pRecord, 16390, oContact.children);
            addField(pRecord, 43680, oContact.customID);
            addField(pRecord, 16515, oContact.email);
            addField(pRecord, 16531, oContact.email2);
            addField(pRecord, 16547, oContact.email3);
            addField(pRecord, 14854, oContact.firstName);
            addField(pRecord, 16403, oContact.fullName);
            addField(pRecord, 43682, oContact.hashValue);
            addField(pRecord, 16449, oContact.homeCity);
            addField(pRecord, 16452, oContact.homeCountry);
            addField(pRecord, 14885, oContact.homeFax);
            addField(pRecord, 16450, oContact.homeProvince);
            addField(pRecord, 16448, oContact.homeStreet);
            addField(pRecord, 14857, oContact.homeTel);
            addField(pRecord, 14895, oContact.homeTel2);
            addField(pRecord, 16451, oContact.homeZipcode);
            addField(pRecord, 14871, oContact.job);
            addField(pRecord, 14865, oContact.lastName);
            addField(pRecord, 16420, oContact.middleName);
            addField(pRecord, 14876, oContact.mobileTel);
            addField(pRecord, 16454, oContact.officeCity);
            addField(pRecord, 16457, oContact.officeCountry);
            addField(pRecord, 14884, oContact.officeFax);
            addField(pRecord, 14873, oContact.officeLocation);
            addField(pRecord, 16455, oContact.officeProvince);
            addField(pRecord, 16453, oContact.officeStreet);
            addField(pRecord, 14856, oContact.officeTel);
            addField(pRecord, 16391, oContact.officeTel2);
            addField(pRecord, 16456, oContact.officeZipcode);
            addField(pRecord, 16459, oContact.otherCity);
            addField(pRecord, 16462, oContact.otherCountry);
            addField(pRecord, 16460, oContact.otherProvince);
            addField(pRecord, 16458, oContact.otherStreet);
            addField(pRecord, 16461, oContact.otherZipcode);
            addField(pRecord, 14877, oContact.radioTel);
            addField(pRecord, 14870, oContact.society);
            addField(pRecord, 16394, oContact.spouse);
            addField(pRecord, 14853, oContact.suffix);
            addField(pRecord, 43681, oContact.timeStamp);
            addField(pRecord, 16419, oContact.title);
            addField(pRecord, 14872, oContact.unit);
            addField(pRecord, 16392, oContact.webpage);
            // The result of putRecord is passed through unchanged as the OID result.
            return useContactsDatabase(pDatabase => pDatabase.putRecord(pRecord));
        }

        /// <summary>
        /// Removes the contact with the given OID. Returns false when the device has none.
        /// Throws if RAPI cannot be started.
        /// </summary>
        public static bool removeContact(int OID)
        {
            // The result of deleteRecord passes through unchanged.
            return useContactsDatabase(pDatabase => pDatabase.deleteRecord(OID));
        }

        /// <summary>
        /// Adds a field with the given ID and value. A date of zero ticks is unset and left out.
        /// </summary>
        private static void addField(Record pRecord, int iID, object oValue)
        {
            // A DateTime left at its default, like DateTime.MinValue, has 0 ticks and is skipped,
            // while one tick later is written. Values that are not DateTime never take this
            // branch.
            if (oValue is DateTime && ((DateTime)oValue).Ticks == 0)
            {
                return;
            }

            Field pF = new Field(oValue);
            // The ID is set after construction and before the field joins the record.
            pF.setID(iID);
            pRecord.addField(pF);
        }

        /// <summary>
        /// Starts RAPI with Init, throwing as getContacts does when it cannot be started, runs the
        /// job on "Contacts Database", then closes the database and stops RAPI with UnInit. Every
        /// Init is paired with its UnInit, on the throwing path too.
        /// </summary>
        private static T useContactsDatabase<T>(Func<Database, T> fJob)
        {
            // Init raises the counter even when it fails, so this UnInit balances it before
            // throwing. Without it the counter would stay above zero, and later Init calls would
            // skip starting RAPI and return true.
            if (Init() == false)
            {
                UnInit();
                throw new Exception("Could not initialize RAPI. ObjectStore::Init() failed.");
            }

            // The database is opened only after a successful start.
            Database pDatabase = new Database("Contacts Database");
            try
            {
                // The job's result is returned only after the finally block runs, so the job must
                // not keep the Database for later use.
                return fJob(pDatabase);
            }
            finally
            {
                // The database is closed before UnInit, so it shuts while the RAPI session it was
                // opened under is still running.
                pDatabase.Dispose();
                UnInit();
            }
        }
    }
}
