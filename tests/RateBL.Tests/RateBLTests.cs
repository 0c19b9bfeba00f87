/*
 * Exercises Simple3Des round trips, and CheckLicense.readXL against a local Rate sheet file that
 * each licence test rewrites before its calls, so neither test sees what the other wrote.
 * Afterwards the licence tests read the file back to see which rows readXL wrote a server into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using RateBL;
using Xunit;

namespace RateBL.Tests
{
    public class Simple3DesTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBackOnlyWithTheSamePassphrase()
        {
            string cipher = Simple3Des.Encrypt("licence text", "passphrase");

            Assert.NotEqual("licence text", cipher);
            Assert.Equal("licence text", Simple3Des.Decrypt(cipher, "passphrase"));
            // A wrong passphrase may throw CryptographicException or decrypt to other text, so
            // both count as failure; null stands for the throw.
            string other;
            try
            {
                other = Simple3Des.Decrypt(cipher, "another passphrase");
            }
            catch (CryptographicException)
            {
                other = null;
            }
            Assert.NotEqual("licence text", other);
        }
    }

    public class CheckLicenseTests
    {
        /// <summary>
        /// The Sheets stub keeps spreadsheet id X in the file X.json in the working directory, so
        /// this file holds the sheet for the id YOUR_SPREADSHEET_ID.
        /// </summary>
        const string SheetFile = "YOUR_SPREADSHEET_ID.json";

        static void WriteSheet()
        {
            // Row 0 is a header and row 1 is empty; K1 already has type, server and expiry, while
            // K2 has only key and status.
            File.WriteAllText(SheetFile, @"{""Rate"": [
                [""Key"", ""Status"", ""Type"", ""Server"", ""Expiry""],
                [],
                [""K1"", ""Active"", ""s"", ""OLD-SERVER"", ""31/12/2027""],
                [""K2"", ""Trial""]]}");
        }

        static List<List<string>> ReadSheet()
        {
            return JsonConvert.DeserializeObject<Dictionary<string, List<List<string>>>>(File.ReadAllText(SheetFile))["Rate"];
        }

        [Fact]
        public void ReadXLReadsEachKeyAndLocksALicenceWithNoServer()
        {
            WriteSheet();

            // The keys are separated by new lines with a blank line between them; only two
            // licences are expected, so the blank line must not become a key.
            ArrayList licences = CheckLicense.GetInstance().readXL("K1" + Environment.NewLine + Environment.NewLine + "K2", "MY-SERVER", false);

            Assert.Equal(2, licences.Count);
            var k1 = (LicenseData)licences[0];
            Assert.Equal("K1", k1.Key);
            Assert.Equal("Active", k1.Status);
            // The type cell "s" is expected to map to Standard, and a missing type cell to
            // NonDefined.
            Assert.Equal(LicType.Standard, k1.Type);
            Assert.Equal("OLD-SERVER", k1.Server);
            Assert.Equal(new DateTime(2027, 12, 31), k1.ExpiryDate);
            var k2 = (LicenseData)licences[1];
            Assert.Equal("Trial", k2.Status);
            Assert.Equal(LicType.NonDefined, k2.Type);
            Assert.Equal("MY-SERVER", k2.Server);
            // A licence with no expiry cell is expected to get about 30 days from now; the one-day
            // margin on each side allows for the time the call takes.
            Assert.InRange(k2.ExpiryDate, DateTime.Now.AddDays(29), DateTime.Now.AddDays(31));
            List<List<string>> rows = ReadSheet();
            // Only the row without a server is locked to the caller's server: K1 keeps OLD-SERVER,
            // and K2's fourth cell (column D) becomes MY-SERVER.
            Assert.Equal("OLD-SERVER", rows[2][3]);
            Assert.Equal("MY-SERVER", rows[3][3]);
        }

        [Fact]
        public void ReadXLGivesNullForAnUnknownKeyAndLocksNothingWithoutAServer()
        {
            WriteSheet();

            Assert.Null(CheckLicense.GetInstance().readXL("NO-SUCH-KEY", "MY-SERVER", false));
            // With an empty server, K2 comes back with a null Server, and its row keeps its two
            // cells, so nothing was written to the sheet.
            var k2 = (LicenseData)CheckLicense.GetInstance().readXL("K2", "", false)[0];
            Assert.Null(k2.Server);
            Assert.Equal(2, ReadSheet()[3].Count);
        }
    }
}
