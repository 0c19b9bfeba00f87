/*
 * Looks up license keys in a Google Sheets range and turns each matching row into a LicenseData
 * record. GetInstance builds the single CheckLicense on its first call. Its constructor loads
 * service-account credentials from a JSON file and stores a SheetsService in a static field that
 * readXL then uses. readXL fetches columns A to E of the Rate sheet once, compares every
 * newline-separated key against column A, and maps the status, type letter, server and expiry
 * columns onto the record. When a server name is given and a matched row has none, readXL writes
 * that name into column D, so reading also changes the sheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Sheets.v4;
using Google.Apis.Sheets.v4.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;


namespace RateBL
{
    /// <summary>
    /// Filled from the letter in column C by readXL; NonDefined covers any other letter and a blank
    /// or missing cell.
    /// </summary>
    public enum LicType
    {
        NonDefined,
        Basic,
        Standard,
        Unlimited
    }

    public sealed class CheckLicense
    {
        static string[] Scopes = { SheetsService.Scope.Spreadsheets };
        static string ApplicationName = "B1+ license check";
        static string spreadsheetId = "YOUR_SPREADSHEET_ID";
        /// <summary>
        /// Assigned by the constructor, so it is ready once GetInstance has returned.
        /// </summary>
        static SheetsService service;



        private static CheckLicense cl;
        /// <summary>
        /// Creates the instance on the first call and returns that same one afterwards; a missing
        /// key file or bad credentials surface here as exceptions from the constructor.
        /// </summary>
        public static CheckLicense GetInstance()
        {
            if (cl == null)
            {
                cl = new CheckLicense();
            }

            return cl;
        }

        private CheckLicense()
        {
            GoogleCredential credential;
            // The path is relative, so it resolves against the process's current directory.
            using (var stream = new FileStream("YOUR_SERVICE_ACCOUNT_KEY.json", FileMode.Open, FileAccess.Read))
            {
                credential = GoogleCredential.FromStream(stream)
                    .CreateScoped(Scopes);

            }

            // Create the  Sheets API service.
            service = new SheetsService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = CheckLicense.ApplicationName
            });

        }



        /// <summary>
        /// Returns one LicenseData per matching key and row, so a key present in two rows yields
        /// two entries. Returns null when nothing matches or the range is empty. Keys is split
        /// without a null check.
        /// </summary>
        public ArrayList readXL(string Keys, string server, bool AskActivation)
        {

            ArrayList licdat = null;


            // Define request parameters.
            const string range = "Rate!A2:E";


            SpreadsheetsResource.ValuesResource.GetRequest request =
                    service.Spreadsheets.Values.Get(spreadsheetId, range);

            ValueRange response = request.Execute();
            IList<IList<Object>> values = response.Values;
            int rowid = 1;
            if (values != null && values.Count > 0)
            {
                string[] mykeys = Keys.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                foreach (string mk in mykeys)
                {
                    // rowid follows the sheet row number: the range starts at row 2 and rowid is
                    // raised before each row is checked, so the first returned row gets 2 and the
                    // third gets 4.
                    rowid = 1;
                    if (string.IsNullOrEmpty(mk)) continue;
                    foreach (var row in values)
                    {
                        try
                        { //for empty rows
                            // Raised before the cell access, so a short row whose index throws
                            // still advances the count and later rows keep the right number.
                            rowid++;
                            if ((row[0] == null) || (((string)row[0]) != mk)) continue;
                        }

                        catch (Exception ex)
                        {
                            continue;
                        }

                        LicenseData ld = new LicenseData();
                        ld.Key = (string)row[0];
                        try
                        {
                            // A missing status cell leaves Status null.
                            ld.Status = (string)row[1];
                        }
                        catch (Exception ex)
                        {
                        }


                        //licensing type
                        try
                        {
                            // Case is ignored, so "s" and "S" both give Standard; a null or absent
                            // cell throws and is caught as NonDefined.
                            switch (((string)row[2]).ToUpper())
                            {
                                case "B":
                                    ld.Type = LicType.Basic;
                                    break;
                                case "S":
                                    ld.Type = LicType.Standard;
                                    break;
                                case "U":
                                    ld.Type = LicType.Unlimited;
                                    break;
                                default:
                                    ld.Type = LicType.NonDefined;
                                    break;
                            }

                        }
                        catch (Exception ex)
                        {
                            ld.Type = LicType.NonDefined;
                        }


                        // With no server name, Server stays null and column D is neither read nor
                        // written.
                        if (!string.IsNullOrEmpty(server))
                        {
                            // A row that already holds a server keeps it, even when it differs
                            // from the one passed in; comparing the two is left to the caller.
                            if ((row.Count >= 4) && (row[3] != null) && (!string.IsNullOrEmpty((string)row[3]))) //licence was locked to a server
                            {
                                ld.Server = (string)row[3];
                            }
                            else//no server - lock this license to this desktop
                            {
                                // Writes the server into the single cell D of this row, e.g. rowid
                                // 4 targets Rate!D4:D4, as RAW so Sheets stores the text
                                // unchanged.
                                SpreadsheetsResource.ValuesResource.UpdateRequest ups = service.Spreadsheets.Values.Update(new ValueRange()
                                {
                                    MajorDimension = "COLUMNS",
                                    Values = new List<IList<object>> { new List<object> { server } },
                                }, spreadsheetId, "Rate!D" + rowid.ToString() + ":D" + rowid.ToString());

                                ups.ValueInputOption = SpreadsheetsResource.ValuesResource.UpdateRequest.ValueInputOptionEnum.RAW;


                                UpdateValuesResponse res2 = ups.Execute();

                                ld.Server = server;
                            }
                        }

                        //expiry day
                        try
                        {
                            CultureInfo enUS = CultureInfo.InvariantCulture;
                            // Expects day, month and four-digit year separated by slashes. A null
                            // cell leaves the default DateTime, while a missing or unparsable cell
                            // falls through to the catch.
                            if (row[4] != null) ld.ExpiryDate = DateTime.ParseExact((string)row[4], "dd/MM/yyyy", enUS);
                        }
                        catch (Exception ex)
                        {
                            // The fallback is 30 days from the current local time.
                            ld.ExpiryDate = DateTime.Now.AddDays(30);
                        }
                        if (licdat == null)
                        {
                            licdat = new ArrayList();
                        }

                        licdat.Add(ld);

                    }
                }
                return licdat;
            }
            else
            {
                Console.WriteLine("No data found.");
                return null;
            }
        }




    }

    public class LicenseData
    {
        public string Key { get; set; }
        public string Status { get; set; }
        public LicType Type { get; set; }
        public string Server { get; set; }
        public DateTime ExpiryDate { get; set; }
    }
}
