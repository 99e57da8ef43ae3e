// Stand-in for SQL Server Compact's command and its parameters (System.Data.SqlServerCe). The SQL runs for real on the
// SQLite file, with its parameters; where SQL Compact's syntax differs from SQLite's, it is translated first:
// SET IDENTITY_INSERT (SQLite always takes a given key: nothing to do), Information_Schema.Tables (sqlite_master),
// @@IDENTITY (last_insert_rowid()), SELECT TOP n (LIMIT n), a column's IDENTITY (seed, step) (INTEGER PRIMARY KEY
// AUTOINCREMENT counting from the seed; SQLite steps by one), ALTER TABLE ... ADD CONSTRAINT ... PRIMARY KEY (the table
// is rebuilt with the key), a parameter named without '@', and text such as "true" given for a BIT column (converted to
// the column's type, as SQL Compact does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeCommand : IDisposable
	{
		private static readonly Regex IdentityInsert = new Regex(@"^\s*SET\s+IDENTITY_INSERT\s", RegexOptions.IgnoreCase);
		private static readonly Regex AddPrimaryKey = new Regex(@"^\s*ALTER\s+TABLE\s+(\[[^\]]+\]|\w+)\s+ADD\s+CONSTRAINT\s+(\[[^\]]+\]|\w+)\s+PRIMARY\s+KEY\s*\(([^)]*)\)\s*$", RegexOptions.IgnoreCase);
		private static readonly Regex CreateTable = new Regex(@"^\s*CREATE\s+TABLE\s+(\[[^\]]+\]|\w+)", RegexOptions.IgnoreCase);
		private static readonly Regex Identity = new Regex(@"([(,]\s*)(\[[^\]]+\]|\w+)\s+[^,]*?\bIDENTITY\s*\(\s*(-?\d+)\s*,\s*(-?\d+)\s*\)", RegexOptions.IgnoreCase);
		private static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex Insert = new Regex(@"^\s*INSERT\s+INTO\s+(\[[^\]]+\]|\w+)\s*\(([^)]*)\)\s*VALUES\s*\(([^)]*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private readonly SqlCeParameterCollection m_Parameters = new SqlCeParameterCollection();

		public SqlCeCommand(string commandText, SqlCeConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
			CommandType = CommandType.Text;
		}

		public string CommandText { get; set; }

		public CommandType CommandType { get; set; }

		public SqlCeConnection Connection { get; set; }

		public SqlCeParameterCollection Parameters
		{
			get { return m_Parameters; }
		}

		public int ExecuteNonQuery()
		{
			return Run(command => command.ExecuteNonQuery());
		}

		public object ExecuteScalar()
		{
			return Run(command => command.ExecuteScalar());
		}

		public void Dispose()
		{
		}

		private T Run<T>(Func<SqliteCommand, T> execute)
		{
			try
			{
				if (IdentityInsert.IsMatch(CommandText))
					return default(T);

				Match key = AddPrimaryKey.Match(CommandText);
				if (key.Success)
				{
					AddKey(Unquote(key.Groups[1].Value), key.Groups[2].Value, key.Groups[3].Value);
					return default(T);
				}

				T result;
				using (SqliteCommand command = CreateInner())
				{
					result = execute(command);
				}

				Match create = CreateTable.Match(CommandText);
				Match identity = Identity.Match(CommandText);
				if (create.Success && identity.Success)
				{
					Execute("INSERT INTO sqlite_sequence (name, seq) VALUES (@name, @seq)",
						"@name", Unquote(create.Groups[1].Value), "@seq", long.Parse(identity.Groups[3].Value) - 1);
				}
				return result;
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e.Message, e);
			}
		}

		/// <summary>
		/// The SQLite command for this command's text and parameters; the data adapter runs it too.
		/// </summary>
		internal SqliteCommand CreateInner()
		{
			string sql = CommandText;
			sql = Regex.Replace(sql, @"\bInformation_Schema\.Tables\b", "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table')", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
			Match top = Top.Match(sql);
			if (top.Success)
				sql = "SELECT " + top.Groups[2].Value + " LIMIT " + top.Groups[1].Value;
			sql = Identity.Replace(sql, "$1$2 INTEGER PRIMARY KEY AUTOINCREMENT");

			HashSet<string> bitParameters = BitParameters();
			SqliteCommand command = new SqliteCommand(sql, Connection.Inner);
			foreach (KeyValuePair<string, object> parameter in m_Parameters.Items)
			{
				string name = "@:$".IndexOf(parameter.Key[0]) >= 0 ? parameter.Key : "@" + parameter.Key;
				object value = parameter.Value;
				bool flag;
				if (value is string && bitParameters.Contains(name) && bool.TryParse((string)value, out flag))
					value = flag;
				command.Parameters.AddWithValue(name, value);
			}
			return command;
		}

		/// <summary>
		/// For an INSERT with parameters, the names of the parameters that fill a BIT column.
		/// </summary>
		private HashSet<string> BitParameters()
		{
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			Match insert = Insert.Match(CommandText);
			if (!insert.Success || m_Parameters.Items.Count == 0)
				return names;

			Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			using (SqliteCommand command = new SqliteCommand("SELECT name, type FROM pragma_table_info(@table)", Connection.Inner))
			{
				command.Parameters.AddWithValue("@table", Unquote(insert.Groups[1].Value));
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
						types[reader.GetString(0)] = reader.GetString(1);
				}
			}
			string[] columns = insert.Groups[2].Value.Split(',');
			string[] values = insert.Groups[3].Value.Split(',');
			for (int i = 0; i < columns.Length && i < values.Length; i++)
			{
				string type;
				if (types.TryGetValue(Unquote(columns[i].Trim()), out type) && type.Trim().StartsWith("BIT", StringComparison.OrdinalIgnoreCase))
					names.Add(values[i].Trim());
			}
			return names;
		}

		/// <summary>
		/// SQLite can't add a primary key to a table: the table is made anew with the key and its rows are copied. A key
		/// the table already has (an IDENTITY column becomes the key when the table is made) is left as it is.
		/// </summary>
		private void AddKey(string table, string constraint, string columns)
		{
			List<string> wanted = columns.Split(',').Select(c => Unquote(c.Trim())).ToList();
			List<string> current = new List<string>();
			using (SqliteCommand command = new SqliteCommand("SELECT name FROM pragma_table_info(@table) WHERE pk > 0 ORDER BY pk", Connection.Inner))
			{
				command.Parameters.AddWithValue("@table", table);
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
						current.Add(reader.GetString(0));
				}
			}
			if (current.Count > 0)
			{
				if (current.SequenceEqual(wanted, StringComparer.OrdinalIgnoreCase))
					return;
				throw new SqlCeException("The table already has a primary key. [ " + table + " ]", null);
			}

			string create;
			using (SqliteCommand command = new SqliteCommand("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @table", Connection.Inner))
			{
				command.Parameters.AddWithValue("@table", table);
				create = (string)command.ExecuteScalar();
			}
			create = create.Substring(0, create.LastIndexOf(')')) + ", CONSTRAINT " + constraint + " PRIMARY KEY (" + columns + "))";

			using (SqliteTransaction transaction = Connection.Inner.BeginTransaction())
			{
				Execute("ALTER TABLE [" + table + "] RENAME TO [" + table + " without key]");
				Execute(create);
				Execute("INSERT INTO [" + table + "] SELECT * FROM [" + table + " without key]");
				Execute("DROP TABLE [" + table + " without key]");
				transaction.Commit();
			}
		}

		private void Execute(string sql, params object[] parameters)
		{
			using (SqliteCommand command = new SqliteCommand(sql, Connection.Inner))
			{
				for (int i = 0; i < parameters.Length; i += 2)
					command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
				command.ExecuteNonQuery();
			}
		}

		private static string Unquote(string name)
		{
			return name.Trim().TrimStart('[').TrimEnd(']');
		}
	}

	public class SqlCeParameterCollection
	{
		internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

		public void AddWithValue(string parameterName, object value)
		{
			Items.Add(new KeyValuePair<string, object>(parameterName, value));
		}
	}
}
