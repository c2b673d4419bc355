/*
 * Checks toolkit helpers against fixed inputs: the operations SequenceMatcher derives between two
 * lists, form-style URL encoding, rounding of time spans to whole units, MD5 hex output, and how
 * StringReader reports partial reads, end of input, bad ranges and use after close.
 */
using System.Collections.Generic;
using System.Linq;
using com.quadazo.apptoolkit.shared.net;
using com.quadazo.apptoolkit.shared.util;
using Xunit;
using Op = com.quadazo.apptoolkit.shared.util.SequenceMatcher<string>.Operation;

namespace Tests
{
	public class ToolkitRulesTests
	{
		[Fact]
		public void SequenceMatcherTurnsOldListIntoNew()
		{
			var a = new List<string> { "a", "b", "c", "d", "e" };
			var b = new List<string> { "a", "x", "c", "e", "f" };
			var ops = new SequenceMatcher<string>(a, b).getOperations()
				.Select(o => o.type + ":" + o.alo + "-" + o.ahi + "/" + o.blo + "-" + o.bhi).ToArray();
			// Each operation covers ranges [alo, ahi) of the old list and [blo, bhi) of the new
			// one: "b" at 1 against "x" at 1, "d" at 3 against the empty range at 3, and the empty
			// range at 5 against "f" at 4.
			Assert.Equal(new[] { "0:0-1/0-1", "3:1-2/1-2", "0:2-3/2-3", "2:3-4/3-3", "0:4-5/3-4", "1:5-5/4-5" }, ops);
		}

		[Fact]
		public void SequenceMatcherOfEqualListsIsOneEqualRun()
		{
			var a = new List<string> { "a", "b" };
			var ops = new SequenceMatcher<string>(a, new List<string>(a)).getOperations();
			Assert.Single(ops);
			Assert.Equal(Op.EQUAL, ops[0].type);
		}

		[Fact]
		public void UrlEncoderEncodesFormStyle()
		{
			// Space becomes a plus, ". - * _" stay as they are, and every other character is
			// escaped as its UTF-8 bytes, two for é and four for the emoji.
			Assert.Equal("a+b.-*_%C3%A9%26%3D%F0%9F%98%80", URLEncoder.encode("a b.-*_é&=😀", "UTF-8"));
			Assert.Throws<java.io.UnsupportedEncodingException>(() => URLEncoder.encode("é", "no-such-charset"));
		}

		[Theory]
		[InlineData(59999, "less than 1 minute")]
		[InlineData(119999, "1 minute")]
		[InlineData(7200000, "2 hours")]
		[InlineData(3780000, "1 hour 3 minutes")]
		public void TimeFormatRoundsDownToWholeUnits(int ms, string text)
		{
			// 59999 ms is below one minute, 119999 ms rounds down to 1 minute, and 3780000 ms is
			// 63 minutes, shown as 1 hour 3 minutes.
			Assert.Equal(text, TimeFormat.formatTimeSpanMillis(ms));
		}

		[Fact]
		public void Md5GivesLowercasePaddedHex()
		{
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.md5(System.Text.Encoding.ASCII.GetBytes("abc")));
		}

		[Fact]
		public void StringReaderReadsInPiecesThenEnds()
		{
			var reader = new com.quadazo.apptoolkit.shared.io.StringReader("hello");
			char[] buf = new char[8];
			Assert.Equal(3, reader.read(buf, 0, 3));
			// Only 2 characters remain after the first 3, so asking for 5 returns 2.
			Assert.Equal(2, reader.read(buf, 3, 5));
			Assert.Equal("hello", new string(buf, 0, 5));
			Assert.Equal(0, reader.read(buf, 0, 0));
			Assert.Equal(-1, reader.read(buf, 0, 1));
			// Offset 6 plus length 3 runs past the 8-character buffer.
			Assert.Throws<java.lang.IndexOutOfBoundsException>(() => reader.read(buf, 6, 3));
			reader.close();
			Assert.Throws<java.lang.IllegalStateException>(() => reader.read(buf, 0, 1));
		}
	}
}
