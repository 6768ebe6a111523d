/*
 * A dictionary of strings whose Put converts any value to text and skips entries that would be
 * empty, returning the value previously stored under the key.
 */
using System;
using System.Collections.Generic;

namespace Com.Fenrofen.OpenApi.Utils
{
    public class FenrofenHashMap : Dictionary<string, string>
    {
        private static long serialVersionUID = 8026336190683519216L;
        
        public FenrofenHashMap() : base() { }

        /// <summary>
        /// Every branch calls Convert.ToString, which uses the current culture, so 1.5 may become
        /// "1,5" and DateTime text varies by culture. A null value stays null.
        /// </summary>
        public string Put(string key, Object value)
        {
            string val;
            if (value == null)
            {
                val = null;
            }
            else if (value is string)
            {
                val = (string)value;
            }
            else if (value is Int32)
            {
                val = Convert.ToString(value);
            }
            else if (value is Int64)
            {
                val = Convert.ToString(value);
            }
            else if (value is float)
            {
                val = Convert.ToString(value);
            }
            else if (value is double)
            {
                val = Convert.ToString(value);
            }
            else if (value is bool)
            {
                val = Convert.ToString(value);
            }
            else if (value is DateTime)
            {
                val = Convert.ToString(value);
            }
            else
            {
                val = Convert.ToString(value);
            }

            return Put(key, val);
        }

        /// <summary>
        /// Ignores a null or empty key and an empty value, returning null; a null value is stored.
        /// The indexer overwrites an existing key instead of throwing, so Put("a","1") followed by
        /// Put("a","2") returns "1".
        /// </summary>
        public string Put(string key, string value)
        {
            if (!string.IsNullOrEmpty(key) && !string.Equals(value, string.Empty))
            {
                string previous;
                TryGetValue(key, out previous);
                this[key] = value;
                return previous;
            }
            return null;
        }
    }
}
