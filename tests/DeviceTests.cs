/*
 * Device-level tests. Each test writes records to a temporary file and puts its path in the
 * RAPI_STORE environment variable, one record per line: the database name, the OID, then
 * tab-separated propertyID:type:value entries. Dispose clears the variable and deletes the file.
 * The tests cover the explorer form's grid, reading and writing every property type, the
 * Init/UnInit count, and adding, reading, overwriting and removing contacts. Because ObjectStore's
 * state is static, each test balances its Init and UnInit calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CoreSync.Tests
{
	/// <summary>
	/// Runs on the device stand-in, each test on a store of its own.
	/// </summary>
	public class DeviceTests : IDisposable
	{
		/// <summary>
		/// Type codes matched by index to the values in the two value tests: short, int, double,
		/// bool, ushort, uint, string and DateTime.
		/// </summary>
		private static readonly int[] pvt_aTypes = { 2, 3, 5, 11, 18, 19, 31, 64 };
		/// <summary>
		/// xUnit creates a new instance for each test, and GetTempFileName creates the file, so
		/// every test has its own file for Dispose to delete even without useStore.
		/// </summary>
		private readonly string pvt_sStore = Path.GetTempFileName();

		private void useStore(params string[] aLines)
		{
			File.WriteAllLines(pvt_sStore, aLines);
			Environment.SetEnvironmentVariable("RAPI_STORE", pvt_sStore);
		}

		public void Dispose()
		{
			// Clearing the variable keeps a later test that expects no device from seeing this
			// file.
			Environment.SetEnvironmentVariable("RAPI_STORE", null);
			File.Delete(pvt_sStore);
		}

		/// <summary>
		/// Types the name into the explorer, presses Open and returns its grid's rows, the header first.
		/// </summary>
		private static string[][] open(frmMain oForm, string sName)
		{
			// The text box, click handler and grid are private, so reflection reaches them by
			// name, and renaming any of them breaks these tests only at run time.
			BindingFlags iFlags = BindingFlags.NonPublic | BindingFlags.Instance;
			((TextBox)typeof(frmMain).GetField("txtDBName", iFlags).GetValue(oForm)).Text = sName;
			typeof(frmMain).GetMethod("button1_Click", iFlags).Invoke(oForm, new object[] { null, EventArgs.Empty });
			DataGridView oGrid = (DataGridView)typeof(frmMain).GetField("dgvRecords", iFlags).GetValue(oForm);
			string[] aHeader = oGrid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray();
			// The grid's new-row placeholder is skipped, and every cell is cast to string, so each
			// column, OID included, must hold text.
			return new[] { aHeader }.Concat(oGrid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
				.Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray())).ToArray();
		}

		[Fact]
		public void ExplorerShowsTheRecordsOfTheNamedDatabase()
		{
			// Records of one database can be split by another database's lines; a property a
			// record lacks shows as an empty cell.
			useStore("Contacts Database\t4\t14854:31:Ann\t14865:31:Smith",
				"Other\t5\t1:3:42",
				"Contacts Database\t9\t14865:31:Jones\t16515:31:j@example.org");
			using (frmMain oForm = new frmMain())
			{
				Assert.Equal(new[] {
					new[] { "OID", "14854", "14865", "16515" },
					new[] { "4", "Ann", "Smith", "" },
					new[] { "9", "", "Jones", "j@example.org" } }, open(oForm, "Contacts Database"));
				Assert.Equal(new[] { new[] { "OID", "1" }, new[] { "5", "42" } }, open(oForm, "Other"));
				// An unknown name gives an empty header and no rows.
				Assert.Equal(new[] { new string[0] }, open(oForm, "Missing"));
			}
		}

		[Fact]
		public void DatabaseReadsAndWritesEachFieldType()
		{
			// One property of each type, with IDs 1 to 8; the date is stored as a UTC file time.
			string sProps = "1:2:-7\t2:3:-294967296\t3:5:2.5\t4:11:1\t5:18:65535\t6:19:4000000000\t7:31:Grüße\t8:64:"
				+ new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc).ToFileTimeUtc();
			// DateTime equality compares ticks and ignores Kind, so the local-kind expected value
			// matches the stored UTC time.
			object[] aValues = { (short)-7, -294967296, 2.5, true, (ushort)65535, 4000000000u, "Grüße", new DateTime(2001, 2, 3, 4, 5, 6) };
			useStore("Types\t3\t" + sProps);
			ObjectStore.Init();
			using (Database oDatabase = ObjectStore.getDatabase("Types"))
			{
				Assert.Equal(1, oDatabase.getRecordCount());
				Record oRecord = oDatabase.getRecord(0);
				Assert.Equal(3, oRecord.getOID());
				for (int i = 0; i < aValues.Length; i++)
				{
					Assert.Equal(i + 1, oRecord.getField(i).getID());
					Assert.Equal(pvt_aTypes[i], oRecord.getField(i).getType());
					Assert.Equal(aValues[i], oRecord.getField(i).getValue());
				}
				// With OID 0, putRecord adds a new record; the file's second line must repeat the
				// properties character for character under the new OID, so each type round-trips.
				oRecord.setOID(0);
				int iOID = oDatabase.putRecord(oRecord);
				Assert.Equal("Types\t" + iOID + "\t" + sProps, File.ReadAllLines(pvt_sStore)[1]);
			}
			ObjectStore.UnInit();
		}

		[Fact]
		public void SetValueTakesTheTypeOfTheValue()
		{
			object[] aValues = { (short)-2, 3, 5.5, true, (ushort)18, 19u, "text", new DateTime(2000, 1, 1) };
			for (int i = 0; i < aValues.Length; i++)
			{
				Field oField = new Field(aValues[i]);
				Assert.Equal(pvt_aTypes[i], oField.getType());
				Assert.Equal(aValues[i], oField.getValue());
			}
			// With no value there is no type, so the type is 0.
			Assert.Equal(0, new Field(null).getType());
		}

		[Fact]
		public void InitFailsWithoutADeviceAndOnlyTheFirstCallStartsRapi()
		{
			Environment.SetEnvironmentVariable("RAPI_STORE", null);
			// The failed first Init still counts, so the second call is not a first call and
			// returns true; after three UnInit calls against two Inits, the next Init again acts
			// as a first call and fails.
			Assert.False(ObjectStore.Init());
			Assert.True(ObjectStore.Init());
			ObjectStore.UnInit();
			ObjectStore.UnInit();
			ObjectStore.UnInit();
			Assert.False(ObjectStore.Init());
			ObjectStore.UnInit();
		}

		[Fact]
		public void DeviceCallsThrowWithoutADevice()
		{
			Environment.SetEnvironmentVariable("RAPI_STORE", null);
			Assert.Throws<Exception>(() => ObjectStore.getContacts());
			// getContacts raises the count on its throwing path too.
			ObjectStore.UnInit();
			// Counting without a device throws a plain Exception, and the following Init still
			// fails.
			Assert.Throws<Exception>(() => new Contacts().getCountFromPocketPC());
			Assert.False(ObjectStore.Init());
			ObjectStore.UnInit();
		}

		[Fact]
		public void AddTwoContactsCountAndReadThemAll()
		{
			useStore();
			Contacts oContacts = new Contacts();
			Contact oFirst = ContactTests.filled();
			// The OID of 77 is ignored on add: each add returns a new nonzero OID, which is also
			// written back into the contact.
			oFirst.OID = 77;
			Contact oSecond = new Contact();
			oSecond.firstName = "Ann";
			int iFirst = oContacts.putOnPocketPC(oFirst, true);
			int iSecond = oContacts.putOnPocketPC(oSecond, true);
			Assert.NotEqual(0, iFirst);
			Assert.NotEqual(iFirst, iSecond);
			Assert.Equal(iFirst, oFirst.OID);
			Assert.Equal(2, oContacts.getCountFromPocketPC());
			Contacts oRead = ObjectStore.getContacts();
			// getContacts keeps its Init.
			ObjectStore.UnInit();
			Assert.Equal(2, oRead.getCount());
			// getContacts returns the contacts in the order they were added, each with its device
			// OID.
			Assert.True(oRead.get(0).Equals(oFirst));
			Assert.Equal(iFirst, oRead.get(0).OID);
			Assert.True(oRead.get(1).Equals(oSecond));
		}

		[Fact]
		public void ReadOneBackByOID()
		{
			// An existing record checks that the new OID doesn't collide and that the lookup finds
			// the right record; an OID with no record gives null.
			useStore("Contacts Database\t1\t14854:31:Someone");
			Contacts oContacts = new Contacts();
			Contact oContact = ContactTests.filled();
			int iOID = oContacts.putOnPocketPC(oContact, true);
			Contact oRead = oContacts.getFromPocketPC(iOID);
			Assert.True(oRead.Equals(oContact));
			Assert.Equal(iOID, oRead.OID);
			Assert.Null(oContacts.getFromPocketPC(iOID + 1));
		}

		[Fact]
		public void OverwriteKeepsUnsetDatesOnTheDevice()
		{
			useStore();
			Contacts oContacts = new Contacts();
			Contact oContact = ContactTests.filled();
			int iOID = oContacts.putOnPocketPC(oContact, true);
			oContact.email = "new@example.org";
			// The default date counts as unset, so the overwrite with false keeps the device's
			// birthDate, writes the new email, returns the same OID and adds no record.
			oContact.birthDate = new DateTime();
			Assert.Equal(iOID, oContacts.putOnPocketPC(oContact, false));
			Contact oRead = oContacts.getFromPocketPC(iOID);
			Assert.Equal("new@example.org", oRead.email);
			Assert.Equal(new DateTime(1980, 5, 17), oRead.birthDate);
			Assert.Equal(1, oContacts.getCountFromPocketPC());
		}

		[Fact]
		public void OverwriteWithoutARecordWritesNothing()
		{
			useStore("Contacts Database\t1\t14854:31:Ann");
			Contacts oContacts = new Contacts();
			Contact oMissing = new Contact();
			oMissing.OID = 99;
			// With OID 0, or an OID that has no record, an overwrite returns 0, leaves the
			// contact's OID unchanged and leaves the file untouched.
			Assert.Equal(0, oContacts.putOnPocketPC(new Contact(), false));
			Assert.Equal(0, oContacts.putOnPocketPC(oMissing, false));
			Assert.Equal(99, oMissing.OID);
			Assert.Equal(new[] { "Contacts Database\t1\t14854:31:Ann" }, File.ReadAllLines(pvt_sStore));
		}

		[Fact]
		public void RemoveByOIDAndByContact()
		{
			useStore();
			Contacts oContacts = new Contacts();
			Contact oFirst = new Contact();
			Contact oSecond = new Contact();
			Contact oThird = new Contact();
			oContacts.putOnPocketPC(oFirst, true);
			oContacts.putOnPocketPC(oSecond, true);
			oContacts.putOnPocketPC(oThird, true);
			Assert.True(oContacts.removeFromPocketPC(oFirst.OID));
			Assert.True(oContacts.removeFromPocketPC(oSecond));
			// Removing an OID that is already gone returns false; only the third contact is left.
			Assert.False(oContacts.removeFromPocketPC(oFirst.OID));
			Assert.Equal(1, oContacts.getCountFromPocketPC());
			Assert.NotNull(oContacts.getFromPocketPC(oThird.OID));
		}
	}
}
