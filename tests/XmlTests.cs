/*
 * These tests move clsXml data between XML text, DataSet and files. Errors are read from the alert
 * that the library writes, since the call itself does not throw.
 */
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace MiteTo.Tests
{
	public class XmlTests
	{
		/// <summary>
		/// Each item element becomes a row of a table named item, with one column per child
		/// element.
		/// </summary>
		const string News = "<news><item><id>1</id><title>a</title></item><item><id>2</id><title>b</title></item></news>";

		[Fact]
		public void XmlToDataSetReadsTheRows()
		{
			DataTable items = null;
			Assert.Equal("", Page.Alerts(() => items = clsXml.XMLToDataSet(News).Tables["item"]));
			Assert.Equal(2, items.Rows.Count);
			Assert.Equal("b", items.Rows[1]["title"]);
		}

		[Fact]
		public void BrokenXmlAlertsTheError()
		{
			string alert = Page.Alerts(() => clsXml.XMLToDataSet("<news><item>"));
			Assert.StartsWith("<script type=\"text/javascript\">alert(", alert);
			// The parser's message about the unexpected end of the file is carried into the alert.
			Assert.Contains("end of file", alert);
		}

		[Fact]
		public void DataSetToXmlWritesTheRows()
		{
			string xml = null;
			Assert.Equal("", Page.Alerts(() => xml = clsXml.DataSetToXML(clsXml.XMLToDataSet(News))));
			Assert.Contains("<title>b</title>", xml);
		}

		[Fact]
		public void DataSetToXmlFileWritesAFileThatReadsBack()
		{
			string file = Path.GetTempFileName();
			// The é checks that non-ASCII text survives writing the file and reading it back as
			// UTF-8.
			var ds = clsXml.XMLToDataSet(News.Replace(">b<", ">b é<"));
			Assert.Equal("", Page.Alerts(() => clsXml.ConvertDataSetToXMLFile(ds, file)));
			string text = File.ReadAllText(file, Encoding.UTF8);
			Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\" ?>", text);
			Assert.Equal("b é", clsXml.XMLFileToDataSet(file).Tables["item"].Rows[1]["title"]);
			File.Delete(file);
		}
	}
}
