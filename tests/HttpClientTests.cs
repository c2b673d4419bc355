/*
 * Runs JavaishHttpClient against an HttpListener on a free local port that answers every request
 * with the status, content type and body held in fields, recording the method and body, a hit
 * count and the caller's endpoint. Requests go out on real threads, but their replies are handed
 * to a Loop executor that only queues them, so a test calls RunNext to deliver one reply and then
 * reads the outcome from a Sink. xUnit makes a new instance for each test, so every test gets its
 * own listener, which Dispose closes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using com.quadazo.apptoolkit.javaish.http.client;
using com.quadazo.apptoolkit.javaish.util;
using com.quadazo.apptoolkit.javaish.webapi;
using com.quadazo.apptoolkit.shared.content;
using com.quadazo.apptoolkit.shared.http.client;
using com.quadazo.apptoolkit.shared.json.stream;
using com.quadazo.apptoolkit.shared.util;
using com.quadazo.apptoolkit.shared.webapi;
using java.util.concurrent;
using Xunit;

namespace Tests
{
	/// <summary>
	/// JavaishHttpClient against a local HttpListener; deliveries wait in a queue until the test runs them.
	/// </summary>
	public class HttpClientTests : IDisposable
	{
		readonly HttpListener server = new HttpListener();
		readonly string url;
		int status = 200;
		string contentType = "application/json";
		string reply = "";
		/// <summary>
		/// Method and body of the last request, joined by one space, such as "PATCH name=new".
		/// </summary>
		string received;
		int hits;
		readonly System.Collections.Generic.List<string> clients = new System.Collections.Generic.List<string>();

		public HttpClientTests()
		{
			url = "http://127.0.0.1:" + LocalPort.Free() + "/";
			server.Prefixes.Add(url);
			server.Start();
			// Serves one request at a time until the listener is closed, when GetContext throws
			// and the loop ends quietly.
			new Thread(() => { try { while (true) Answer(server.GetContext()); } catch (Exception) { } }) { IsBackground = true }.Start();
		}

		void Answer(HttpListenerContext c)
		{
			received = c.Request.HttpMethod + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
			hits++;
			clients.Add(c.Request.RemoteEndPoint.ToString());
			c.Response.StatusCode = status;
			c.Response.ContentType = contentType;
			byte[] body = Encoding.UTF8.GetBytes(reply);
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}

		public void Dispose()
		{
			server.Close();
		}

		/// <summary>
		/// Executor that only queues work; RunNext fails the test when nothing arrives within 10
		/// seconds, so a missing delivery is reported instead of hanging.
		/// </summary>
		class Loop : Executor
		{
			readonly BlockingCollection<java.lang.Runnable> queue = new BlockingCollection<java.lang.Runnable>();
			public int Count { get { return queue.Count; } }
			public void execute(java.lang.Runnable r) { queue.Add(r); }
			public void RunNext()
			{
				Assert.True(queue.TryTake(out var r, 10000), "nothing was queued");
				r.run();
			}
		}

		/// <summary>
		/// Keeps the last result or error; neither is ever cleared, so a reused sink may still hold
		/// an earlier value.
		/// </summary>
		class Sink : Response.Listener, Response.ErrorListener
		{
			public object Result;
			public HttpClientError Error;
			public void onResponse(object obj) { Result = obj; }
			public void onErrorResponse(HttpClientError e) { Error = e; }
		}

		Sink LogIn()
		{
			var sink = new Sink();
			var delivery = new Loop();
			// A password containing & and a space shows how the login form body is encoded.
			new JavaishHttpClient(new ThreadPerTaskExecutor(), delivery).performRequest(new LoginRequest(url, "desk", null, "ann", "p&ss word", sink, sink), null);
			delivery.RunNext();
			return sink;
		}

		[Fact]
		public void LoginReplyIsDeliveredParsed()
		{
			reply = "{\"token_type\":\"bearer\",\"access_token\":\"tok-1\"}";
			Assert.Equal("tok-1", ((LoginResult)LogIn().Result).getAccessToken());
			Assert.StartsWith("POST ", received);
			// & is sent as %26 and the space as +, the form encoding rules.
			Assert.Contains("password=p%26ss+word", received);
		}

		[Fact]
		public void ErrorRepliesBecomeServerApiAndDetourErrors()
		{
			status = 500;
			contentType = "text/plain";
			// A 500 with a plain-text reply comes back as a ServerError that carries the status
			// code.
			Assert.Equal(500, Assert.IsType<ServerError>(LogIn().Error).networkResponse.statusCode);
			status = 401;
			contentType = "application/json; charset=utf-8";
			reply = "{\"error\":\"Wrong password\",\"action_name\":\"Reset\"}";
			// A JSON body with an error field gives an ApiError holding that text; the charset
			// suffix must not stop the body from being read as JSON.
			Assert.Equal("Wrong password", Assert.IsType<ApiError>(LogIn().Error).getMessage());
			reply = "{\"error\":\"Moved\",\"detour_title\":\"New home\",\"detour_url\":\"https://example.invalid/new\"}";
			// A detour_url in the body turns the same kind of reply into a Detour instead.
			Assert.Equal("https://example.invalid/new", Assert.IsType<Detour>(LogIn().Error).getDetourUrl());
		}

		/// <summary>A PATCH that carries a form body.</summary>
		sealed class Patch : VoidRequest
		{
			public Patch(string url, Sink sink) : base(7, url, sink, sink) { }
			public override byte[] getBodyBytes() { return Encoding.UTF8.GetBytes("name=new"); }
		}

		[Fact]
		public void PatchSendsItsBodyAndEachReplyFreesTheConnectionForTheNext()
		{
			var delivery = new Loop();
			var client = new JavaishHttpClient(new ThreadPerTaskExecutor(), delivery);
			var sink = new Sink();
			client.performRequest(new Patch(url, sink), null);
			delivery.RunNext();
			Assert.Equal("PATCH name=new", received);
			client.performRequest(new StringRequest(0, url, sink, sink), null);
			delivery.RunNext();
			Assert.Null(sink.Error);
			// Equal remote endpoints show both requests used the same connection.
			Assert.Equal(clients[0], clients[1]);
		}

		/// <summary>Sends every request, whatever its host, to the test's own server.</summary>
		sealed class ToLocal : HttpURLConnectionFactory
		{
			readonly string local;
			public ToLocal(string local) { this.local = local; }
			public java.net.HttpURLConnection openConnection(java.net.URL url)
			{
				// Keeps only the path of the requested url and appends it to the local prefix; any
				// query string is dropped.
				return (java.net.HttpURLConnection)new java.net.URL(local + new Uri(url.ToString()).AbsolutePath.TrimStart('/')).openConnection();
			}
		}

		[Fact]
		public void CookieSessionWhoseStoredTokenIsRefusedLogsOut()
		{
			var tokens = new BareFileAccessTokenStore(Path.GetTempFileName());
			tokens.put("expired-token");
			var delivery = new Loop();
			var client = new CookieSessionApiClient(new JavaishHttpClient(new ThreadPerTaskExecutor(), delivery, new ToLocal(url)), "Zenrolio-Windows/1.0 Windows", tokens, "desk", "1.0", new java.util.ArrayList(), "device-1", new byte[] { 1, 2, 3 });
			reply = "{\"error\":\"Your session has expired.\"}";
			var sink = new Sink();
			client.performRequest(new StringRequest(0, url, sink, sink));
			// Client auth, token login and the request itself; a logout follows the refused token.
			for (int i = 0; i < 3; i++)
				delivery.RunNext();
			// The refused token causes a logout: the client reports not logged in and the token
			// file is gone.
			Assert.False(client.isLoggedIn());
			Assert.False(tokens.exists());
		}

		[Fact]
		public void CancelBeforeTheRequestIsSetStopsIt()
		{
			var requests = new Loop();
			var delivery = new Loop();
			var sink = new Sink();
			var cancelable = new ForwardingCancelable();
			// Cancelling before setUnderlyingCancelable means the request must be cancelled as
			// soon as it is set.
			cancelable.cancel();
			cancelable.setUnderlyingCancelable(new JavaishHttpClient(requests, delivery).performRequest(new StringRequest(0, url, sink, sink), null));
			// Running the queued send task must then do nothing: the server gets no hit and
			// nothing is queued for delivery.
			requests.RunNext();
			Assert.Equal(0, hits);
			Assert.Equal(0, delivery.Count);
		}

		[Fact]
		public void DatesSurviveTheJsonOfPositionsAndAuthorizations()
		{
			var text = new java.lang.StringBuilder();
			var writer = new DefaultJsonWriter(text);
			new ItemPlaybackPosition(new java.util.Date(1714564800250L), 5000, 60000).writeJson(writer);
			writer.close();
			string json = text.toString();
			// The timestamp is written as ISO 8601 text with the .250 milliseconds kept and an
			// explicit offset.
			Assert.Matches("\"timestamp\"\\s*:\\s*\"\\d{4}-\\d\\d-\\d\\dT\\d\\d:\\d\\d:\\d\\d\\.250([+-]\\d\\d:\\d\\d)\"", json);
			Assert.Equal(1714564800250L, ItemPlaybackPosition.fromJson(new NonBufferedJsonReader(json)).getTimestamp().getTime());
			// The same instant written with a +02:00 offset reads back to the same milliseconds,
			// so the offset is applied on reading.
			Assert.Equal(1714564800250L, ItemPlaybackPosition.fromJson(new NonBufferedJsonReader("{\"timestamp\":\"2024-05-01T14:00:00.250+02:00\",\"position\":1}")).getTimestamp().getTime());
			string authorization = "{\"url\":\"u\",\"pdtb_authorization_url\":\"p\",\"encrypted_file_url\":\"e\",\"expiration\":\"2030-01-02T03:04:05Z\"}";
			// A Z suffix is read as UTC.
			Assert.Equal(1893553445000L, DownloadAuthorization.fromJson(new NonBufferedJsonReader(authorization)).getExpiration().getTime());
		}
	}
}
