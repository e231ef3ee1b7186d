/*
 * xUnit builds this class once per test, so each test sets the static SqlStr to its own temporary
 * file and creates and fills news there, and Dispose removes the file afterwards. The tests cover
 * plain statements, the DataSet and string-grid reads, both paging forms, and two threads reading
 * at the same time.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using Xunit;

namespace MiteTo.Tests
{
	// clsAccessConn on a new file through the Jet OLE DB stand-in (stubs/OleDb); news holds ids 1 to 5.
	public class AccessTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName leaves an empty file, which SQLite opens as a database with no tables.
		/// </summary>
		readonly string file = Path.GetTempFileName();
		static readonly string[] Fields = { "id", "title" };

		public AccessTests()
		{
			// The Provider part is what the example checks to choose the Access path; the OleDb
			// connection reads only the Data Source part.
			clsAccessConn.SqlStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file;
			clsAccessConn.AccNotReturn("CREATE TABLE news (id INTEGER PRIMARY KEY, title TEXT)");
			for (int id = 1; id <= 5; id++) clsAccessConn.AccNotReturn("INSERT INTO news (id, title) VALUES (" + id + ", 't" + id + "')");
		}

		public void Dispose()
		{
			File.Delete(file);
		}

		[Fact]
		public void AccNotReturnRunsTheStatement()
		{
			clsAccessConn.AccNotReturn("UPDATE news SET title = 'changed' WHERE id = 2");
			// [0, 0] is the first row and first column of the string grid.
			Assert.Equal("changed", clsAccessConn.AccRetrunDataReader("SELECT title FROM news WHERE id = 2", "news")[0, 0]);
		}

		[Fact]
		public void AccReturnDataSetFillsTheNamedTable()
		{
			DataTable news = clsAccessConn.AccReturnDataSet("SELECT id, title FROM news ORDER BY id", "list").Tables["list"];
			Assert.Equal(5, news.Rows.Count);
			Assert.Equal("t5", news.Rows[4]["title"]);
		}

		[Fact]
		public void AccRetrunDataReaderGivesRowsByColumns()
		{
			string[,] rows = clsAccessConn.AccRetrunDataReader("SELECT id, title FROM news ORDER BY id", "news");
			Assert.Equal(5, rows.GetLength(0));
			Assert.Equal(2, rows.GetLength(1));
			Assert.Equal("3", rows[2, 0]);
			Assert.Equal("t3", rows[2, 1]);
		}

		[Fact]
		public void AccPagingGivesOnePageAndReadsPageZeroAsOne()
		{
			// Page 3 of size 2 holds only id 5, so row 0 is 5 and t5, and the grid's second row is
			// left null.
			string[,] page = clsAccessConn.AccPaging("SELECT * FROM news ORDER BY id", 2, 3, Fields);
			Assert.Equal("t5", page[0, 1]);
			Assert.Null(page[1, 0]);
			// Page 0 is read as page 1, giving ids 1 and 2; values come back as strings, so id is
			// compared with "1".
			DataTable first = clsAccessConn.AccPaging("SELECT * FROM news ORDER BY id", 2, 0, Fields, true);
			Assert.Equal(2, first.Rows.Count);
			Assert.Equal("1", first.Rows[0]["id"]);
			Assert.Equal("t2", first.Rows[1]["title"]);
		}

		[Fact]
		public void AccPagingIdGivesTheIdRangeAndTotal()
		{
			// Page 2 of size 2 covers ids 3 to 4, and after the bar comes the row count of the
			// whole query. Page 4 lies past the end and gives an empty range, and a query with no
			// rows gives |0.
			Assert.Equal("(id >= 3) AND (id <= 4)|5", clsAccessConn.AccPagingID("news ORDER BY id", 2, 2, "news"));
			Assert.Equal("(id >= 5) AND (id <= 5)|5", clsAccessConn.AccPagingID("news ORDER BY id", 2, 3, "news"));
			Assert.Equal("|5", clsAccessConn.AccPagingID("news ORDER BY id", 2, 4, "news"));
			Assert.Equal("|0", clsAccessConn.AccPagingID("news WHERE id > 9", 2, 1, "news"));
		}

		[Fact]
		public void TwoRequestsAtOnceEachReadTheirOwnRows()
		{
			// Both threads add to this count, so it is raised only through Interlocked.
			int faults = 0;
			ThreadStart request = () =>
			{
				for (int n = 0; n < 100; n++)
				{
					// Cycles through ids 1 to 5 so that every read has a known answer; a wrong id
					// or an exception each count as one fault.
					string id = (n % 5 + 1).ToString();
					try { if (clsAccessConn.AccRetrunDataReader("SELECT id FROM news WHERE id = " + id, "news")[0, 0] != id) Interlocked.Increment(ref faults); }
					catch (Exception) { Interlocked.Increment(ref faults); }
				}
			};
			var first = new Thread(request);
			var second = new Thread(request);
			first.Start(); second.Start();
			first.Join(); second.Join();
			Assert.Equal(0, faults);
		}
	}
}
