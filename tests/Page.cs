using System;
using System.IO;
using System.Web;
using Xunit;

// The library's classes keep their state in statics (SqlStr, the Access connection, HttpContext.Current).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiteTo.Tests
{
	static class Page
	{
		// As a host does: the application's virtual and physical paths, which System.Web's configuration reads
		// (without them DataSet.ReadXml fails once a hand-made HttpContext has been used).
		static Page()
		{
			AppDomain.CurrentDomain.SetData(".appVPath", "/");
			AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
		}

		// Does the web host's part around one call: HttpContext.Current over a StringWriter. Returns the alerts written.
		public static string Alerts(Action call)
		{
			var writer = new StringWriter();
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(writer));
			try
			{
				call();
				HttpContext.Current.Response.Flush();
			}
			finally
			{
				HttpContext.Current = null;
			}
			return writer.ToString();
		}
	}
}
