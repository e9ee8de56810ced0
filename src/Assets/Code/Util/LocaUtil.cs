/*
 * Loads a semicolon-separated localization file into a dictionary that maps each key to its text.
 * GetTable reads the whole file and passes it to ReadRows. ReadRows splits the text into rows of
 * fields, tracking whether it is inside a quoted field. GetTable then keeps only the first two
 * fields of each row. If the file is missing, it logs a warning and returns an empty table.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace GalsaNia.BlackMirror.Util
{
	// A loca.csv holds one text a line: key;text. A field in double quotes may hold the separator,
	// line breaks and doubled quotes (""), as in any CSV; further fields of a line are ignored.
	public static class LocaUtil
	{
		private const char SEPARATOR = ';';
		private const char QUOTE = '"';

		public static Dictionary<string, string> GetTable(string path)
		{
			var table = new Dictionary<string, string>();
			if (!File.Exists(path))
			{
				Debug.LogWarning("Localization table not found: " + path);
				return table;
			}

			foreach (var row in ReadRows(File.ReadAllText(path)))
			{
				// Blank lines and lines without a separator give a single-field row and are
				// skipped.
				if (row.Count < 2)
				{
					continue;
				}

				var key = row[0].Trim();
				if (key.Length > 0)
				{
					// Only the key is trimmed. A later duplicate key overwrites the earlier one:
					// "a;x" then "a;y" leaves "y".
					table[key] = row[1];
				}
			}
			return table;
		}

		private static List<List<string>> ReadRows(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			var quoted = false;

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c != QUOTE)
					{
						field.Append(c);
					}
					else if (i + 1 < text.Length && text[i + 1] == QUOTE)
					{
						// A doubled quote inside quotes yields one quote, so "a""b" reads as a"b.
						field.Append(QUOTE);
						i++;
					}
					else
					{
						// A closing quote only ends quoted mode. Characters after it still go into
						// the same field until the next separator.
						quoted = false;
					}
				}
				else if (c == QUOTE && field.Length == 0)
				{
					// A quote opens quoted mode only at the very start of a field. A quote in
					// mid-field is kept as text.
					quoted = true;
				}
				else if (c == SEPARATOR)
				{
					row.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == '\r' || c == '\n')
				{
					// CRLF counts as one line end, so no empty row appears between its two
					// characters.
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					row.Add(field.ToString());
					field.Length = 0;
					rows.Add(row);
					row = new List<string>();
				}
				else
				{
					field.Append(c);
				}
			}

			// Keeps a last line that has no trailing line break. A file ending in a line break
			// adds no empty row.
			if (field.Length > 0 || row.Count > 0)
			{
				row.Add(field.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
