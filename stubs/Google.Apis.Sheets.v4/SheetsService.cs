// Stand-in for the members of Google.Apis.Sheets.v4 that RateBL calls: the spreadsheet with id X
// is the file X.json in the working directory, {"Sheet": [["A1", "B1"], ["A2"]]}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Google.Apis.Services;
using Google.Apis.Sheets.v4.Data;
using Newtonsoft.Json;

namespace Google.Apis.Sheets.v4
{
    public class SheetsService
    {
        public static class Scope
        {
            public const string Spreadsheets = "https://www.googleapis.com/auth/spreadsheets";
        }

        /// <summary>
        /// The initializer is ignored in this stub, so no credentials or HTTP client are used; the
        /// real service sends each request to the Sheets web API.
        /// </summary>
        public SheetsService(BaseClientService.Initializer initializer)
        {
            Spreadsheets = new SpreadsheetsResource();
        }

        public SpreadsheetsResource Spreadsheets { get; }
    }

    public class SpreadsheetsResource
    {
        public ValuesResource Values { get; } = new ValuesResource();

        public class ValuesResource
        {
            public GetRequest Get(string spreadsheetId, string range)
            {
                return new GetRequest(spreadsheetId, range);
            }

            public UpdateRequest Update(ValueRange body, string spreadsheetId, string range)
            {
                return new UpdateRequest(body, spreadsheetId, range);
            }

            public class GetRequest
            {
                private readonly string spreadsheetId;
                private readonly string range;

                public GetRequest(string spreadsheetId, string range)
                {
                    this.spreadsheetId = spreadsheetId;
                    this.range = range;
                }

                public ValueRange Execute()
                {
                    var area = new Area(range);
                    var rows = Area.Load(spreadsheetId)[area.Sheet];
                    var values = new List<IList<object>>();
                    for (int r = area.Row; r <= area.EndRow && r < rows.Count; r++)
                    {
                        var cells = rows[r].Where((cell, c) => c >= area.Column && c <= area.EndColumn).ToList();
                        while (cells.Count > 0 && string.IsNullOrEmpty(cells[cells.Count - 1])) cells.RemoveAt(cells.Count - 1);
                        values.Add(cells.Cast<object>().ToList());
                    }
                    while (values.Count > 0 && values[values.Count - 1].Count == 0) values.RemoveAt(values.Count - 1);
                    return new ValueRange { Values = values.Count > 0 ? values : null };
                }
            }

            public class UpdateRequest
            {
                public enum ValueInputOptionEnum
                {
                    RAW
                }

                private readonly ValueRange body;
                private readonly string spreadsheetId;
                private readonly string range;

                public UpdateRequest(ValueRange body, string spreadsheetId, string range)
                {
                    this.body = body;
                    this.spreadsheetId = spreadsheetId;
                    this.range = range;
                }

                /// <summary>
                /// In this stub the option is stored but never read, and every value is written as
                /// an invariant-culture string; in the real API it chooses whether input is stored
                /// as given or parsed as if typed by a user.
                /// </summary>
                public ValueInputOptionEnum? ValueInputOption { get; set; }

                public UpdateValuesResponse Execute()
                {
                    var area = new Area(range);
                    var sheets = Area.Load(spreadsheetId);
                    var rows = sheets[area.Sheet];
                    bool columns = body.MajorDimension == "COLUMNS";
                    for (int i = 0; i < body.Values.Count; i++)
                    {
                        for (int j = 0; j < body.Values[i].Count; j++)
                        {
                            int r = area.Row + (columns ? j : i);
                            int c = area.Column + (columns ? i : j);
                            while (rows.Count <= r) rows.Add(new List<string>());
                            while (rows[r].Count <= c) rows[r].Add("");
                            rows[r][c] = Convert.ToString(body.Values[i][j], CultureInfo.InvariantCulture);
                        }
                    }
                    File.WriteAllText(spreadsheetId + ".json", JsonConvert.SerializeObject(sheets, Formatting.Indented));
                    // Returns an empty response, whereas the real API's response reports the
                    // updated range and the counts of updated rows, columns and cells.
                    return new UpdateValuesResponse();
                }
            }
        }
    }

    // An A1 range such as "Rate!A2:E" (end row open) or "Rate!D5:D5", as 0-based bounds.
    internal class Area
    {
        public string Sheet;
        public int Row, Column, EndRow = int.MaxValue, EndColumn = int.MaxValue;

        public Area(string range)
        {
            string[] parts = range.Split('!');
            Sheet = parts[0];
            string[] cells = parts[1].Split(':');
            Parse(cells[0], ref Column, ref Row);
            Parse(cells[cells.Length - 1], ref EndColumn, ref EndRow);
        }

        private static void Parse(string cell, ref int column, ref int row)
        {
            string letters = new string(cell.TakeWhile(char.IsLetter).ToArray());
            string digits = cell.Substring(letters.Length);
            if (letters.Length > 0) column = letters.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1) - 1;
            if (digits.Length > 0) row = int.Parse(digits, CultureInfo.InvariantCulture) - 1;
        }

        public static Dictionary<string, List<List<string>>> Load(string spreadsheetId)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, List<List<string>>>>(File.ReadAllText(spreadsheetId + ".json"));
        }
    }
}

namespace Google.Apis.Sheets.v4.Data
{
    public class ValueRange
    {
        public string MajorDimension { get; set; }
        public IList<IList<object>> Values { get; set; }
    }

    public class UpdateValuesResponse
    {
    }
}
