// Stand-in for the Jet OLE DB provider (System.Data.OleDb), which is Windows-only and which Mono does not
// implement. It hands the SQL on to SQLite through Mono.Data.Sqlite: the Access connection string's
// Data Source names the SQLite database file. Only the members that clsAccessConn calls are here.
using System.Data.Common;
using Mono.Data.Sqlite;
namespace System.Data.OleDb
{
	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection Inner;
		public OleDbConnection(string connectionString)
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
			Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = (string)builder["Data Source"] }.ConnectionString);
		}
		public ConnectionState State { get { return Inner.State; } }
		public void Open() { Inner.Open(); }
		public void Close() { Inner.Close(); }
		public void Dispose() { Inner.Dispose(); }
	}

	public class OleDbCommand
	{
		SqliteCommand Inner;
		public OleDbCommand(string cmdText, OleDbConnection connection) { Inner = new SqliteCommand(cmdText, connection.Inner); }
		public int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }
		public OleDbDataReader ExecuteReader() { return new OleDbDataReader(Inner.ExecuteReader()); }
	}

	public class OleDbDataReader
	{
		SqliteDataReader Inner;
		internal OleDbDataReader(SqliteDataReader reader) { Inner = reader; }
		public bool Read() { return Inner.Read(); }
		public object this[string name] { get { return Inner[name]; } }
	}

	public class OleDbDataAdapter
	{
		SqliteDataAdapter Inner;
		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) { Inner = new SqliteDataAdapter(selectCommandText, selectConnection.Inner); }
		public int Fill(DataSet dataSet, string srcTable) { return Inner.Fill(dataSet, srcTable); }
	}
}
