using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace SOLDANO
{
    public class CSVData
    {
        /// <summary>
        /// Each cell value is a bool, a double or a string, as typed by CSVReader.ReadLine.
        /// </summary>
        private Dictionary<string, object> data;

        public CSVData(Dictionary<string, object> data)
        {
            this.data = data;
        }

        public IEnumerable<string> GetKeys() { return this.data.Keys; }
        public int GetKeyCount() { return this.data != null ? this.data.Count : 0; }
        public void Set(string key, object value) { this.data[key] = value; }
        public bool ContainsKey(string key) { return this.data.ContainsKey(key); }

        public string this[string key]
        {
            get
            {
                try
                {
                    // The stored value comes back through ToString, so a parsed cell does not
                    // round-trip as written: "true" returns "True" and "007" returns "7". A
                    // missing column yields "#ERROR" instead of throwing.
                    return this.data.ContainsKey(key) ? this.data[key].ToString() : "#ERROR";
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("[CSVData] Exception when fetching '" + key + "':" + ex.Message);

                    return "#ERROR";
                }
            }
        }

        public string StringValue(string key)
        {
            // This is a direct cast, so it throws if the key is missing or if the cell was parsed
            // as a bool or a number.
            return (string)this.data[key];
        }

        public double DoubleValue(string key)
        {
            // A missing key throws here, before the try block, instead of returning 0.
            object value = data[key];
            // ReadLine keeps a blank cell as an empty string, and such a cell reads as 0.
            if (value.GetType() == typeof(string) && string.IsNullOrEmpty((string)value))
            {
                return 0;
            }
            
            try
            {
                // Only a cell already parsed as a double unboxes here. A non-numeric string or a
                // bool fails the cast and ends in the catch.
                return (double)data[key];
            }
            catch (Exception)
            {
                Debug.LogWarning("[CSVData] Failed to extract " + key + " of value " + data[key] + " as double.");
                return 0;
            }
        }

        public int IntValue(string key)
        {
            object value = data[key];
            if (value.GetType() == typeof(string) && string.IsNullOrEmpty((string)value))
            {
                return 0;
            }

            try
            {
                // The value unboxes as a double and then truncates toward zero: 3.9 gives 3 and
                // -2.5 gives -2.
                return (int)(double)data[key];
            }
            catch (Exception)
            {
                Debug.LogWarning("[CSVData] Failed to extract " + key + " of value " + data[key] + " as int.");

                return 0;
            }
        }

        public bool BoolValue(string key)
        {
            try
            {
                object value = data[key];
                if (value.GetType() == typeof(bool))
                {
                    return (bool)data[key];
                }
                else if (value.GetType() == typeof(double))
                {
                    return (double)value != 0;
                }
                else if (value.GetType() == typeof(string))
                {
                    // Only the first letter counts, so "Yes" and "T" read as true and "No" as
                    // false. An empty string throws on the index and ends in the catch, which
                    // returns false.
                    char c = ((string)value)[0];
                    return c == 'T' || c == 't' || c == 'Y' || c == 'y';
                }
            }
            catch (Exception)
            {
                Debug.LogWarning("[CSVData] Failed to extract " + key + " of value " + data[key] +  " as bool.");
            }

            return false;
        }
    }

    public class CSVReader
    {
        public List<CSVData> data { get; protected set; }

        private List<string> header;

        public CSVReader(string path)
        {
            data = new List<CSVData>();
            fgCSVReader.LoadFromFile(path, new fgCSVReader.ReadLineDelegate(this.ReadLine));
        }

        public CSVReader(byte[] bytes)
        {
            data = new List<CSVData>();
            fgCSVReader.LoadFromString(System.Text.Encoding.UTF8.GetString(bytes), new fgCSVReader.ReadLineDelegate(this.ReadLine));
        }

        private void ReadLine(int line_index, List<string> line)
        {
            // Header
            if (line_index == 0)
            {
                header = new List<string>(line);
            }
            else
            {
                // Every data row must have exactly as many cells as the header. A mismatch aborts
                // the whole load with an exception.
                if (line.Count != header.Count)
                    throw new Exception("Bad CSV format.");

                Dictionary<string, object> parsed = new Dictionary<string, object>();
                for (int i = 0; i < header.Count; i++)
                {
                    string col_name = header[i];
                    string col_val = line[i];

                    bool b_val;
                    double d_val;
                    object obj;

                    // bool.TryParse ignores case, so "TRUE" becomes a bool before the number
                    // check. The double parse uses the invariant culture and allows thousands
                    // separators, so "1,200" becomes 1200.0 on any machine. Anything else,
                    // including an empty cell, stays a string.
                    if (bool.TryParse(col_val, out b_val))
                        obj = b_val;
                    else if (double.TryParse(col_val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d_val))
                        obj = d_val;
                    else
                        obj = col_val;

                    // Duplicate header names collapse to one key, and the rightmost column's value
                    // wins.
                    parsed[col_name] = obj;
                }

                this.data.Add(new CSVData(parsed));
            }
        }
    }
}
