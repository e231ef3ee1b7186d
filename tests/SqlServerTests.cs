/*
 * The SqlServerStandIn fixture is shared by every test in SqlServerTests. It starts SqlServer.exe
 * on a free loopback port over a temporary database file and points clsSqlConn.SqlStr at it. Each
 * test's constructor drops and rebuilds news with three rows, so no test sees another's writes.
 * Statements pass through to SQLite, which is why the SQL uses DROP TABLE IF EXISTS and REAL and
 * the expected errors are SQLite's texts. Errors are checked in the alert scripts that Page.Alerts
 * captures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace MiteTo.Tests
{
	// Starts the stand-in SQL Server (stubs/SqlServer) on a free loopback port with a new database file.
	public class SqlServerStandIn : IDisposable
	{
		readonly string file = Path.GetTempFileName();
		readonly Process server;

		public SqlServerStandIn()
		{
			// Port 0 lets the system choose a free port, and the listener is stopped at once so
			// the server process can bind that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer.exe");
			// The quotes keep each path as one argument even if it contains spaces, and stdout is
			// redirected so the readiness line can be read.
			server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
			// Blocks until the server prints its first line, which it does only after its listener
			// has started, so later connections are accepted.
			server.StandardOutput.ReadLine();   // "listening on ..."
			// There is no Provider here; a User ID and Password are sent, but the server accepts
			// any login.
			clsSqlConn.SqlStr = "Data Source=127.0.0.1," + port + ";User ID=sa;Password=sa";
		}

		public void Dispose()
		{
			// The server's accept loop never ends on its own, and waiting for the exit lets the
			// process release the file before it is deleted.
			server.Kill();
			server.WaitForExit();
			File.Delete(file);
		}
	}

	// clsSqlConn against the stand-in; news holds ids 1 to 3.
	public class SqlServerTests : IClassFixture<SqlServerStandIn>
	{
		static readonly string[] Fields = { "id", "title" };

		public SqlServerTests(SqlServerStandIn server)
		{
			// An empty capture means none of the setup statements raised an alert.
			Assert.Equal("", Page.Alerts(() =>
			{
				clsSqlConn.SQLNotReturn("DROP TABLE IF EXISTS news");
				clsSqlConn.SQLNotReturn("CREATE TABLE news (id INTEGER PRIMARY KEY, title TEXT, score REAL)");
				// id is left out, so SQLite numbers the rows 1, 2 and 3; row 2 has a NULL score.
				clsSqlConn.SQLNotReturn("INSERT INTO news (title, score) VALUES ('a', 1.5), ('b', NULL), ('c', 3)");
			}));
		}

		static DataTable Rows(string sql)
		{
			return clsSqlConn.SQLReturnDataSet(sql, "news").Tables["news"];
		}

		[Fact]
		public void SqlNotReturnRunsTheStatementAndAlertsAnError()
		{
			Assert.Equal("", Page.Alerts(() => clsSqlConn.SQLNotReturn("DELETE FROM news WHERE id = 2")));
			Assert.Equal(2, Rows("SELECT id FROM news").Rows.Count);
			// The failure does not reach the caller as an exception; the SQLite message comes back
			// inside the alert.
			Assert.Contains("no such table: missing", Page.Alerts(() => clsSqlConn.SQLNotReturn("DELETE FROM missing")));
		}

		[Fact]
		public void ExecuteSqlTranCommitsAllStatements()
		{
			int count = 0;
			Assert.Equal("", Page.Alerts(() => count = clsSqlConn.ExecuteSqlTran(new List<string> { "INSERT INTO news (title) VALUES ('d')", "UPDATE news SET title = 'x' WHERE id = 1" })));
			Assert.Equal(2, count);
			// The inserted d gets id 4 and id 1 is renamed x, so the titles in id order are x, b,
			// c, d.
			Assert.Equal(new object[] { "x", "b", "c", "d" }, Rows("SELECT title FROM news ORDER BY id").Rows.Cast<DataRow>().Select(row => row[0]));
		}

		[Fact]
		public void ExecuteSqlTranRollsBackOnAnError()
		{
			int count = -1;
			string alert = Page.Alerts(() => count = clsSqlConn.ExecuteSqlTran(new List<string> { "INSERT INTO news (title) VALUES ('d')", "INSERT INTO missing VALUES (1)" }));
			// On failure the count is 0 and the earlier insert of d is undone along with the rest.
			Assert.Equal(0, count);
			Assert.Contains("no such table: missing", alert);
			Assert.Equal(0, Rows("SELECT id FROM news WHERE title = 'd'").Rows.Count);
		}

		[Fact]
		public void SqlReturnDataSetGivesTypedRowsAndAlertsAnError()
		{
			DataTable news = Rows("SELECT id, title, score FROM news ORDER BY id");
			Assert.Equal(3, news.Rows.Count);
			// SQLite integers travel as bigint, so id is the long 1L and not an int; reals come as
			// double and NULL as DBNull.
			Assert.Equal(1L, news.Rows[0]["id"]);
			Assert.Equal(1.5, news.Rows[0]["score"]);
			Assert.Equal(DBNull.Value, news.Rows[1]["score"]);
			Assert.Equal("c", news.Rows[2]["title"]);
			// The message is JavaScript-string-encoded inside the alert, so its line break appears
			// as \r\n and its quotes as \".
			Assert.Contains("alert(\"SQLite error\\r\\nnear \\\"SELEC\\\": syntax error", Page.Alerts(() => clsSqlConn.SQLReturnDataSet("SELEC 1", "news")));
		}

		[Fact]
		public void SqlPagingGivesOnePageAndReadsPageZeroAsOne()
		{
			// Three rows in pages of 2 leave only id 3 on page 2, returned as the string "3" in a
			// table named sqlPaging.
			DataTable page = clsSqlConn.sqlPaging("SELECT id, title FROM news ORDER BY id", 2, 2, Fields, true);
			Assert.Equal("sqlPaging", page.TableName);
			Assert.Equal(1, page.Rows.Count);
			Assert.Equal("3", page.Rows[0]["id"]);
			// With page size 0 and page 0, the result is the first row alone.
			page = clsSqlConn.sqlPaging("SELECT id, title FROM news ORDER BY id", 0, 0, Fields, true);
			Assert.Equal(1, page.Rows.Count);
			Assert.Equal("a", page.Rows[0]["title"]);
		}

		[Fact]
		public void QueryBindsTheParameters()
		{
			DataSet ds = null;
			// 5000 characters make 10000 bytes in UTF-16, which exercises the nvarchar(max)
			// chunked branch of the server's parameter reader.
			string body = new string('é', 5000);
			Assert.Equal("", Page.Alerts(() =>
			{
				clsSqlConn.Query("INSERT INTO news (id, title, score) VALUES (@id, @title, @score)", new SqlParameter("@id", 10L), new SqlParameter("@title", body), new SqlParameter("@score", 0.25));
				// Covers int, DBNull and bool values: title = NULL is never true and @flag arrives
				// as 1, so only id 10 matches; the result table is named ds.
				ds = clsSqlConn.Query("SELECT title, score FROM news WHERE id = @id OR title = @none OR @flag = 0", new SqlParameter("@id", 10), new SqlParameter("@none", DBNull.Value), new SqlParameter("@flag", true));
			}));
			DataTable rows = ds.Tables["ds"];
			Assert.Equal(1, rows.Rows.Count);
			Assert.Equal(body, rows.Rows[0]["title"]);
			Assert.Equal(0.25, rows.Rows[0]["score"]);
		}

		[Fact]
		public void RunProcedureRunsTheKeptProcedure()
		{
			// The server keeps procedure bodies itself, and CREATE PROC is matched the same way as
			// CREATE PROCEDURE.
			clsSqlConn.SQLNotReturn("CREATE PROCEDURE AddNews @title nvarchar(50) AS INSERT INTO news (title) VALUES (@title)");
			clsSqlConn.SQLNotReturn("CREATE PROC GetNews @first int AS SELECT title FROM news WHERE id >= @first ORDER BY id");
			clsSqlConn.RunProcedure("AddNews", new IDataParameter[] { new SqlParameter("@title", "d") });
			DataTable rows = clsSqlConn.RunProcedure("GetNews", new IDataParameter[] { new SqlParameter("@first", 3) }, "found").Tables["found"];
			// GetNews from id 3 gives c and then d, which AddNews just inserted with id 4.
			Assert.Equal(new object[] { "c", "d" }, new[] { rows.Rows[0][0], rows.Rows[1][0] });
			// The overload with a fifth argument is called with 5, and from id 4 only d comes
			// back.
			rows = clsSqlConn.RunProcedure("GetNews", new IDataParameter[] { new SqlParameter("@first", 4) }, "found", 5).Tables["found"];
			Assert.Equal("d", rows.Rows[0][0]);
		}
	}
}
