// Stand-in for the Access (Jet) engine behind System.Data.OleDb's connection: an ".mdb" given to it is a SQLite file,
// opened through Mono.Data.Sqlite, whatever provider the connection string names. Its schema tables (Tables, Columns,
// Primary_Keys) are read from SQLite's catalog, with the OLE DB columns the callers read, filtered by the restrictions.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : IDisposable
	{
		internal readonly SqliteConnection Inner;
		private readonly string m_Path;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			m_Path = Convert.ToString(builder["Data Source"]).Trim();
			Inner = new SqliteConnection("Data Source=" + m_Path);
		}

		/// <summary>
		/// Jet opens only an existing database file; SQLite would create an empty one instead.
		/// </summary>
		public void Open()
		{
			if (!File.Exists(m_Path))
				throw new OleDbException("Could not find file '" + m_Path + "'.", null);
			try
			{
				Inner.Open();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public void Close()
		{
			Inner.Close();
		}

		public void Dispose()
		{
			Inner.Dispose();
		}

		public OleDbCommand CreateCommand()
		{
			return new OleDbCommand(null, this);
		}

		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			DataTable result = new DataTable();
			// These rowsets carry only these columns and the few added below, unlike OLE DB's,
			// which also have columns such as TABLE_GUID, DESCRIPTION or COLUMN_GUID; a
			// restriction still filters by column position.
			result.Columns.Add("TABLE_CATALOG");
			result.Columns.Add("TABLE_SCHEMA");
			result.Columns.Add("TABLE_NAME");
			try
			{
				List<string[]> tables = Rows("SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') ORDER BY name", null);
				if (schema == OleDbSchemaGuid.Tables)
				{
					result.Columns.Add("TABLE_TYPE");
					foreach (string[] table in tables)
						result.Rows.Add(null, null, table[0], table[0].StartsWith("sqlite_") ? "SYSTEM TABLE" : table[1] == "view" ? "VIEW" : "TABLE");
				}
				else if (schema == OleDbSchemaGuid.Columns)
				{
					result.Columns.Add("COLUMN_NAME");
					result.Columns.Add("ORDINAL_POSITION", typeof(long));
					result.Columns.Add("COLUMN_HASDEFAULT", typeof(bool));
					result.Columns.Add("COLUMN_DEFAULT");
					result.Columns.Add("IS_NULLABLE", typeof(bool));
					result.Columns.Add("NUMERIC_PRECISION", typeof(long));
					result.Columns.Add("NUMERIC_SCALE", typeof(long));
					foreach (string[] table in tables)
					{
						foreach (string[] column in Rows("SELECT name, cid + 1, dflt_value, \"notnull\" = 0 AND pk = 0, type FROM pragma_table_info(@table) ORDER BY cid", table[0]))
						{
							// Precision and scale as a declared type such as DECIMAL(10, 3) gives them.
							Match numeric = Regex.Match(column[4] ?? string.Empty, @"\(\s*(\d+)\s*,\s*(\d+)\s*\)");
							result.Rows.Add(null, null, table[0], column[0], long.Parse(column[1]), column[2] != null, column[2], column[3] == "1",
								numeric.Success ? (object)long.Parse(numeric.Groups[1].Value) : DBNull.Value,
								numeric.Success ? (object)long.Parse(numeric.Groups[2].Value) : DBNull.Value);
						}
					}
				}
				else if (schema == OleDbSchemaGuid.Primary_Keys)
				{
					result.Columns.Add("COLUMN_NAME");
					result.Columns.Add("ORDINAL", typeof(long));
					result.Columns.Add("PK_NAME");
					foreach (string[] table in tables)
					{
						// PK_NAME is always "PrimaryKey" in this stub, whereas Jet gives the name
						// of the table's own key index.
						foreach (string[] column in Rows("SELECT name, pk FROM pragma_table_info(@table) WHERE pk > 0 ORDER BY pk", table[0]))
							result.Rows.Add(null, null, table[0], column[0], long.Parse(column[1]), "PrimaryKey");
					}
				}
				else
				{
					throw new ArgumentException("The stand-in has no schema table " + schema + ".");
				}
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}

			for (int i = 0; restrictions != null && i < restrictions.Length; i++)
			{
				if (restrictions[i] == null)
					continue;
				for (int r = result.Rows.Count - 1; r >= 0; r--)
				{
					if (!Convert.ToString(result.Rows[r][i]).Equals(Convert.ToString(restrictions[i]), StringComparison.OrdinalIgnoreCase))
						result.Rows.RemoveAt(r);
				}
			}
			return result;
		}

		private List<string[]> Rows(string sql, string table)
		{
			List<string[]> rows = new List<string[]>();
			using (SqliteCommand command = new SqliteCommand(sql, Inner))
			{
				if (table != null)
					command.Parameters.AddWithValue("@table", table);
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						string[] row = new string[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
						rows.Add(row);
					}
				}
			}
			return rows;
		}
	}

	/// <summary>
	/// The OLE DB schema rowsets the callers ask for (the GUIDs are those of the OLE DB specification).
	/// </summary>
	public static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Primary_Keys = new Guid("c8b522c5-5cf3-11ce-ade5-00aa0044773d");
	}

	public sealed class OleDbException : DbException
	{
		internal OleDbException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
