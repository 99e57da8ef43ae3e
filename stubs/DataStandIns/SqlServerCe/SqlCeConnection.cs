// Stand-in for SQL Server Compact's connection, engine and error (System.Data.SqlServerCe): a ".sdf" given to it is a
// SQLite file, opened through Mono.Data.Sqlite. "|DataDirectory|" expands as the real engine does: to the application
// domain's DataDirectory, else the program's folder; a path after it that is already absolute is taken as it is.
using System;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeConnection : IDisposable
	{
		internal readonly SqliteConnection Inner;
		private readonly string m_Path;

		public SqlCeConnection(string connectionString)
		{
			m_Path = DataSourcePath(connectionString);
			Inner = new SqliteConnection("Data Source=" + m_Path);
		}

		public ConnectionState State
		{
			get { return Inner.State; }
		}

		/// <summary>
		/// The real engine opens only an existing database file; SQLite would create an empty one instead.
		/// </summary>
		public void Open()
		{
			if (!File.Exists(m_Path))
				throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + m_Path + " ]", null);
			try
			{
				Inner.Open();
			}
			catch (SqliteException e)
			{
				throw new SqlCeException(e.Message, e);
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

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(null, this);
		}

		internal static string DataSourcePath(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			string path = Convert.ToString(builder["Data Source"]).Trim();
			const string dataDirectory = "|DataDirectory|";
			if (path.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
			{
				string root = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
				if (string.IsNullOrEmpty(root))
					root = AppDomain.CurrentDomain.BaseDirectory;
				path = Path.Combine(root, path.Substring(dataDirectory.Length).TrimStart('\\'));
			}
			return path;
		}
	}

	public class SqlCeEngine : IDisposable
	{
		private readonly string m_Path;

		public SqlCeEngine(string connectionString)
		{
			m_Path = SqlCeConnection.DataSourcePath(connectionString);
		}

		/// <summary>
		/// Creates an empty database file; like the real engine it refuses to overwrite one.
		/// </summary>
		public void CreateDatabase()
		{
			if (File.Exists(m_Path))
				throw new SqlCeException("The database file already exists. [ Data Source = " + m_Path + " ]", null);
			try
			{
				SqliteConnection.CreateFile(m_Path);
			}
			catch (Exception e)
			{
				throw new SqlCeException(e.Message, e);
			}
		}

		public void Dispose()
		{
		}
	}

	public class SqlCeException : DbException
	{
		public SqlCeException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
