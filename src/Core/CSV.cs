using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// A table read from separated text: header rows skipped, row 0 is the first data row, a missing
	/// cell reads as "" and trailing blank rows are dropped. With ',' as separator a cell may be
	/// quoted ("a, b" and "" for a quote inside); tab-separated text has no quoting, as the
	/// spreadsheet's TSV export writes it.
	/// </summary>
	public class CSV
	{
		private readonly List<string[]> rows;

		public CSV(string text, int columns, int headerRows, char separator)
		{
			List<string[]> all = Parse(text ?? string.Empty, separator);
			while (all.Count > 0 && all[all.Count - 1].All(string.IsNullOrEmpty))
			{
				all.RemoveAt(all.Count - 1);
			}
			rows = all.Skip(headerRows).ToList();
		}

		/// <summary>
		/// Reads the bundled file Resources/&lt;name&gt;.
		/// </summary>
		public static CSV FromFile(string name, int columns, int headerRows, char separator)
		{
			TextAsset file = Resources.Load(name) as TextAsset;
			if (file == null)
			{
				throw new Exception("Data file not found: " + name);
			}
			return new CSV(file.text, columns, headerRows, separator);
		}

		public int RowCount()
		{
			return rows.Count;
		}

		public string this[int row, int column]
		{
			get
			{
				string[] cells = rows[row];
				return column < cells.Length ? cells[column] : string.Empty;
			}
		}

		private static List<string[]> Parse(string text, char separator)
		{
			bool quoting = separator == ',';
			List<string[]> result = new List<string[]>();
			List<string> cells = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool inQuotes = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (inQuotes)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else if (c == '"')
					{
						inQuotes = false;
					}
					else
					{
						cell.Append(c);
					}
				}
				else if (quoting && c == '"' && cell.Length == 0)
				{
					inQuotes = true;
				}
				else if (c == separator)
				{
					cells.Add(cell.ToString());
					cell.Clear();
				}
				else if (c == '\n')
				{
					cells.Add(cell.ToString());
					cell.Clear();
					result.Add(cells.ToArray());
					cells.Clear();
				}
				else if (c != '\r')
				{
					cell.Append(c);
				}
			}
			if (inQuotes)
			{
				throw new FormatException("A quoted cell is not closed.");
			}
			if (cell.Length > 0 || cells.Count > 0)
			{
				cells.Add(cell.ToString());
				result.Add(cells.ToArray());
			}
			return result;
		}
	}
}
