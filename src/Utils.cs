/*
 * Computes a hex digest of a Contact's contents with MD5 or SHA1. Both public methods flatten the
 * contact with ToBlindString, encode it as UTF-16 little-endian, hash the bytes, and write each
 * hash byte as two uppercase hex digits. The same field values therefore always give the same
 * digest.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace CoreSync
{
    public class Utils
    {
        public static String GetMD5(Contact oContact)
        {
            int i;
            String sContact = ToBlindString(oContact);
            // The buffer holds two bytes per char, which matches UTF-16 code units exactly: a
            // 5-char string needs 10 bytes.
            Byte[] aBytes = new Byte[sContact.Length << 1];
            Encoding.Unicode.GetEncoder().GetBytes(sContact.ToCharArray(), 0, sContact.Length, aBytes, 0, true);
            MD5 cryptoServiceProvider = new MD5CryptoServiceProvider();
            Byte[] aHash = cryptoServiceProvider.ComputeHash(aBytes);
            StringBuilder builder = new StringBuilder();
            i = 0;
            if (0 < aHash.Length)
            {
                do
                {
                    // MD5 yields 16 bytes, so the result is 32 hex characters; in GetSHA1 the 20
                    // bytes of SHA1 give 40.
                    builder.AppendFormat("{0:X2}", aHash[i]);
                    i++;
                }
                while (i < aHash.Length);
            }

            return builder.ToString().Replace(" ", "");
        }

        public static String GetSHA1(Contact oContact)
        {
            int i;
            String sContact = ToBlindString(oContact);
            Byte[] aBytes = new Byte[sContact.Length << 1];
            Encoding.Unicode.GetEncoder().GetBytes(sContact.ToCharArray(), 0, sContact.Length, aBytes, 0, true);
            // The same steps as GetMD5, with SHA1 in place of MD5.
            SHA1 cryptoServiceProvider = new SHA1CryptoServiceProvider();
            Byte[] aHash = cryptoServiceProvider.ComputeHash(aBytes);
            StringBuilder builder = new StringBuilder();
            i = 0;
            if (0 < aHash.Length)
            {
                do
                {
                    builder.AppendFormat("{0:X2}", aHash[i]);
                    i++;
                }
                while (i < aHash.Length);
            }

            return builder.ToString().Replace(" ", "");
        }

        /// <summary>
        /// Dates are added as their tick counts and strings as they are, in a fixed order.
        /// customID, hashValue, timeStamp and OID are not included, so changing only those leaves
        /// both digests the same.
        /// </summary>
        private static String ToBlindString(Contact oContact)
        {
            String sRet = "";
            // An unset date contributes "0", since its Ticks is 0.
            sRet += Convert.ToString(oContact.anniversary.Ticks);
            // A null string member adds nothing, so null and empty members give the same text.
            sRet += oContact.assistant;
            sRet += oContact.assistantTel;
            sRet += oContact.beeper;
            sRet += Convert.ToString(oContact.birthDate.Ticks);
            sRet += oContact.carTel;
            sRet += oContact.children;
            sRet += oContact.email;
            sRet += oContact.email2;
            sRet += oContact.email3;
            sRet += oContact.firstName;
            sRet += oContact.fullName;
            sRet += oContact.homeCity;
            sRet += oContact.homeCountry;
            sRet += oContact.homeFax;
            sRet += oContact.homeProvince;
            sRet += oContact.homeStreet;
            sRet += oContact.homeTel;
            sRet += oContact.homeTel2;
            sRet += oContact.homeZipcode;
            sRet += oContact.job;
            sRet += oContact.lastName;
            sRet += oContact.middleName;
            sRet += oContact.mobileTel;
            sRet += oContact.officeCity;
            sRet += oContact.officeCountry;
            sRet += oContact.officeFax;
            sRet += oContact.officeLocation;
            sRet += oContact.officeProvince;
            sRet += oContact.officeStreet;
            sRet += oContact.officeTel;
            sRet += oContact.officeTel2;
            sRet += oContact.officeZipcode;
            sRet += oContact.otherCity;
            sRet += oContact.otherCountry;
            sRet += oContact.otherProvince;
            sRet += oContact.otherStreet;
            sRet += oContact.otherZipcode;
            sRet += oContact.radioTel;
            sRet += oContact.society;
            sRet += oContact.spouse;
            sRet += oContact.suffix;
            sRet += oContact.title;
            sRet += oContact.unit;
            sRet += oContact.webpage;
            return sRet;
        }
    }
}
