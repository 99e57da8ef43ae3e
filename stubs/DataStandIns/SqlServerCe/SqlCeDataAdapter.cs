// Stand-in for SQL Server Compact's data adapter (System.Data.SqlServerCe): fills tables and their schema from the
// SQLite file through Mono.Data.Sqlite's adapter, with the select command's text translated like any command's.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeDataAdapter : IDisposable
	{
		public SqlCeDataAdapter()
		{
			MissingSchemaAction = MissingSchemaAction.Add;
		}

		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection) : this()
		{
			SelectCommand = new SqlCeCommand(selectCommandText, selectConnection);
		}

		public SqlCeCommand SelectCommand { get; set; }

		public MissingSchemaAction MissingSchemaAction { get; set; }

		public int Fill(DataSet dataSet, string srcTable)
		{
			return Run(adapter => adapter.Fill(dataSet, srcTable));
		}

		public int Fill(DataTable dataTable)
		{
			return Run(adapter => adapter.Fill(dataTable));
		}

		public DataTable FillSchema(DataTable dataTable, SchemaType schemaType)
		{
			return Run(adapter => adapter.FillSchema(dataTable, schemaType));
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Like any data adapter, opens a closed connection for the fill and closes it again.
		/// </summary>
		private T Run<T>(Func<SqliteDataAdapter, T> fill)
		{
			SqlCeConnection connection = SelectCommand.Connection;
			bool opened = connection.State == ConnectionState.Closed;
			if (opened)
				connection.Open();
			try
			{
				using (SqliteCommand command = SelectCommand.CreateInner())
				using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
				{
					adapter.MissingSchemaAction = MissingSchemaAction;
					return fill(adapter);
				}
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e.Message, e);
			}
			finally
			{
				if (opened)
					connection.Close();
			}
		}
	}
}
