// Stand-in for the maker's data framework (namespace Data): the table database, the string table and the TSV reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Data
{
	// Loaded tables by type; a table is made (and loads itself) on first request.
	public class Database
	{
		static Database s_instance;
		readonly Dictionary<Type, object> m_tables = new Dictionary<Type, object>();

		public static Database Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new Database();
				}
				return s_instance;
			}
		}

		public T GetData<T>() where T : class, new()
		{
			object table;
			if (!m_tables.TryGetValue(typeof(T), out table))
			{
				table = new T();
				m_tables[typeof(T)] = table;
			}
			return (T)table;
		}
	}

	// English texts by key, read from the game's Resources/Data/StringTable.tsv (header row, then key<TAB>text).
	public class StringTableData
	{
		const string ResourcePath = "Data/StringTable";
		readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();

		public StringTableData()
		{
			TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
			if (asset == null)
			{
				Debug.LogWarning("String table not found: Resources/" + ResourcePath);
				return;
			}
			var tsv = new TSVFileReader(asset.text, true);
			for (int row = 0; row < tsv.NumRows; row++)
			{
				string key = tsv.GetString(row, 0);
				if (key.Length > 0)
				{
					m_texts[key] = tsv.GetString(row, 1);
				}
			}
		}

		// The text for the key, or the key itself when the table has none.
		public string Translate(string key)
		{
			string text;
			return m_texts.TryGetValue(key, out text) ? text : key;
		}

		public string TranslateWithParameter(string key, object[] parameters)
		{
			return string.Format(Translate(key), parameters);
		}
	}

	// Tab-separated text: rows of cells, optionally after a header row; blank lines are skipped.
	public class TSVFileReader
	{
		readonly List<string[]> m_rows = new List<string[]>();
		readonly int m_numColumns;

		public TSVFileReader(string text, bool hasHeader)
		{
			bool headerSkipped = !hasHeader;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Trim().Length == 0)
				{
					continue;
				}
				string[] cells = line.Split('\t');
				m_numColumns = Math.Max(m_numColumns, cells.Length);
				if (!headerSkipped)
				{
					headerSkipped = true;
					continue;
				}
				m_rows.Add(cells);
			}
		}

		public int NumRows
		{
			get { return m_rows.Count; }
		}

		public int NumColumns
		{
			get { return m_numColumns; }
		}

		// An empty string for a cell the row does not have.
		public string GetString(int row, int column)
		{
			string[] cells = m_rows[row];
			return column < cells.Length ? cells[column] : string.Empty;
		}

		// 0 for a cell that is not a whole number.
		public int GetInt(int row, int column)
		{
			int value;
			return int.TryParse(GetString(row, column).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}
}
