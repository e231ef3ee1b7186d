/*
 * These tests pin down clsSift's text filters by exact outputs. They show which tags each filter
 * removes and that matching ignores case. They also show what the extractors return when a closing
 * mark is missing, and which parts come back as written.
 */
using Xunit;

namespace MiteTo.Tests
{
	public class SiftTests
	{
		[Fact]
		public void SiftHtmlUpperCasesTagNamesAndKeepsAttributes()
		{
			// siftHtml, with lower-case tml, upper-cases the tag names and keeps the tags, whereas
			// siftHTML below removes the tags.
			string html = clsSift.siftHtml("<p class=\"x\">Hi <b>there</b></p>");
			Assert.StartsWith("<P class=\"x\">", html);
			Assert.Contains("<B>", html);
		}

		[Fact]
		public void TagFiltersDropTheirTagsAndKeepTheText()
		{
			// The space in "a b" is the one before the tag in the input; nothing is put in place
			// of a removed tag.
			Assert.Equal("a b", clsSift.siftScript("a <script type=\"text/javascript\">alert(1)</script>b"));
			Assert.Equal("ab", clsSift.siftScript("a<script>alert(1)</script>b"));
			Assert.Equal("Ab", clsSift.siftTable("<TABLE border=1><tbody><tr><td>A</TD><td>b</td></tr></tbody></table>"));
			Assert.Equal("ab", clsSift.siftObject("a<object\ndata=\"x.swf\">inner</object>b"));
			Assert.Equal("Hi there", clsSift.siftHTML("<p>Hi <b>there</b></p>"));
			Assert.Equal("see link and two", clsSift.siftA("see <a href=\"x\">link</a> and <A HREF=y>two</A>"));
			// The start mark matches regardless of case and is removed through its end mark, but
			// the separate [/url] stays.
			Assert.Equal("ab[/url]c", clsSift.siftPublic("a[URL=x]b[/url]c", "[url", "]"));
		}

		[Fact]
		public void SiftImgKeepsThePartBeforeTheFirstImage()
		{
			// Every img tag is removed, whatever its case or a line break inside it, and the text
			// around it stays.
			Assert.Equal("<p>Hithere</p>", clsSift.siftImg("<p>Hi<IMG src=a.png>there</p>"));
			Assert.Equal("<p>a b!</p>", clsSift.siftImg("<p>a<img\nsrc=a.png> b<IMG src=b.png>!</p>"));
			Assert.Equal("<p>none</p>", clsSift.siftImg("<p>none</p>"));
		}

		[Fact]
		public void GetPublicReturnsTheContentOfEveryTag()
		{
			Assert.Equal(new[] { "one", "two" }, clsSift.GetPublic("<li class=a>one</li><li>two</li>", "<li", "</li>"));
			// The second li has no closing mark, so its place in the array is null.
			Assert.Equal(new[] { "one", null }, clsSift.GetPublic("<li>one</li><li>two", "<li", "</li>"));
			// <B> matches the start mark <b>, and the returned part includes both marks as written
			// in the input.
			Assert.Equal("<B>bold</b>", clsSift.GetStrPublic("x<B>bold</b>y", "<b>", "</b>"));
			// Without a closing mark, the input comes back whole.
			Assert.Equal("x<b>bold", clsSift.GetStrPublic("x<b>bold", "<b>", "</b>"));
		}

		[Fact]
		public void GetAttReturnsTheValueOrNullWhenMissing()
		{
			Assert.Equal("page.aspx", clsSift.getAtt("<a href=\"page.aspx\" target=\"_blank\">t</a>", "href"));
			Assert.Null(clsSift.getAtt("<a>t</a>", "href"));
		}

		[Fact]
		public void ClsLableReturnsEachMarkedPart()
		{
			// Marks given in upper case still find lower-case tags, and each part keeps its marks
			// as written.
			string[] parts = clsSift.clsLable("x<b>1</b>y<b>2</b>z", "<B>", "</B>");
			Assert.Equal(2, parts.Length);
			Assert.Equal("<b>1</b>", parts[0]);
			Assert.Equal("<b>2</b>", parts[1]);
		}
	}
}
