// Stand-in for System.Data.OleDb's command and data adapter over the Access (Jet) engine: the SQL runs on the SQLite
// file through Mono.Data.Sqlite. Jet's whole numbers are at most a Long Integer (32 bits), so a column that SQLite reads
// as a 64-bit INTEGER (such as an AutoNumber key) is given as Int32, the type the Access engine gives it.
using System;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : IDisposable
	{
		private SqliteCommand m_Inner;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
			CommandType = CommandType.Text;
		}

		public string CommandText { get; set; }

		public CommandType CommandType { get; set; }

		public OleDbConnection Connection { get; set; }

		/// <summary>
		/// The reader stays open until it or the connection is closed.
		/// </summary>
		public DbDataReader ExecuteReader()
		{
			try
			{
				m_Inner = new SqliteCommand(CommandText, Connection.Inner);
				return m_Inner.ExecuteReader();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public void Dispose()
		{
			if (m_Inner != null)
				m_Inner.Dispose();
		}
	}

	public sealed class OleDbDataAdapter : IDisposable
	{
		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public OleDbCommand SelectCommand { get; set; }

		/// <summary>
		/// Fills the rows into columns of the types Jet gives, without the key and length constraints (as a plain fill).
		/// </summary>
		public int Fill(DataTable dataTable)
		{
			if (dataTable.Columns.Count == 0)
			{
				foreach (DataColumn column in FillSchema(new DataTable(), SchemaType.Source).Columns)
					dataTable.Columns.Add(column.ColumnName, column.DataType);
			}
			return Run(adapter => adapter.Fill(dataTable));
		}

		public DataTable FillSchema(DataTable dataTable, SchemaType schemaType)
		{
			DataTable schema = Run(adapter => adapter.FillSchema(dataTable, schemaType));
			foreach (DataColumn column in schema.Columns)
			{
				if (column.DataType == typeof(long))
					column.DataType = typeof(int);
			}
			return schema;
		}

		public void Dispose()
		{
		}

		private T Run<T>(Func<SqliteDataAdapter, T> fill)
		{
			try
			{
				using (SqliteCommand command = new SqliteCommand(SelectCommand.CommandText, SelectCommand.Connection.Inner))
				using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
				{
					return fill(adapter);
				}
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}
	}
}
