/*
 * Round-trips the content model through the JSON reader and writer and through the filesystem
 * stores, and tests the resumable download task against a local HttpListener. FullLink holds every
 * Link key in writeJson order, so writing a Link that was read from it and comparing strings shows
 * that no field is lost or reordered. Each test instance works in its own temporary directory,
 * created in the constructor and deleted recursively in Dispose. The download test runs the task's
 * reports through a queue on the test thread, so listener calls happen in order and a stall fails
 * after 10 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using com.quadazo.apptoolkit.javaish.content;
using com.quadazo.apptoolkit.javaish.download;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.download;
using com.quadazo.apptoolkit.shared.json.stream;
using Xunit;

namespace Tests
{
	public class ContentModelTests : IDisposable
	{
		// Every Link key, in the order writeJson writes them.
		const string FullLink = "{\"name\":\"Book\",\"url\":\"https://secure.example/b/1\",\"type\":\"recording\",\"section_name\":\"New\"," +
			"\"standalone_name\":\"New: Book\",\"parent_category_url\":\"https://secure.example/c\",\"playlist_url\":\"https://secure.example/p/1\"," +
			"\"recording_url\":\"https://audio.content.example/1.mp3\",\"stream_authorization_url\":\"https://secure.example/sa/1\"," +
			"\"download_authorization_url\":\"https://secure.example/da/1\",\"download_authorization\":{\"url\":\"https://secure.example/dai/7\"," +
			"\"pdtb_authorization_url\":\"https://secure.example/ao/7\",\"encrypted_file_url\":\"https://secure.example/enc/7\"}," +
			"\"download_url\":\"https://secure.example/enc/7\",\"download_size\":123456,\"daisy_content_id\":\"us-1\",\"user_key_url\":\"https://secure.example/uk\"," +
			"\"body_url\":\"https://secure.example/body\",\"page_url\":\"https://secure.example/page\",\"playback_position_url\":\"https://secure.example/pos/1\"," +
			"\"player_embedded_page_url\":\"https://secure.example/emb\",\"share_url\":\"https://secure.example/s\",\"share_message\":\"Hear this\"," +
			"\"average_user_rating\":\"4.5\",\"user_rating_url\":\"https://secure.example/r\",\"pdsync_parameters\":\"a=1\",\"pdsync_supported_products\":[\"x\"]," +
			"\"site_url\":\"https://site.example\",\"phone\":\"555\",\"email\":\"a@b.example\",\"mpaa_rating\":\"PG\",\"stars\":\"A\",\"cast\":\"B\"," +
			"\"director\":\"C\",\"description\":\"D & E\",\"year\":1999,\"leading_advertisement_urls\":[\"https://audio.content.example/ad1.mp3\"]," +
			"\"trailing_advertisement_urls\":[\"https://audio.content.example/ad2.mp3\"],\"trailer_links\":[{\"type\":\"search\",\"source_name\":\"S\",\"url\":\"https://t.example\"}]}";

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a fresh directory with a
		/// unique name.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "t3-" + Guid.NewGuid().ToString("N"));

		public ContentModelTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		static Link ReadLink(string json)
		{
			return Link.fromJson(new NonBufferedJsonReader(json));
		}

		static string Json(JsonWritable w)
		{
			var sb = new java.lang.StringBuilder();
			w.writeJson(new DefaultJsonWriter(sb));
			return sb.toString();
		}

		[Fact]
		public void DownloadIndexKeepsEveryLinkFieldAcrossRestart()
		{
			string indexPath = Path.Combine(dir, "downloads.json");
			var index = new FilesystemDownloadIndex(indexPath, dir);
			index.put(ReadLink(FullLink));
			// Commit writes the index file, and a new instance reads it back, as the program would
			// after a restart.
			index.commit();

			var reloaded = new FilesystemDownloadIndex(indexPath, dir);
			Link link = reloaded.get(new Link("", "https://secure.example/b/1"));
			Assert.Equal(FullLink, Json(link));
			Assert.Equal("https://secure.example/dai/7", link.getDownloadAuthorizationInstanceUrl());
			// The audio file name comes from daisy_content_id plus ".mp3" inside the given
			// directory.
			Assert.Equal(Path.Combine(dir, "us-1.mp3"), reloaded.getAudioFile(new Link("", "https://secure.example/b/1")).getAbsolutePath());
		}

		[Fact]
		public void LinkListReplyGroupsSectionsAndFillsParentCategory()
		{
			// The first item uses "title" where the others use "name" and has an unknown nested
			// key; the second has an explicit null page_url.
			string reply = "{\"title\":\"Books\",\"url\":\"https://secure.example/c\",\"items\":[" +
				"{\"title\":\"One\",\"url\":\"https://secure.example/1\",\"section_name\":\"A\",\"recording_url\":\"https://audio.content.example/1.mp3\",\"unknown\":{\"x\":[1]}}," +
				"{\"name\":\"Two\",\"url\":\"https://secure.example/2\",\"section_name\":\"A\",\"parent_category_url\":\"https://secure.example/other\",\"page_url\":null}," +
				"{\"name\":\"Three\",\"url\":\"https://secure.example/3\",\"section_name\":\"B\",\"type\":\"category\"}]}";
			LinkList list = LinkList.fromJson(new NonBufferedJsonReader(reply), null, null, null);

			Assert.Equal("Books", list.getName());
			var items = list.getItems().Cast<Link>().ToArray();
			Assert.Equal(new[] { "One", "Two", "Three" }, items.Select(l => l.getName()));
			// The parent category is filled from the list's URL unless an item has its own.
			Assert.Equal(new[] { "https://secure.example/c", "https://secure.example/other", "https://secure.example/c" }, items.Select(l => l.getParentCategoryUrl()));
			// Only the first item has a recording_url; the "category" item cannot be downloaded.
			Assert.True(items[0].isDownloadable());
			Assert.False(items[2].isDownloadable());
			Assert.Null(items[1].getPageUrl());
			// Items with the same section name next to each other form one section, so A holds two
			// items and B holds one.
			Assert.Equal(2, list.getSections().size());
			Assert.Equal(2, ((LinkList.Section)list.getSections().get(0)).getItems().size());
		}

		[Fact]
		public void PlaylistReplyGivesItemsAndDetailsFromTheLink()
		{
			string reply = "{\"autoPlay\":false,\"items\":[{\"url\":\"https://audio.content.example/ad.mp3\",\"is_advertisement\":true}," +
				"{\"url\":\"https://audio.content.example/1.mp3\",\"playback_position_url\":\"https://secure.example/pos/1\"}]}";
			Playlist playlist = Playlist.fromJson(new NonBufferedJsonReader(reply), ReadLink(FullLink));

			Assert.False(playlist.shouldAutoPlay());
			Assert.Equal(1, playlist.getNumberOfNonAdItems());
			// The ad is skipped, so persistent index 0 refers to the second item, the only non-ad
			// one.
			Assert.Equal("https://secure.example/pos/1", playlist.getItemAtPersistentIndex(0).getPlaybackPositionUrl());
			Assert.Equal("https://secure.example/emb", playlist.getPlayerEmbeddedPageUrl());
			Assert.StartsWith("Year: 1999<br>Rating: PG<br>", playlist.getInlineDetailHtml());
			// The description is HTML-escaped, so "&" becomes "&amp;".
			Assert.EndsWith("<p>D &amp; E</p>", playlist.getInlineDetailHtml());
			var related = playlist.getRelatedLinks().Cast<Link>().Select(l => l.getName() + "=" + l.getUrl()).ToArray();
			// Related links come from phone, email, site, page and trailers in that order; phone
			// and email become tel: and mailto: URLs.
			Assert.Equal(new[] { "Phone: 555=tel:555", "Email: a@b.example=mailto:a@b.example", "Web site=https://site.example",
				"Show notes=https://secure.example/page", "Search for a trailer on S=https://t.example" }, related);
			// PLS text without its "[playlist]" header gives an empty playlist.
			Assert.Equal(0, Playlist.fromPls("File1=https://audio.content.example/1.mp3", null).getNumberOfItems());
		}

		[Fact]
		public void PresetStoreReloadsAndMatchesByPlaylistUrl()
		{
			string path = Path.Combine(dir, "presets.json");
			new FilesystemPresetStore(path).add(ReadLink("{\"name\":\"Station\",\"url\":\"https://secure.example/p/1\"}"));

			var store = new FilesystemPresetStore(path);
			Link item = ReadLink(FullLink);
			// FullLink matches because its playlist_url equals the URL of the stored preset.
			Assert.True(store.has(item));
			store.remove(item);
			// A new store sees the removal, so remove persists it.
			Assert.False(new FilesystemPresetStore(path).has(new Link("", "https://secure.example/p/1")));

			// A file broken partway is kept aside, so adding a preset doesn't lose the ones after the break.
			string broken = "{\"items\":[{\"name\":\"A\",\"url\":\"https://secure.example/a\"},{\"name\": oops},{\"name\":\"B\",\"url\":\"https://secure.example/b\"}]}";
			File.WriteAllText(path, broken);
			new FilesystemPresetStore(path).add(new Link("C", "https://secure.example/c"));
			// The unreadable file is copied unchanged to ".corrupt" before the store saves over
			// it.
			Assert.Equal(broken, File.ReadAllText(path + ".corrupt"));
			// The preset before the break, A, survives the add.
			Assert.True(new FilesystemPresetStore(path).has(new Link("", "https://secure.example/a")));
		}

		[Fact]
		public void PlaybackPositionStoreReloadsTheLinkOfEachEntry()
		{
			string path = Path.Combine(dir, "itemPlaybackPositions.json");
			// The date is in milliseconds; the position is 61000 and the duration is 3600000.
			var position = new ItemPlaybackPosition(new java.util.Date(1700000000000L), 61000, 3600000);
			new FilesystemItemPlaybackPositionStore(path).put("https://secure.example/pos/1", position, ReadLink(FullLink), true);

			var store = new FilesystemItemPlaybackPositionStore(path);
			Assert.Equal(61000, store.get("https://secure.example/pos/1").getPosition());
			var entry = (ItemPlaybackPositionStore.Entry)store.getAllEntries().iterator().next();
			Assert.True(entry.isSynced());
			Assert.Equal(FullLink, Json(entry.getLink()));

			// The older layout keeps an entry without a link, which the next save writes too.
			File.WriteAllText(path, "{\"https://secure.example/pos/0\":{\"position\":{\"position\":5000,\"duration\":9000}}}");
			// Saving a new entry keeps the old-layout entry, which is read back with its position
			// of 5000.
			new FilesystemItemPlaybackPositionStore(path).put("https://secure.example/pos/1", position, ReadLink(FullLink), true);
			Assert.Equal(5000, new FilesystemItemPlaybackPositionStore(path).get("https://secure.example/pos/0").getPosition());
		}

		sealed class QueueExecutor : java.util.concurrent.Executor
		{
			/// <summary>
			/// Collects the task's report runnables so the test thread can run them one at a time.
			/// </summary>
			public readonly BlockingCollection<java.lang.Runnable> Queue = new BlockingCollection<java.lang.Runnable>();

			public void execute(java.lang.Runnable r)
			{
				Queue.Add(r);
			}
		}

		sealed class Recorder : DownloadListener
		{
			public readonly System.Collections.Generic.List<string> Events = new System.Collections.Generic.List<string>();
			public DownloadedFile File;
			/// <summary>
			/// Set by either completion or failure; it ends the loop that runs the reports.
			/// </summary>
			public bool Done;

			public void downloadTaskFailed(DownloadTask task, java.lang.Exception error) { Events.Add("failed " + error); Done = true; }
			public void downloadTaskCompleted(DownloadTask task, DownloadedFile file) { Events.Add("completed"); File = file; Done = true; }
			public void downloadTaskWroteData(DownloadTask task, long bytesWritten, long totalBytesWritten, long totalBytesExpected) { Events.Add("wrote " + totalBytesWritten + "/" + totalBytesExpected); }
			public void downloadTaskResumed(DownloadTask task, long fileOffset, long totalBytesExpected) { Events.Add("resumed " + fileOffset + "/" + totalBytesExpected); }
		}

		[Fact]
		public void DownloadTaskResumesPartialFileWithRange()
		{
			// 100000 bytes, with the value i * 7 wrapping modulo 256, so a misplaced range would
			// show up as different bytes.
			byte[] content = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray();
			int port = LocalPort.Free();
			var http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			string range = null;
			var server = new Thread(() =>
			{
				// Serves exactly one request, the resumed download.
				var ctx = http.GetContext();
				range = ctx.Request.Headers["Range"];
				// Substring(6) removes "bytes=", so "bytes=30000-" gives 30000.
				int from = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
				// A request with a range gets 206 and a Content-Range covering the rest; one
				// without gets 200 and the whole body.
				ctx.Response.StatusCode = from > 0 ? 206 : 200;
				if (from > 0)
					ctx.Response.AddHeader("Content-Range", "bytes " + from + "-" + (content.Length - 1) + "/" + content.Length);
				ctx.Response.ContentLength64 = content.Length - from;
				ctx.Response.OutputStream.Write(content, from, content.Length - from);
				ctx.Response.Close();
			});
			server.Start();
			try
			{
				string partial = Path.Combine(dir, "x.download");
				// The first 30000 bytes already exist on disk, so the task should resume from
				// there.
				File.WriteAllBytes(partial, content.Take(30000).ToArray());
				var executor = new QueueExecutor();
				var recorder = new Recorder();
				var task = new JavaishDownloadTask("http://127.0.0.1:" + port + "/a.mp3", new java.io.File(partial), executor, recorder);
				task.start();
				while (!recorder.Done)
				{
					Assert.True(executor.Queue.TryTake(out var r, 10000), "no report within 10 s");
					r.run();
				}

				Assert.Equal("bytes=30000-", range);
				Assert.Equal("resumed 30000/100000", recorder.Events.First());
				// The last progress report shows the full 100000 bytes, followed by completion.
				Assert.Equal(new[] { "wrote 100000/100000", "completed" }, recorder.Events.Skip(recorder.Events.Count - 2));
				string final = Path.Combine(dir, "a.mp3");
				// A move into a directory that does not exist throws IOException and leaves the
				// file in place for the successful move that follows.
				Assert.Throws<java.io.IOException>(() => recorder.File.moveToFinalUrl("file://" + Path.Combine(dir, "missing", "a.mp3")));
				recorder.File.moveToFinalUrl("file://" + final);
				Assert.Equal(content, File.ReadAllBytes(final));
			}
			finally
			{
				// Closing the listener stops the server; its thread has already handled its only
				// request.
				http.Close();
			}
		}
	}
}
