// The library's example: what a site's page does with it, run from the console.
// mono example/bin/Debug/net48/Example.exe "CONNECTION STRING"
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using MiteTo;
using DbType = MiteTo.DbType;

class Program
{
	static void Main(string[] args)
	{
		// The web host's part: the page's response is the console, so alerts print there.
		HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(Console.Out));

		// An OLE DB connection string names a Provider.
		DbType.IsMsSql = args[0].IndexOf("Provider=", StringComparison.OrdinalIgnoreCase) < 0;
		if (DbType.IsMsSql) clsSqlConn.SqlStr = args[0]; else clsAccessConn.SqlStr = args[0];

		string[] titles = { "First", "Second", "Third" };
		if (DbType.IsMsSql)
		{
			clsSqlConn.SQLNotReturn("CREATE TABLE news (id int PRIMARY KEY, title nvarchar(100), body nvarchar(1000))");
			for (int i = 0; i < titles.Length; i++)
				clsSqlConn.Query("INSERT INTO news (id, title, body) VALUES (@id, @title, @body)", new SqlParameter("@id", i + 1),
					new SqlParameter("@title", titles[i]), new SqlParameter("@body", "<p>The <b>" + titles[i] + "</b> news.</p>"));
		}
		else
		{
			clsAccessConn.AccNotReturn("CREATE TABLE news (id INTEGER PRIMARY KEY, title TEXT(100), body MEMO)");
			clsAccessConn.AccNotReturn("INSERT INTO news (id, title, body) VALUES (1, 'First', '<p>The <b>First</b> news.</p>')");
			clsAccessConn.AccNotReturn("INSERT INTO news (id, title, body) VALUES (2, 'Second', '<p>The <b>Second</b> news.</p>')");
			clsAccessConn.AccNotReturn("INSERT INTO news (id, title, body) VALUES (3, 'Third', '<p>The <b>Third</b> news.</p>')");
		}

		string sql = "SELECT id, title, body FROM news ORDER BY id";
		string[] fields = { "id", "title" };
		// Two rows a page, page 2: of ids 1 to 3 only id 3 comes back; true asks for a DataTable.
		DataTable page = DbType.IsMsSql ? clsSqlConn.sqlPaging(sql, 2, 2, fields, true) : clsAccessConn.AccPaging(sql, 2, 2, fields, true);
		Console.WriteLine("Page 2:");
		foreach (DataRow row in page.Rows) Console.WriteLine(row["id"] + " " + row["title"]);

		DataSet all = DbType.IsMsSql ? clsSqlConn.SQLReturnDataSet(sql, "news") : clsAccessConn.AccReturnDataSet(sql, "news");
		Console.WriteLine(clsXml.DataSetToXML(all));
		// Row 0 is id 1 by the ORDER BY; tags are stripped, so this prints The First news.
		Console.WriteLine("Body: " + clsSift.siftHTML(all.Tables["news"].Rows[0]["body"].ToString()));

		// Without the flush, alerts buffered in the response may never reach the console.
		HttpContext.Current.Response.Flush();
	}
}
