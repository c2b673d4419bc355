/*
 * Round-trips the toolkit's JSON types through DefaultJsonWriter and NonBufferedJsonReader, and
 * parses its key exchange XML, book authorization XML and HTML link list pages from strings. The
 * JSON tests use quotes, backslashes, newlines and non-ASCII text to exercise escaping, and
 * unknown keys, nested values and nulls to exercise skipping. The XML tests check that elements
 * are matched by namespace and position rather than by local name alone, and that relative links
 * resolve against the page url.
 */
using com.quadazo.apptoolkit.javaish.content;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.drm;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.xml;
using Xunit;
using StringReader = com.quadazo.apptoolkit.shared.io.StringReader;

namespace Tests
{
	public class JsonXmlTests
	{
		[Fact]
		public void DownloadAuthorizationListSurvivesWriteAndRead()
		{
			var items = new java.util.ArrayList();
			// The first url holds a quote and a backslash, the pdtb url a newline and the
			// encrypted url an é, so each must be escaped on writing and restored exactly on
			// reading.
			items.add(new DownloadAuthorization("http://a.example/1?q=\"x\"\\y", "http://a.example/p\n1", "http://a.example/é", null));
			items.add(new DownloadAuthorization("http://a.example/2", "http://a.example/p2", "http://a.example/e2", null));
			var text = new java.lang.StringBuilder();
			var writer = new DefaultJsonWriter(text);
			new DownloadAuthorizationList(items).writeJson(writer);
			writer.close();

			var list = DownloadAuthorizationList.fromJson(new NonBufferedJsonReader(text.toString()));
			// The list is looked up by the exact, unescaped url string.
			var first = list.get("http://a.example/1?q=\"x\"\\y");
			Assert.Equal("http://a.example/p\n1", first.getPdtbAuthorizationUrl());
			Assert.Equal("http://a.example/é", first.getEncryptedFileUrl());
			Assert.Equal("http://a.example/e2", list.get("http://a.example/2").getEncryptedFileUrl());

			var urls = new java.util.ArrayList();
			urls.add("http://a.example/1");
			text = new java.lang.StringBuilder();
			writer = new DefaultJsonWriter(text);
			// The set keeps the user key name along with its urls, and both must survive the round
			// trip.
			new DownloadAuthorizationSet("user-1", urls).writeJson(writer);
			writer.close();
			var set = DownloadAuthorizationSet.fromJson(new NonBufferedJsonReader(text.toString()));
			Assert.Equal("user-1", set.getUserKeyName());
			Assert.True(set.hasUrl("http://a.example/1"));
		}

		[Fact]
		public void DownloadAuthorizationReadsServerReplyWithNullAndUnknownKeys()
		{
			// extra holds a nested object with every JSON value kind, which the reader must skip;
			// authorization_object_url is read as the pdtb authorization url.
			var json = "{ \"url\": \"u\", \"extra\": {\"n\": [1, 2.5e3, true, null, {}]},\n \"authorization_object_url\": \"p\", \"encrypted_file_url\": \"e\", \"expiration\": null }";
			var auth = DownloadAuthorization.fromJson(new NonBufferedJsonReader(json));
			Assert.Equal("p", auth.getPdtbAuthorizationUrl());
			Assert.Equal("e", auth.getEncryptedFileUrl());
			// A null expiration reads as null rather than as an error.
			Assert.Null(auth.getExpiration());
		}

		[Fact]
		public void MalformedDownloadIndexIsMarkedCorrupt()
		{
			var path = System.IO.Path.GetTempFileName();
			// The missing comma after the version makes the JSON invalid; the index then reports
			// itself corrupt instead of throwing from its constructor.
			System.IO.File.WriteAllText(path, "{\"version\": 2 \"items\": []}");
			try
			{
				Assert.True(new FilesystemDownloadIndex(path, System.IO.Path.GetTempPath()).isCorrupt());
			}
			finally
			{
				System.IO.File.Delete(path);
			}
		}

		[Fact]
		public void KeyExchangeTakesKeyNamesAndCipherValueByNamespace()
		{
			// The bare KeyName in the default namespace is a decoy: the device key name is the
			// ds:KeyName in the top-level KeyInfo, and the user key name is the one inside
			// KeyPair.
			var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<KeyExchange xmlns=\"http://www.daisy.org/DRM/2005/KeyExchange\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:enc=\"http://www.w3.org/2001/04/xmlenc#\">\n"
				+ " <KeyName>decoy</KeyName>\n <ds:KeyInfo><ds:KeyName>device-1</ds:KeyName></ds:KeyInfo>\n"
				+ " <KeyPair><ds:KeyInfo><ds:KeyName>user-1</ds:KeyName></ds:KeyInfo><enc:CipherData><enc:CipherValue>AQID</enc:CipherValue></enc:CipherData></KeyPair>\n</KeyExchange>";
			var exchange = KeyExchange.fromXml(new StringReader(xml));
			Assert.Equal("device-1", exchange.getDeviceKeyName());
			Assert.Equal("user-1", exchange.getUserKeyName());
			Assert.Equal(new byte[] { 1, 2, 3 }, exchange.getUserKeyEncryptedDer());
		}

		[Fact]
		public void PdtbAuthorizationReadsBookKeyNameAndContentKey()
		{
			var xml = "<BookAuthorization xmlns=\"http://www.daisy.org/DRM/2005/BookAuthorization\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:enc=\"http://www.w3.org/2001/04/xmlenc#\">"
				+ "<Book uid=\"book-7\"/><ds:KeyInfo><ds:KeyName>user-1</ds:KeyName></ds:KeyInfo>"
				+ "<ContentKey><enc:EncryptedKey><enc:CipherData><enc:CipherValue>BAUG</enc:CipherValue></enc:CipherData></enc:EncryptedKey></ContentKey></BookAuthorization>";
			var auth = PdtbAuthorization.fromXml(new StringReader(xml));
			// The content id comes from the uid attribute of the Book element.
			Assert.Equal("book-7", auth.getContentId());
			Assert.Equal("user-1", auth.getUserKeyName());
			Assert.Equal(new byte[] { 4, 5, 6 }, auth.getContentKeyEncrypted());
		}

		[Fact]
		public void LinkListPageGivesItsLinksAndBadHtmlFails()
		{
			var html = "<?xml version=\"1.0\"?>\n<!DOCTYPE html>\n<html><head><title>t</title><meta charset=\"utf-8\"/></head>\n"
				+ "<body class=\"linkListPage\" data-quadazo-popup-message=\"Hi\"><h1> Books </h1>\n<ul id=\"mainLinks\">\n"
				+ " <li class=\"backLink\"><a href=\"/back\">Back</a></li>\n <li><a href=\"/b/1\" data-quadazo-type=\"book\">Tom &amp; Jerry</a></li>\n"
				+ " <li><a href=\"http://other.example/x\">Second</a></li>\n</ul></body></html>";
			// The page url resolves /b/1 against its host while the absolute link is kept as is;
			// the backLink item is left out, so two items remain.
			var list = LinkList.fromHtml(new StringReader(html), "Menu", "http://lists.example/l/1", "list");
			// The h1 text is trimmed of its surrounding spaces to become the list name, and the
			// popup message comes from the body's data attribute.
			Assert.Equal("Books", list.getName());
			Assert.Equal("Hi", list.getPopupMessage());
			Assert.Equal(2, list.getItems().size());
			var first = (Link)list.getItems().get(0);
			Assert.Equal("Tom & Jerry", first.getName());
			Assert.Equal("http://lists.example/b/1", first.getUrl());
			Assert.Equal("book", first.getType());
			Assert.Equal("http://other.example/x", ((Link)list.getItems().get(1)).getUrl());

			// The unclosed br element is not well-formed XML, so the parser throws.
			Assert.Throws<XmlPullParserException>(() => LinkList.fromHtml(new StringReader("<html><body class=\"linkListPage\"><ul id=\"mainLinks\"><li><a href=\"/a\">A<br></a></li></ul></body></html>"), "Menu", "http://lists.example/", "list"));
		}
	}
}
