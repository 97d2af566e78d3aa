/*
 * Holds a named value next to a static lookup table loaded from an embedded semicolon-separated
 * resource. readPrsTableFromResource must run first. It fills the shared column-index and row
 * dictionaries that every constructor checks and every lookup reads, so one table serves all
 * instances. Each instance is bound to one row key at construction and carries a Value that
 * callers set. Its getters read cells from that row by column name, with columns "p0" and "bMax"
 * returned as lower and upper borders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace NormeZo
{
    class PrsValue
    {
        /// <summary>
        /// Maps each header name after the key column to its zero-based position in the value
        /// arrays of _prsTable.
        /// </summary>
        static Dictionary<string, int> _prsTableColumnIndex = null;
        /// <summary>
        /// Maps each row key from the first column to that row's parsed numbers; one table is
        /// shared by all instances.
        /// </summary>
        static Dictionary<string, double[]> _prsTable = null;
        
        string _identifier = "";

        public double Value { get; set; }
        
        public PrsValue(string identifier)
        {
            if (_prsTable == null)
            {
                throw new Exception("PrsValue: PRS table not yet initialized. Initialize it before call of contructor.");
            }
            if (!_prsTable.ContainsKey(identifier))
            {
                throw new Exception("PrsValue: identifier " + identifier + " doesn't exist in table");
            }
            _identifier = identifier;
            // -1 marks a value that no caller has assigned yet.
            Value = -1;
        }

        public string ID
        {
            get { return _identifier; }
        }

        public override string ToString()
        {
            return String.Format("{0}: value={1}", _identifier, Value);
        }

        //------------------------------------------------------------------
        // Static functions
        //------------------------------------------------------------------
        public static void readPrsTableFromResource()
        {
            // wee need a dot as the decimal separator
            NumberFormatInfo numberFormat = (new CultureInfo("en-US", false)).NumberFormat;
            string text = (new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("NormeZo.Analyse.param.txt"))).ReadToEnd();

            // Both Windows and Unix line endings split lines, and empty entries are kept.
            string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            _prsTableColumnIndex = new Dictionary<string, int>();
            _prsTable = new Dictionary<string, double[]>();
            int nbColumns = 0;
            
            for (int i = 0; i < lines.Length; i++)
            {
                string[] val = lines[i].Split(new char[] { ';' });
                // The first line is the header. Its names must be unique, or Dictionary.Add
                // throws.
                if (i == 0)
                {
                    nbColumns = val.Length;
                    int colIndex = 0;
                    for (int j = 1; j < val.Length; j++) // start index must be one because first column is key
                    {
                        _prsTableColumnIndex.Add(val[j], colIndex);
                        colIndex++;
                    }
                }
                else
                {
                    string key = null;
                    // Sized to the header's full field count, which includes the key column. So
                    // when a row has as many fields as the header, the last slot stays 0.
                    double[] prsLine = new double[nbColumns];

                    int colIndex = 0;
                    foreach (string v in val)
                    {
                        if (key == null)
                        {
                            key = v;
                        }
                        else
                        {
                            try
                            {
                                prsLine[colIndex] = Double.Parse(v, numberFormat);
                            }
                            catch
                            {
                                // A cell that doesn't parse as a number, such as an empty one, is
                                // stored as 0 instead of stopping the load.
                                prsLine[colIndex] = 0;
                            }
                            colIndex++;
                        }
                    }
                    // Adding a key that already exists throws, so row keys must be unique.
                    _prsTable.Add(key, prsLine);
                }
            }
        }


        //------------------------------------------------------------------
        // Member functions
        //------------------------------------------------------------------
        public double getValueFromTable(string key)
        {
            if (_prsTableColumnIndex == null)
            {
                throw new Exception("PrsValue.getValueFromTable : PRS table not yet initialized. Initialize it before call of contructor.");
            }
            if (!_prsTableColumnIndex.ContainsKey(key))
            {
                throw new Exception("PrsValue.getValueFromTable : key " + key + " doesn't exist in column index table");
            }
            // Example: with header key;p0;p95;bMax, "p95" maps to index 1. The cell is then read
            // from the row this instance was constructed with, which the constructor has already
            // checked exists.
            int ixValue = _prsTableColumnIndex[key];
            return _prsTable[_identifier][ixValue];
        }

        internal double getValueOfPercent(string key)
        {
            return getValueFromTable(key);
        }

        internal double getLowerBorder()
        {
            string key = "p0";
            return getValueFromTable(key);
        }

        internal double getUpperBorder()
        {
            string key = "bMax";
            return getValueFromTable(key);
        }

    }
}
