/*
 * Splits the whole text into records of raw field strings, then maps each record after the first
 * onto the trimmed header names.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Reads a CSV text asset: the first row names the columns, each later row becomes a dictionary
// of column name to value (a string). Quoted fields may hold commas, line breaks and doubled quotes.
public static class TTCSVFile
{
	public static List<Dictionary<string, object>> Read(TextAsset data)
	{
		var rows = new List<Dictionary<string, object>>();
		// A leading byte order mark is removed so that it does not become part of the first column
		// name.
		List<List<string>> records = ParseRecords(data.text.TrimStart('\uFEFF'));
		// Blank lines, which parse as a record holding one empty field, are dropped before the
		// header row is taken.
		records.RemoveAll(record => record.TrueForAll(string.IsNullOrEmpty));
		if (records.Count == 0)
		{
			return rows;
		}

		List<string> header = records[0];
		for (int h = 0; h < header.Count; h++)
		{
			header[h] = header[h].Trim();
		}

		for (int r = 1; r < records.Count; r++)
		{
			List<string> record = records[r];

			var row = new Dictionary<string, object>();
			for (int h = 0; h < header.Count; h++)
			{
				// Columns with an empty name are skipped, and when a name repeats, the first
				// column with that name wins. A short record gets empty strings for its missing
				// columns.
				if (header[h].Length == 0 || row.ContainsKey(header[h]))
				{
					continue;
				}
				row[header[h]] = h < record.Count ? record[h] : string.Empty;
			}
			rows.Add(row);
		}

		return rows;
	}

	static List<List<string>> ParseRecords(string text)
	{
		var records = new List<List<string>>();
		var record = new List<string>();
		var field = new StringBuilder();
		bool inQuotes = false;

		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];

			if (inQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					field.Append(c);
				}
				continue;
			}

			switch (c)
			{
				case '"':
					inQuotes = true;
					break;

				case ',':
					record.Add(field.ToString());
					field.Length = 0;
					break;

				case '\r':
				case '\n':
					// A CR LF pair ends one record, not two.
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					record.Add(field.ToString());
					field.Length = 0;
					records.Add(record);
					record = new List<string>();
					break;

				default:
					field.Append(c);
					break;
			}
		}

		// Text without a final line break still yields its last record. A trailing line break adds
		// nothing here.
		if (field.Length > 0 || record.Count > 0)
		{
			record.Add(field.ToString());
			records.Add(record);
		}

		return records;
	}
}
