/*
 * Parses semicolon-separated key=value text into a table and writes it back out, optionally hiding
 * password values. Keys are trimmed and lowercased both when stored and when looked up, so "
 * Server" and "SERVER" name the same entry. A later value for a key replaces the earlier one.
 */
using System;
using System.Collections;
using System.Text;

namespace Oblafen.Utilities
{
    public class ConnectionStringBuilder
    {
		#region Private Fields

		private static readonly string PASSWORD_MASK = "******";

		/// <summary>
		/// Maps each cleaned key to its value string; values are kept exactly as given and are not
		/// trimmed.
		/// </summary>
		private Hashtable m_PropertyValues;

		#endregion Private Fields

		#region Public Constructors

		public ConnectionStringBuilder()
        {
			m_PropertyValues = new Hashtable();
		}

        public ConnectionStringBuilder(string initialString)
            : this()
        {
			Add(initialString);
		}

		#endregion Public Constructors

		#region Public Properties

		public int Count
		{
			get
			{
				return m_PropertyValues.Keys.Count;
			}
		}

		public string this[string key]
		{
			get
			{
				CleanKey(ref key);
				// Returns null when the key is absent; a null key fails in Trim.
				return m_PropertyValues[key] as string;
			}
		}

		#endregion Public Properties

		#region Public Methods

		public int Add(string propertyString)
		{
			int addedPropertys = 0;
			if (propertyString == null)
			{
				return 0;
			}
			// Example: "Server=a; Pwd=x=y;;Empty=" stores server=a and pwd=x=y. The empty segment,
			// the empty value and any segment without '=' are skipped, so this returns 2.
			string[] propertys = propertyString.Split(';');
			foreach (string s in propertys)
			{
				if (s == "") { continue; }
				string[] p = s.Split(new char[] { '=' }, 2);
				if (p.Length == 2)
				{
					CleanKey(ref p[0]);
					if (p[0].Length != 0 && p[1].Length != 0)
					{
						m_PropertyValues[p[0]] = p[1];
						addedPropertys++;
					}
				}
			}
			// Replacing an existing key still counts, so this can exceed the growth of Count.
			return addedPropertys;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Pairs come out in Hashtable order, not input order, and each ends with ';'.
			foreach (DictionaryEntry de in m_PropertyValues)
			{
				sb.Append(de.Key).Append('=').Append(de.Value).Append(';');
			}
			return sb.ToString();
		}

        public string ToString(bool maskPassword)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DictionaryEntry de in m_PropertyValues)
            {
                if (maskPassword)
                {
                    // Matches only lowercase names, which holds because Add lowercases every key.
                    if (de.Key.Equals("pwd") || de.Key.Equals("password"))
                    {
                        sb.Append(de.Key).Append('=').Append(PASSWORD_MASK).Append(';');
                        continue;
                    }
                    
                }
                sb.Append(de.Key).Append('=').Append(de.Value).Append(';');
            }
            return sb.ToString();
        }
		#endregion Public Methods

		#region Private Methods

		private void CleanKey(ref string key)
		{
			key = key.Trim();
			key = key.ToLower();
		}

		#endregion Private Methods
	}
}
